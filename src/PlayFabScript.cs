/*
 * Logs in to PlayFab, reads one title-data entry that holds XML link descriptions, and fills scene
 * image and video panels from it. Initialize starts a device-ID login and a waiting coroutine. The
 * login callback fetches title data, OperateXMLtoJSON turns the XML into link records, and those
 * records are registered into the extracted image and video lists. Image textures are then
 * downloaded, and each finished download lowers m_textureDownloadsToWait; the waiting coroutine
 * holds until login, registration and downloads are done, plus the countdown if enabled.
 * LoadAndShowAllOnScene copies records into panels by index, waits until every started video
 * reports ready through m_videoDownloadsToWait, and shows them; Update can repeat this on a timer.
 */
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Xml;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

public class PlayFabScript : MonoBehaviour
{
    /// <summary>
    /// Single shared instance, set by Init and read through Instance.
    /// </summary>
    private static PlayFabScript _instance;

    [System.Serializable]
    public enum PlatformType
    {
        UnityEditor,
        Android,
        IOS
    }

    /// <summary>
    /// Chooses the login call in Initialize; with m_autoDetectPlatform it is overwritten only on
    /// Android and iPhone players, so any other runtime keeps the inspector value.
    /// </summary>
    public PlatformType m_platform;
    public bool m_autoDetectPlatform;

    /// <summary>
    /// Copied into PlayFabSettings.TitleId only when that is null or empty at Initialize.
    /// </summary>
    [Tooltip("Is used only if you didnt set it in settings menu")]
    public string m_playFabSettingsTitleId;
    /// <summary>
    /// Title-data key whose value must be an XML document made of linkinfo elements.
    /// </summary>
    public string m_mainTitleDataKey;
    //Countdown setup
    public bool m_isCountdownShow;
    /// <summary>
    /// Seconds counted down once per frame in the ready coroutine; when m_isCountdownShow is set,
    /// display also waits for it to reach zero.
    /// </summary>
    public float m_tryToShowAtExactTime;
    //Randomize source list order
    public bool m_isRandomizeLinks;
    //Alter links substitute
    public float m_globalAlterLinkTimeout;
    //Loading source list from server while program is running
    public bool m_isLoadNewLinksAfterTime;
    /// <summary>
    /// Reload period in seconds; the refresh in Update runs only when both
    /// m_isLoadNewLinksAfterTime and m_isRandomizeLinks are true.
    /// </summary>
    public float m_loadNewLinksTimer;
    /// <summary>
    /// Time left until the next refresh, reset to m_loadNewLinksTimer each time it drops below
    /// zero.
    /// </summary>
    private float                           m_loadNewLinksTimerLeft;
    //Boolean which stipulates if everything is ready
    private bool                            m_isAllDataRegistred;
    /// <summary>
    /// Image downloads still pending: raised in RegisterImage and lowered when each
    /// DownloadImageCoroutine ends, whether or not it got a texture.
    /// </summary>
    private int                             m_textureDownloadsToWait;
    /// <summary>
    /// Pending video preparations, raised per panel in LoadVideoDataToScene and lowered by
    /// VideoScript once its player is prepared, which is why it is public.
    /// </summary>
    [HideInInspector]
    public int                              m_videoDownloadsToWait;
    //End of Main settings
    //Scene referencies
    [HeaderAttribute("Dont change data below")]
    public Transform                        m_canvasTr;
    /// <summary>
    /// Prefabs instanced under m_canvasTr by the context-menu commands.
    /// </summary>
    public GameObject                       m_imagePrefab;
    public GameObject                       m_videoPrefab;
    //Extracted data structs
    [System.Serializable]
    public class ExtractedVideoData
    {
        public string url;
        public string action;
        public string title;
        public string description;
        /// <summary>
        /// Fallback URL that VideoScript tries after the main URL times out.
        /// </summary>
        public string alter;

        public ExtractedVideoData(string _url, string _action, string _title, string _description, string _alter)
        {
            url = _url;
            action = _action;
            title = _title;
            description = _description;
            alter = _alter;
        }

    }

