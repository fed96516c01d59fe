/*
 * Runs the promo display against a local HTTP server that serves two small images and a video body
 * and answers 404 for any other path. Each test calls Start to write the promo XML into a
 * title-data file, pick the platform and restart on that data, then moves time forward with wait
 * commands. Seen then reports which ImageScript and VideoScript slots are shown. Link builds one
 * linkinfo entry whose url and alter point at the local site and whose action is the shop address
 * later expected as the OpenURL target. The listener lives for one test instance and is closed by
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PromoTests : Play, IDisposable
{
    readonly HttpListener http = new HttpListener();
    readonly string site;

    // A local site: a.png (16x8), c.png (32x4) and v.mp4; anything else is 404.
    public PromoTests()
    {
        // Binding to port 0 lets the system choose a free port, which is read back and released so
        // the HttpListener can take it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        http.Prefixes.Add(site);
        http.Start();
        // Serves requests in the background; once Close runs, GetContextAsync throws and the loop
        // returns.
        Task.Run(async () =>
        {
            while (http.IsListening)
            {
                HttpListenerContext c;
                try { c = await http.GetContextAsync(); } catch { return; }
                // Paths match exactly, so b.png and w.mp4 in the tests get 404, which sends those
                // links to their alter address.
                byte[] body = c.Request.Url.AbsolutePath switch { "/a.png" => Png(16, 8), "/c.png" => Png(32, 4), "/v.mp4" => new byte[] { 0, 0, 0, 8, 102, 116, 121, 112 }, _ => null };
                c.Response.StatusCode = body == null ? 404 : 200;
                if (body != null) c.Response.OutputStream.Write(body);
                c.Response.Close();
            }
        });
    }

    public void Dispose() { http.Close(); }

    /// <summary>
    /// Builds only a 24-byte prefix, with the width in byte 19 and the height in byte 23, one byte
    /// each: Png(16, 8) is what Seen later reports as 16x8.
    /// </summary>
    static byte[] Png(int w, int h)
    {
        var b = new byte[24];
        new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.CopyTo(b, 0);
        b[19] = (byte)w;
        b[23] = (byte)h;
        return b;
    }

    /// <summary>
    /// A null alter gives an empty alter element; otherwise it is resolved against the site like
    /// url.
    /// </summary>
    string Link(string type, string url, string title, string alter = null)
    {
        return "<linkinfo><url>" + site + url + "</url><type>" + type + "</type><action>https://shop/" + title + "</action><title>" + title
            + "</title><description>about " + title + "</description><alter>" + (alter == null ? "" : site + alter) + "</alter></linkinfo>";
    }

    // A new run with that promo XML in the title data, on that platform; answers what it logged.
    static string Start(string xml, string platform = null)
    {
        // Uses its own file beside the prefs file, holding a JSON map whose promo key carries the
        // XML.
        string file = Path.Combine(Path.GetTempPath(), "game-tests-promo-" + Environment.ProcessId + ".json");
        File.WriteAllText(file, JsonSerializer.Serialize(new Dictionary<string, string> { ["promo"] = xml }));
        Environment.SetEnvironmentVariable("PLAYFAB_TITLE_DATA", file);
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
        // The console is captured only around Restart, so the login lines written at start-up come
        // back to the caller.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { Restart(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    // The shown slots, in order of title: an image's texture size, a video's playing state.
    static string Seen()
    {
        // Counts only slots whose image object is active and sorts the entries as strings, so
        // output follows the titles; a missing texture prints as an empty size such as A:x.
        return string.Join(" ", Object.FindObjectsOfType<ImageScript>().Where(s => s.m_image.gameObject.activeSelf)
            .Select(s => s.m_titleText.text + ":" + s.m_image.texture?.width + "x" + s.m_image.texture?.height)
            .Concat(Object.FindObjectsOfType<VideoScript>().Where(s => s.m_image.gameObject.activeSelf)
            .Select(s => s.m_titleText.text + ":" + (s.m_videoPlayer.isPlaying ? "plays" : "still"))).OrderBy(s => s));
    }

    /// <summary>
    /// The index follows FindObjectsOfType order, the same order the ImageScript#n click target
    /// uses.
    /// </summary>
    static int Slot(string title) { return Array.FindIndex(Object.FindObjectsOfType<ImageScript>(), s => s.m_titleText.text == title); }

    [Fact]
    public void ManyLinksFillTheSlotsWithAlternatesAndShowThemTogether()
    {
        // B and V point at missing files, so they must end up showing c.png (32x4) and v.mp4;
        // after 5 seconds only the 404 is logged, and by 8 seconds all three show at once.
        Start("<data>" + Link("image", "a.png", "A") + Link("image", "b.png", "B", "c.png") + Link("video", "w.mp4", "V", "v.mp4") + "</data>");
        string log = Do("wait 5");
        Assert.Contains("HTTP/1.1 404", log);
        Assert.DoesNotContain("Alter link video", log);
        Assert.Equal("", Seen());

        log = Do("wait 3");
        Assert.Contains("Alter link video is preparing", log);
        Assert.Equal("A:16x8 B:32x4 V:plays", Seen());
        foreach (string title in new[] { "A", "B" })
        {
            Assert.Contains("OpenURL https://shop/" + title, Do("click ImageScript#" + Slot(title) + ".OpenActionLink"));
        }
        Assert.Contains("OpenURL https://shop/V", Do("click VideoScript.OpenActionLink"));
    }

    [Fact]
    public void OneLinkIsShownAloneAndBrokenXmlShowsNothing()
    {
        Start("<data>" + Link("image", "a.png", "Curl") + "</data>");
        Do("wait 2");
        Assert.Equal("Curl:16x8", Seen());

        // The linkinfo element is never closed, so the XML cannot be parsed and no slot appears.
        Start("<data><linkinfo><url>" + site + "a.png</url></data>");
        Assert.Contains("Warning: XML is broken", Do("wait 2"));
        Assert.Equal("", Seen());
    }

    [Fact]
    public void DeviceLoginByPlatform()
    {
        // On IPhonePlayer the login uses the device identifier, while LinuxPlayer logs a fixed id
        // instead.
        Assert.Contains("login to title GAME as device " + SystemInfo.deviceUniqueIdentifier, Start("<data/>", "IPhonePlayer"));
        Assert.Contains("login to title GAME as device 0123456789ABCDEF", Start("<data/>", "LinuxPlayer"));
        Assert.DoesNotContain("Exception", Do("wait 2"));
    }

    [Fact]
    public void CountdownDelaysTheShowAndReloadsReshufflePeriodically()
    {
        Start("<data>" + Link("image", "a.png", "A") + Link("image", "c.png", "B") + "</data>");
        // These fields are set after start-up but before the first wait, so the first show and the
        // reloads run on them.
        var playFab = GameObject.Find("PlayFab").GetComponent<PlayFabScript>();
        playFab.m_isCountdownShow = true;
        playFab.m_tryToShowAtExactTime = 3f;
        playFab.m_loadNewLinksTimer = 0.5f;
        Do("wait 3.5");
        Assert.Equal("", Seen());
        Do("wait 1");
        Assert.Equal("A:16x8 B:32x4", Seen());

        // After the refresh timeout, twenty half-second samples keep both slots shown, while the
        // first slot's title takes both values.
        Assert.Contains("Refresh links timeout occured.", Do("wait 56"));
        var firsts = Enumerable.Range(0, 20).Select(i =>
        {
            Do("wait 0.5");
            Assert.Equal("A:16x8 B:32x4", Seen());
            return One<ImageScript>().m_titleText.text;
        }).ToList();
        Assert.Equal(2, firsts.Distinct().Count());
    }
}
