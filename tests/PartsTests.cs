/*
 * Checks small scene behaviours frame by frame: menu camera easing, turning and animated parts,
 * the hidden iOS-only object, a windmill, bullets, sounds, the gate key and the older round timer.
 * Expected values are built from Time.deltaTime times a frame count, so they depend on the step
 * each frame takes.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PartsTests : Play
{
    [Fact]
    public void MenuPartsEaseTurnHideAndCycleFrames()
    {
        Transform camera = GameObject.Find("MainCamera").transform;
        float far = Vector3.Distance(camera.position, new Vector3(0f, 1f, -3f));
        Do("wait 0.2");
        // Over the 0.2-second wait the camera moves 11 frames closer to (0, 1, -3) at 5 units a
        // second.
        Assert.Equal(far - 11 * Time.deltaTime * 5f, Vector3.Distance(camera.position, new Vector3(0f, 1f, -3f)), 3);
        Assert.Equal(One<Rotator1>().speed * Time.time, One<Rotator1>().transform.eulerAngles.x, 1);
        Assert.False(Shown("iosOnly"));
        var gif = One<GifScript>();
        Do("wait 0.13");
        // The frame shown is whole tenths of Time.time modulo 3, which is 10 frames a second over
        // three frames.
        Assert.Same(gif.frames[(int)(Time.time * 10) % 3], gif.raw.texture);
    }

    [Fact]
    public void GamePartsFlyTurnSoundShowTheShellAndUnlockByKey()
    {
        StartGame("weapon 3");
        Transform arms = One<CameraUnitController>().transform;
        Assert.True(arms.Find("Crossbow_01/shell").gameObject.activeSelf);
        Transform windmill = GameObject.Find("windmill").transform;
        float yaw = windmill.eulerAngles.y;
        Do("wait 0.1");
        // The windmill turns 60 degrees a second, six frames here. The bullet then flies 10 units
        // a second, 26 frames by the check, and is gone a second after the shot.
        Assert.Equal(yaw + 6 * Time.deltaTime * 60f, windmill.eulerAngles.y, 2);
        GameManager.instance.Shot(Vector3.zero, new Vector3(0f, 0f, 10f));
        Do("wait 0.5");
        Assert.Equal(new Vector3(0f, 0f, 26 * Time.deltaTime * 10f), One<Bullet>().transform.position);
        Do("wait 0.5");
        Assert.Empty(Object.FindObjectsOfType<Bullet>());
        Assert.Contains("Sound crossbow_shot", Do("mousedown", "mouseup"));
        // Playing a sound name that doesn't exist logs nothing.
        Assert.Equal("", Do("click SoundManager.Play nothing"));


        Do("key L", "wait 1");
        // L raises the gate from 1 at one unit a second, 51 frames here.
        Assert.Equal(1f + 51 * Time.deltaTime, GameObject.Find("gate").transform.position.y, 3);
    }

    [Fact]
    public void OldRoundTimerRepeatsItsCountdownFromALongPastStart()
    {
        StartGame();
        One<InRoomRoundTimer>().enabled = false;
        One<InRoomRoundTimerOld>().enabled = true;
        Do("wait 0.1");
        Assert.Equal("waiting other players", One<InRoomRoundTimerOld>().timeText.text);
        Do("join Bob", "wait 0.1");
        // Sets the start 12.3 seconds in the past. The old timer folds that into its repeating
        // countdown and shows 2 left. The 2.7-second wait passes the opening, after which the
        // timer disables itself and the game timer reads 4:59.
        PhotonNetwork.CurrentRoom.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "st", PhotonNetwork.Time - 12.3 } });
        Do("wait 0.1");
        Assert.Equal("Gates will open: 2", One<InRoomRoundTimerOld>().timeText.text);
        // barrier0 must still be shown before the gates open.
        Assert.False(Shown("barrier0") == false);
        Do("wait 2.7");
        Assert.False(Shown("barrier0"));
        Assert.False(One<InRoomRoundTimerOld>().enabled);
        Assert.Equal("4:59", GameTimer.instance.timeText.text);
    }
}