    [System.Serializable]
    public class ExtractedImageData
    {
        /// <summary>
        /// Null until DownloadImageCoroutine stores a texture here; an entry still null is assigned
        /// to its panel as a null texture.
        /// </summary>
        public Texture texture;
        public string url;
        public string action;
        public string title;
        public string description;
        public string alter;

        public ExtractedImageData(Texture _tex, string _url, string _action, string _title, string _description, string _alter)
        {
            texture = _tex;
            url = _url;
            action = _action;
            title = _title;
            description = _description;
            alter = _alter;
        }
    }
    ////Data lists to process
    public List<ExtractedImageData>         m_extractedImageDataList;
    public List<ExtractedVideoData>         m_extractedVideoDataList;
    //Lists of objects to fill
    public List<ImageScript>                m_sceneImageList;
    /// <summary>
    /// Panels are paired with extracted records by index, and only the first min(panel count,
    /// record count) of each list are filled and shown.
    /// </summary>
    public List<VideoScript>                m_sceneVideoList;

    //Inner JSON Classes
    //Multiple of data
    [System.Serializable]
    public class LinkInfo
    {
        /// <summary>
        /// Filled by Json.NET from the JSON made of the XML, so each field matches a child element
        /// of linkinfo by name.
        /// </summary>
        public string url;
        /// <summary>
        /// Matched by substring: a value containing "image" or "video" selects that kind, and
        /// anything else is ignored.
        /// </summary>
        public string type;
        public string action;
        public string title;
        public string description;
        public string alter;
    }
    /// <summary>
    /// Shape of the converted XML when the root holds two or more linkinfo elements, which Json.NET
    /// turns into an array.
    /// </summary>
    [System.Serializable]
    public class JSONDataMultiple
    {
        public MultiLinkData data;


