/*
 * Covers the life of a match: joining and leaving, spawning with saved gear, moving, the round
 * countdown that closes the room and opens the gates, and how the game timer and team scores
 * decide a win and pay money. Tests run through the Play base class with StartGame, Do commands
 * and the Shown and Text lookups. StartGameAgain returns to the menu and starts a fresh two-player
 * round within the same test. The two-argument Text tells apart labels that share a name, such as
 * the timeText of RoundTimer and that of GameTimer.
 */
using System.Linq;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests : Play
{
    /// <summary>
    /// Reads the nickname labels under playerNames in child order, which the test compares with
    /// join order.
    /// </summary>
    static string[] Names() { return GameObject.Find("playerNames").GetComponentsInChildren<Text>().Select(t => t.text).ToArray(); }
    static UnitController Unit(string name) { return UnitManager.instance.units.First(u => u.GetPlayer().NickName == name); }

    [Fact]
    public void MatchmakingCreatesARoomTeamsByJoinOrderAndDisconnectReturnsToTheMenu()
    {
        StartGame();
        Assert.Equal("Ann", PhotonNetwork.NickName);
        Assert.True(PhotonNetwork.IsMasterClient);
        Assert.Equal(new[] { "Ann" }, Names());
        Do("join Bob", "join Cid", "wait 0.1");
        Assert.Equal(new[] { "Ann", "Bob", "Cid" }, Names());
        // Teams alternate by join order: Ann 0, Bob 1, Cid 0.
        Assert.Equal(new[] { 0, 1, 0 }, new[] { "Ann", "Bob", "Cid" }.Select(n => Unit(n).GetGroup()));
        Do("leave Bob", "wait 0.1");
        Assert.Equal(new[] { "Ann", "Cid" }, Names());

        // Sets dead and score before disconnecting, so the test can see both cleared when the
        // player starts again from the menu.
        PhotonNetwork.LocalPlayer.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "dead", 2 }, { "score", 50 } });
        PhotonNetwork.Disconnect();
        Do("wait 0.1");
        Assert.True(MenuScene.instance != null && GameManager.instance == null);
        Do("click MenuScene.OnStart", "wait 0.2");
        Assert.Null(PhotonNetwork.LocalPlayer.CustomProperties["dead"]);
        Assert.Equal(0, PhotonNetwork.LocalPlayer.GetScore());
        Do("click MenuManager.OnMainMenu", "wait 0.1");
        Assert.True(MenuScene.instance != null && PhotonNetwork.CurrentRoom == null);
    }

    [Fact]
    public void SpawnBuildsRigAndUnitWithTheSavedGearAndThePlayerMovesLooksAndCrouches()
    {
        StartGame("armor 1", "weapon 3");
        var rig = One<FP_Controller>();
        var arms = One<CameraUnitController>();
        // The camera rig spawns one metre above the unit, which stands at the origin. Armor 1 and
        // weapon 3 show as Armor_02_Male and the crossbow and give 10 damage.
        Assert.Equal(new Vector3(0f, 1f, 0f), rig.transform.position);
        Assert.Equal(new Vector3(0f, 0f, 0f), Unit("Ann").transform.position);
        Assert.Equal("DMG: 10", Text("textDmg"));
        Assert.True(arms.transform.Find("Crossbow_01").gameObject.activeSelf && arms.transform.Find("Armor_02_Male").gameObject.activeSelf);
        Assert.False(arms.transform.Find("Sword_01").gameObject.activeSelf);
        Assert.Equal("crossbow_idle", arms.GetComponent<Animator>().lastTrigger);
        Assert.Equal(0, PhotonNetwork.LocalPlayer.CustomProperties["group"]);

        Input.Hold(KeyCode.W, true);
        Do("wait 1");
        // Holding W sets the animator speed to 3. The rig ends up 51 frame times of movement at 3
        // units a second along z.
        Assert.Equal(3f, Unit("Ann").GetComponent<Animator>().GetFloat("speed"));
        Input.Hold(KeyCode.W, false);
        Do("mouse 100 0");
        Assert.Equal(51 * Time.deltaTime * 3f, rig.transform.position.z, 3);
        // A mouse move of 100 turns the rig 20 degrees, and the unit follows one metre below the
        // rig.
        Assert.Equal(20f, rig.transform.eulerAngles.y, 1);
        Assert.Equal(rig.transform.position - Vector3.up, Unit("Ann").transform.position);
        Do("key C");
        // Crouching with C halves kSpeed and plays the crossbow's block animation.
        Assert.Equal(0.5f, rig.kSpeed);
        Assert.Equal("crossbow_block", arms.GetComponent<Animator>().lastTrigger);
    }

    [Fact]
    public void RoundWaitsForTwoPlayersCountsDownClosesTheRoomAndOpensTheGates()
    {
        StartGame();
        Assert.Equal("waiting other players", Text("timeText", "RoundTimer"));
        // With a second player the countdown starts. Half a second in it shows 4. By about 3.7
        // seconds the room is closed to new players. By about 5.2 seconds the label is hidden,
        // barrier0 is down, barrier1 shows, the gate is above 1 and the five-minute game timer
        // reads 4:59.
        Do("join Bob", "wait 0.5");
        Assert.Equal("Gates will open: 4", Text("timeText", "RoundTimer"));
        Do("wait 3.2");
        Assert.False(PhotonNetwork.CurrentRoom.IsOpen);
        Do("wait 1.5");
        Assert.False(One<InRoomRoundTimer>().timeText.enabled);
        Assert.True(Shown("barrier1") && !Shown("barrier0"));
        Assert.True(GameObject.Find("gate").transform.position.y > 1f);
        Assert.Equal("4:59", Text("timeText", "GameTimer"));
    }

    [Fact]
    public void RoundTimerReopensTheRoomWhenPlayersDrop()
    {
        StartGame();
        Do("join Bob", "wait 4");
        Assert.False(PhotonNetwork.CurrentRoom.IsOpen);
        // A player leaving once the room has closed reopens it, and the label goes back to
        // waiting.
        Do("leave Bob", "wait 0.1");
        Assert.True(PhotonNetwork.CurrentRoom.IsOpen);
        Assert.Equal("waiting other players", Text("timeText", "RoundTimer"));
    }

    [Fact]
    public void AloneAfterTheStartIsAWinAndPaysCoins()
    {
        StartGame();
        // The game timer is started directly. Bob then joins and leaves after the round has begun,
        // and being left alone counts as a win for Ann. With a score of 45 the payout adds 4 + 30
        // to 1000.
        GameTimer.instance.StartGame(300f);
        Do("wait 0.1");
        Assert.False(Shown("panelWin"));
        PhotonNetwork.LocalPlayer.SetScore(45);
        Do("join Bob", "wait 6", "leave Bob", "wait 0.1");
        Assert.Equal("WIN", Text("textTitle"));
        Assert.Equal(1000 + 4 + 30, PlayerPrefs.GetInt("money"));
    }

    [Fact]
    public void AtTheEndTeamScoresDecideWithATieAWinAndReachingWinScoreEndsIt()
    {
        StartGame();
        Do("join Bob", "wait 6");
        // A death on team 0 puts team 1 ahead, so when the one-second timer ends Ann loses and no
        // money is paid.
        GameScores.instance.AddDead(0);
        GameTimer.instance.StartGame(1f);
        Do("wait 1.5");
        Assert.Equal("LOSE", Text("textTitle"));
        Assert.Equal(1000, PlayerPrefs.GetInt("money"));

        StartGameAgain();
        // With no deaths on either side, the tie counts as a win.
        GameTimer.instance.StartGame(1f);
        Do("wait 1.5");
        Assert.Equal("WIN", Text("textTitle"));

        StartGameAgain();
        // One death on team 1 does not end the game. Reaching winScore deaths on team 1 ends it at
        // once with a win for Ann.
        GameScores.instance.AddDead(1);
        Do("wait 0.1");
        Assert.False(Shown("panelWin"));
        for (int i = 1; i < GameScores.instance.winScore; i++) GameScores.instance.AddDead(1);
        Do("wait 0.1");
        Assert.Equal("WIN", Text("textTitle"));
    }

    static void StartGameAgain()
    {
        // Goes back to the menu, starts a new game, lets Bob join and waits six seconds so the
        // round has begun.
        Do("click MenuManager.OnMainMenu", "wait 0.1", "click MenuScene.OnStart", "wait 0.2", "join Bob", "wait 6");
    }

    static string Text(string name, string parent)
    {
        // First throws when no label with this name has a parent of the given name.
        return Object.FindObjectsOfType<Text>().First(t => t.name == name && t.transform.parent.name == parent).text;
    }
}