        /// <summary>
        /// Wraps the single-link shape so callers always read one array, here of length 1.
        /// </summary>
        public void FromSingle(JSONDataOne _data)
        {
            data = new MultiLinkData();
            data.linkinfo = new LinkInfo[1];
            data.linkinfo[0] = _data.data.linkinfo;
        }

    }
    [System.Serializable]
    public class MultiLinkData
    {
        public LinkInfo[] linkinfo;
    }
    //One data 
    [System.Serializable]
    public class JSONDataOne
    {
        public SingleLinkData data;
    }
    /// <summary>
    /// Shape when the root holds exactly one linkinfo, which the conversion emits as an object
    /// rather than an array.
    /// </summary>
    [System.Serializable]
    public class SingleLinkData
    {
        public LinkInfo linkinfo;
    }
    //End of inner JSON classes
    void Awake()
    {
        // Init looks up the object named PlayFab and initializes its component; a different, later
        // instance destroys its own game object.
        if (_instance == null)
        {
            Init();
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Initializes lazily on first access, so a caller such as VideoScript.Awake that runs before
    /// this Awake still gets an initialized instance.
    /// </summary>
    public static PlayFabScript Instance
    {
        get
        {
            if (_instance == null)
            {
                Init();
            }
            return _instance;
        }
        private set
        {
            _instance = value;
        }

    }
    static void Init()
    {
        // Requires an active object named PlayFab carrying this component; otherwise Find or
        // GetComponent yields null and the next call throws.
        _instance = GameObject.Find("PlayFab").GetComponent<PlayFabScript>();
        _instance.Initialize();
    }
    /// <summary>
    /// Resets counters, hides all panels, resolves the title ID and platform, sends the login for
    /// that platform, then starts the ready coroutine.
    /// </summary>
    private void Initialize()
    {
        m_videoDownloadsToWait = 0;
        m_textureDownloadsToWait = 0;
        m_isAllDataRegistred = false;
        if (m_isLoadNewLinksAfterTime)
        {
            m_loadNewLinksTimerLeft = m_loadNewLinksTimer;
        }
        // Panels stay hidden until ShowLoadedImages and ShowLoadedVideo enable them.
        HideAll();
        if (string.IsNullOrEmpty(PlayFabSettings.TitleId))
        {
            PlayFabSettings.TitleId = m_playFabSettingsTitleId;
        }
        if (m_autoDetectPlatform)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                m_platform = PlatformType.Android;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                m_platform = PlatformType.IOS;
            }
        }
        // In the editor the Android login is used with a fixed device ID and CreateAccount, so
        // every editor session logs into the same account.
        if (m_platform == PlatformType.UnityEditor)
        {
            var request = new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = "0123456789ABCDEF", CreateAccount = true };
            PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLoginSuccess, OnLoginFailure);
        }
        else if (m_platform == PlatformType.Android)
        {
            var request = new LoginWithAndroidDeviceIDRequest { CreateAccount = true, AndroidDeviceId = SystemInfo.deviceUniqueIdentifier };
            PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLoginSuccess, OnLoginFailure);
        }
        else if (m_platform == PlatformType.IOS)
        {
            var request = new LoginWithIOSDeviceIDRequest { TitleId = PlayFabSettings.TitleId, DeviceId = SystemInfo.deviceUniqueIdentifier, OS = SystemInfo.operatingSystem, DeviceModel = SystemInfo.deviceModel, CreateAccount = true };
            PlayFabClientAPI.LoginWithIOSDeviceID(request, OnLoginSuccess, OnLoginFailure);
        }
        // Started right after the login request; the coroutine polls IsClientLoggedIn, so it does
        // not depend on when the callback arrives.
        LoadAllToSceneOnReady();
        enabled = true;
    }

    /// <summary>
    /// Title data is requested only after a successful login; on failure nothing is fetched and the
    /// ready coroutine keeps polling.
    /// </summary>
    private void OnLoginSuccess(LoginResult result)
    {
        Debug.Log("Logged in PlayFab");
        ClientGetTitleData();
    }

    private void OnLoginFailure(PlayFabError error)
    {
        Debug.LogWarning("Something went wrong");
        Debug.LogError("Here's some debug information:");
        Debug.LogError(error.GenerateErrorReport());
    }
    private void Update()
    {
        // A refresh only reshuffles and re-applies the lists already loaded; it does not fetch
        // title data again.
        if (m_isLoadNewLinksAfterTime&&m_isRandomizeLinks)
        {
            m_loadNewLinksTimerLeft -= Time.deltaTime;
            if(m_loadNewLinksTimerLeft < 0f)
            {
                m_loadNewLinksTimerLeft = m_loadNewLinksTimer;
                StartCoroutine(LoadAndShowAllOnScene());
                Debug.Log("Refresh links timeout occured.");
            }
        }
    }

    /// <summary>
    /// Shuffles if enabled, copies records into panels, waits until every started video is
    /// prepared, then enables images and starts videos.
    /// </summary>
    IEnumerator LoadAndShowAllOnScene()
    {
        if (m_isRandomizeLinks)
        {
            RandomizeVideoList();
            RandomizeImageList();
        }
        LoadImageDataToScene();
        LoadVideoDataToScene();
        // LoadVideoDataToScene raises this counter per video and VideoScript lowers it when
        // preparation ends.
        while (m_videoDownloadsToWait > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        ShowLoadedImages();
        ShowLoadedVideo();
    }
    public void LoadAllToSceneOnReady()
    {
        StartCoroutine(LoadAllToSceneOnReadyCoroutine());
    }
    /// <summary>
    /// Polls the login once per second, then waits per frame for registration and image downloads.
    /// </summary>
    IEnumerator LoadAllToSceneOnReadyCoroutine()
    {
        WaitForSeconds wait = new WaitForSeconds(1f);
        while (!PlayFabClientAPI.IsClientLoggedIn())
        {
            yield return wait;
        }
        
        if (m_isCountdownShow)
        {
            // With the countdown, display also waits for m_tryToShowAtExactTime to reach zero;
            // e.g. 3.0 at 60 fps takes about 180 frames.
            while (!m_isAllDataRegistred || m_tryToShowAtExactTime > 0.0f || m_textureDownloadsToWait!=0)
            {
                if (m_tryToShowAtExactTime > 0.0f)
                {
                    m_tryToShowAtExactTime -= Time.deltaTime;
                }
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            // Without the countdown the timer still runs down but does not hold back display.
            while (!m_isAllDataRegistred || m_textureDownloadsToWait != 0)
            {
                if (m_tryToShowAtExactTime > 0.0f)
                {
                    m_tryToShowAtExactTime -= Time.deltaTime;
                }
                yield return new WaitForEndOfFrame();
            }
        }
        // Runs the same load-and-show routine the refresh timer uses.
        StartCoroutine(LoadAndShowAllOnScene());
    }
    private void RandomizeVideoList()
    {
        // Thirty random pair swaps rather than a full shuffle; a pick of the same index twice
        // leaves it in place. The Count check skips empty lists, where Range(0, 0) returns 0 and
        // indexing would throw.
        for (int i = 0; i < 30 && m_extractedVideoDataList.Count > 0; i++)
        {
            int rand_1 = UnityEngine.Random.Range(0, m_extractedVideoDataList.Count);
            int rand_2 = UnityEngine.Random.Range(0, m_extractedVideoDataList.Count);
            ExtractedVideoData exData = m_extractedVideoDataList[rand_1];
            m_extractedVideoDataList[rand_1] = m_extractedVideoDataList[rand_2];
            m_extractedVideoDataList[rand_2] = exData;
        }
    }
    private void RandomizeImageList()
    {
        for (int i = 0; i < 30 && m_extractedImageDataList.Count > 0; i++)
        {
            int rand_1 = UnityEngine.Random.Range(0, m_extractedImageDataList.Count);
            int rand_2 = UnityEngine.Random.Range(0, m_extractedImageDataList.Count);
            ExtractedImageData exData = m_extractedImageDataList[rand_1];
            m_extractedImageDataList[rand_1] = m_extractedImageDataList[rand_2];
            m_extractedImageDataList[rand_2] = exData;
        }
    }
    /// <summary>
    /// Calls SetEnable(false) on every panel in both lists.
    /// </summary>
    public void HideAll()
    {
        foreach(ImageScript imageScript in m_sceneImageList)
        {
            imageScript.SetEnable(false);
        }
        foreach(VideoScript videoScript in m_sceneVideoList)
        {
            videoScript.SetEnable(false);
        }
    }
    private void ShowLoadedImages()
    {
        // Only panels that received data are shown; e.g. 5 panels and 3 records enable panels 0 to
        // 2.
        int minCount = Mathf.Min(m_sceneImageList.Count, m_extractedImageDataList.Count);
        for (int i = 0; i < minCount; i++)
        {
            m_sceneImageList[i].SetEnable(true);
        }
    }
    private void ShowLoadedVideo()
    {
        int minCount = Mathf.Min(m_sceneVideoList.Count, m_extractedVideoDataList.Count);
        for (int i = 0; i < minCount; i++)
        {
            m_sceneVideoList[i].SetEnable(true);
            m_sceneVideoList[i].StartPlaying();
        }
    }
    private void LoadImageDataToScene()
    {
        int minCount = Mathf.Min(m_sceneImageList.Count, m_extractedImageDataList.Count);
        for (int i = 0; i < minCount; i++)
        {
            // No download happens here; the texture is whatever DownloadImageCoroutine has stored
            // so far.
            m_sceneImageList[i].m_image.texture = m_extractedImageDataList[i].texture;
            m_sceneImageList[i].m_action = m_extractedImageDataList[i].action;
            m_sceneImageList[i].InitText(m_extractedImageDataList[i].title, m_extractedImageDataList[i].description);
        }
    }
    private void LoadVideoDataToScene()
    {
        int minCount = Mathf.Min(m_sceneVideoList.Count, m_extractedVideoDataList.Count);
        for (int i = 0; i < minCount; i++)
        {
            // Counted before Init so the wait in LoadAndShowAllOnScene covers this video.
            m_videoDownloadsToWait++;
            m_sceneVideoList[i].Init(true, m_extractedVideoDataList[i].url, m_extractedVideoDataList[i].action, m_extractedVideoDataList[i].title, m_extractedVideoDataList[i].description, m_extractedVideoDataList[i].alter, true);

        }
    }
    /// <summary>
    /// Requests only the main key; on success it converts the XML, registers each complete link,
    /// marks registration done, then starts one download per registered image.
    /// </summary>
    public void ClientGetTitleData()
    {
        GetTitleDataRequest _request = new GetTitleDataRequest();
        _request.Keys = new List<string> { m_mainTitleDataKey };
        Debug.Log("Request created");
        PlayFabClientAPI.GetTitleData(_request, result =>
        {
            if (result.Data == null)
            {
                Debug.Log("No data");
                return;
            }
            if (result.Data.ContainsKey(m_mainTitleDataKey))
            {
                Debug.Log("Result recieved");
                JSONDataMultiple JSONData = OperateXMLtoJSON(result);
                // Broken XML ends processing here; registration stays unset, so the ready
                // coroutine keeps waiting and nothing is shown.
                if (JSONData == null)
                {
                    return;
                }
                foreach (var _data in JSONData.data.linkinfo)
                {
                    // A link needs type, action and url; one missing any of them is skipped.
                    if (!string.IsNullOrEmpty(_data.type)&&!string.IsNullOrEmpty(_data.action)&&!string.IsNullOrEmpty(_data.url))
                    {
                        if (_data.type.Contains("image"))
                        {
                            RegisterImage(_data.url, _data.action, _data.title, _data.description, _data.alter);
                        }
                        else if (_data.type.Contains("video"))
                        {
                            RegisterVideo(_data.url, _data.action, _data.title, _data.description, _data.alter);
                        }
                    }
                }
                // Set before the downloads start, which is fine because RegisterImage has already
                // raised m_textureDownloadsToWait for each image and the ready coroutine waits on
                // that too.
                m_isAllDataRegistred = true;
                for (int i = 0; i < m_extractedImageDataList.Count; i++)
                {
                    DownloadImage(m_extractedImageDataList[i].url, m_extractedImageDataList[i].alter);
                }
            }

        }, (error) => {
            Debug.Log("Got error getting titleData");
        });

    }
    /// <summary>
    /// Returns null when the XML does not parse; otherwise it converts the document to JSON and
    /// picks the class that fits the linkinfo count.
    /// </summary>
    public JSONDataMultiple OperateXMLtoJSON(GetTitleDataResult result)
    {
        JSONDataMultiple JSONData = new JSONDataMultiple();
        XmlDocument doc = new XmlDocument();
        // With no resolver, external entities and DTDs named in the XML are not fetched.
        doc.XmlResolver = null;
        string jsonText;
        try
        {
            doc.LoadXml(result.Data[m_mainTitleDataKey]);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("XML is broken " + ex);
            return null;
        }
        // The JSON keeps the root element's name as its top-level property, and that property must
        // bind to the data field for the classes below to fill.
        jsonText = JsonConvert.SerializeXmlNode(doc);
        //A single link comes as one linkinfo object instead of an array, so we count the linkinfo elements under the root
        int matchesCount = doc.DocumentElement.SelectNodes("linkinfo").Count;
        Debug.Log("JSON title data: " + jsonText);
        if (matchesCount == 1)
        {
            //With one link the xml root holds linkinfo directly instead of an array with one link.
            JSONDataOne JSONData_One = JsonConvert.DeserializeObject<JSONDataOne>(jsonText, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None });
            //Wrap data in linkinfo class
            JSONData.FromSingle(JSONData_One);
        }
        else if (matchesCount == 0)
        {
            //No link: an empty list, so the show goes on with nothing to show.
            JSONData.data = new MultiLinkData() { linkinfo = new LinkInfo[0] };
        }
        else
        {
            // Two or more linkinfo elements become a JSON array that binds to LinkInfo[].
            JSONData = JsonConvert.DeserializeObject<JSONDataMultiple>(jsonText, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None });
        }
        return JSONData;
    }
    /// <summary>
    /// Adds a record without a texture and counts one pending download; ClientGetTitleData starts
    /// that download later.
    /// </summary>
    public void RegisterImage(string url, string action, string title, string description, string alterLink)
    {
        m_textureDownloadsToWait++;
        m_extractedImageDataList.Add(new ExtractedImageData(null, url, action, title, description, alterLink));
    }
    public void RegisterVideo(string url, string action, string title, string description, string alterLink)
    {
        m_extractedVideoDataList.Add(new ExtractedVideoData(url, action, title, description, alterLink));
    }
    public void DownloadImage(string url, string alterLink)
    {
        StartCoroutine(DownloadImageCoroutine(url, alterLink));
    }
    /// <summary>
    /// Tries the main URL, then the alternate if the first failed and one is given, storing the
    /// texture in the first matching entry that has none yet. Entries sharing a URL each get one
    /// download, so each gets its own texture.
    /// </summary>
    IEnumerator DownloadImageCoroutine(string url, string alterLink)
    {
        bool isDirectUrlSuccess = true;
        // A network or HTTP error, or a null texture, marks the main URL as failed.
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
        {
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.error);
                isDirectUrlSuccess = false;
            }
            else
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(uwr);
                if (texture == null)
                {
                    Debug.Log("Null texture recieved - using alter link");
                    isDirectUrlSuccess = false;
                }
                else
                {
                    for (int i = 0; i < m_extractedImageDataList.Count; i++)
                    {
                        // The texture goes to the first entry with this url that has none yet;
                        // setting i to Count ends the loop.
                        if (m_extractedImageDataList[i].url == url && m_extractedImageDataList[i].texture == null)
                        {
                            m_extractedImageDataList[i].texture = texture;
                            i = m_extractedImageDataList.Count;
                        }
                    }
                }
            }
        }
        // The alternate is skipped when the main URL worked or when no alternate is set.
        if (!isDirectUrlSuccess && !string.IsNullOrEmpty(alterLink))
        {
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(alterLink))
            {
                yield return uwr.SendWebRequest();
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                    Debug.Log("Bad alter link");
                }
                else
                {
                    Texture2D texture = DownloadHandlerTexture.GetContent(uwr);
                    if (texture == null)
                    {
                        Debug.Log("Bad alter texture");
                    }
                    else
                    {
                        // Matches on the alternate URL because the main one failed; the empty
                        // check skips entries that have no alternate.
                        for (int i = 0; i < m_extractedImageDataList.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(m_extractedImageDataList[i].alter))
                            {
                                if (m_extractedImageDataList[i].alter == alterLink && m_extractedImageDataList[i].texture == null)
                                {
                                    m_extractedImageDataList[i].texture = texture;
                                    i = m_extractedImageDataList.Count;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Reached on every path, including when both attempts fail, so the ready coroutine is not
        // held by a failed image.
        m_textureDownloadsToWait--;
    }

    /// <summary>
    /// Editor context-menu command: drops destroyed entries, then instances a panel prefab and adds
    /// its component to the list.
    /// </summary>
    [ContextMenu("Add image")]
    public void AddImagePrefabToScene()
    {
        m_sceneImageList.RemoveAll(x => x == null);
        m_sceneImageList.Add(Instantiate(m_imagePrefab, m_canvasTr).GetComponent<ImageScript>());
    }
    [ContextMenu("Add video")]
    public void AddVideoPrefabToScene()
    {
        m_sceneVideoList.RemoveAll(x => x == null);
        m_sceneVideoList.Add(Instantiate(m_videoPrefab, m_canvasTr).GetComponent<VideoScript>());
    }
}
