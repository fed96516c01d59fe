/*
 * Checks combat in a running match. Each test starts the game through the Play base class,
 * sometimes with saved gear such as "weapon 3" or "armor 0", and adds remote players with Do("join
 * ..."). Further Do commands advance time and input. The test then inspects the log text Do
 * returns, Photon player properties and scores, scene objects and HUD texts. Teams follow join
 * order, with Ann and Cid on team 0 and Bob on team 1, which is how the melee test tells friendly
 * hits from hostile ones.
 */
using System.Linq;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class CombatTests : Play
{
    /// <summary>
    /// Finds units and players by nickname. First throws when nothing matches, so a name that never
    /// joined, or that has left, fails here rather than at a later assertion.
    /// </summary>
    static UnitController Unit(string name) { return UnitManager.instance.units.First(u => u.GetPlayer().NickName == name); }
    static Player Other(string name) { return PhotonNetwork.PlayerList.First(p => p.NickName == name); }

    [Fact]
    public void RangedHitScoresByShareOfHealthSendsTheDamageAndShowsTheBullet()
    {
        StartGame("weapon 3");
        Do("join Bob", "wait 0.1");
        // The text Do returns is searched for the damage RPC that this click sent to Bob.
        string log = Do("mousedown", "mouseup");
        Assert.Contains("RPC Damage to Bob", log);
        Assert.Equal(100, PhotonNetwork.LocalPlayer.GetScore());
        // Exactly one Bullet must exist after the shot: one projectile for the one click.
        Assert.Single(Object.FindObjectsOfType<Bullet>());
    }

    [Fact]
    public void MeleeReachesTwoMetresAndOnlyTheOtherTeamIsHurt()
    {
        StartGame();
        Do("join Bob", "join Cid", "wait 0.1");
        // Bob starts out of melee reach, so the first swing logs no hit. Holding W for 3.2 seconds
        // brings him within reach for the second swing.
        Assert.DoesNotContain("Attack hit", Do("mousedown", "mouseup"));
        Do("hold W 3.2");
        Assert.Contains("RPC Damage to Bob", Do("mousedown", "mouseup"));
        // Cid, Ann's teammate by join order, is placed one metre ahead of the camera rig and one
        // metre lower, which is where the unit stands under the rig. The swing reaches his model,
        // logged as ModularCharacters, but sends him no damage RPC. The score stays at the 100
        // earned from Bob.
        Unit("Cid").transform.position = One<FP_Controller>().transform.position + new Vector3(0f, -1f, 1f);
        string log = Do("wait 0.2", "mousedown", "mouseup");
        Assert.Contains("name=ModularCharacters", log);
        Assert.DoesNotContain("RPC Damage to Cid", log);
        Assert.Equal(100, PhotonNetwork.LocalPlayer.GetScore());
    }

    [Fact]
    public void DamageFromAnotherPlayerBlocksAssistsKillsDropsAndRespawns()
    {
        StartGame("armor 0");
        Do("join Bob", "join Cid", "wait 6");
        var hp = Unit("Ann").GetComponent<UnitControllerNet>().imageHP;
        // With armor 0 Ann has 5 base HP plus 10, which is 15, so a hit of 3 leaves 12 of 15 on
        // both the HUD bar and the unit's own bar.
        Do("hit Bob 3");
        Assert.Null(Other("Bob").CustomProperties["assist"]);
        Assert.Equal(12f / 15f, MenuManager.instance.imageHP.fillAmount);
        Assert.Equal(12f / 15f, hp.fillAmount);
        Assert.True(Shown("panelDamage"));

        // Key C blocks, and with no shield the block factor is 0.5. The next hit of 4 therefore
        // costs 2, and the bar drops from 12 to 10 of 15.
        Do("key C", "wait 1");
        Do("hit Bob 4");
        Assert.Equal(10f / 15f, hp.fillAmount);
        Assert.Null(Other("Bob").CustomProperties["assist"]);
        // A hit by Cid stores a value under Cid's assist property, while Bob's stays empty.
        Do("hit Cid 4");
        Assert.Equal(13, Other("Cid").CustomProperties["assist"]);

        Do("wait 6");
        // A hit of 20 is more than what is left of 15. Bob gets the kill, Ann's dead count is 1,
        // and the kill message names both.
        Do("hit Bob 20");
        Assert.Null(Other("Bob").CustomProperties["assist"]);
        Assert.Equal(1, Other("Bob").CustomProperties["kills"]);
        Assert.Equal(1, PhotonNetwork.LocalPlayer.CustomProperties["dead"]);
        Assert.Equal("Bob killed Ann", Text("message(Clone)"));
        Do("hit Bob 5", "wait 0.1");
        Assert.Equal(1, GameScores.instance.score2);
        // While Ann is dead the local rig is gone. Five seconds later one rig is back, the dropped
        // item lies at the spot where the unit fell near the origin, and the dead count stays at 1
        // after the respawn.
        Assert.Empty(Object.FindObjectsOfType<FP_Controller>());
        Do("wait 5");
        Assert.Single(Object.FindObjectsOfType<FP_Controller>());
        Assert.Equal(new Vector3(0f, 0.2f, 0f), One<MapItem>().transform.position);
        Assert.Equal(1, PhotonNetwork.LocalPlayer.CustomProperties["dead"]);
    }

    [Fact]
    public void MapItemsArePlacedPickedUpForAllAndEquipTheWeapon()
    {
        StartGame("weapon 1");
        // ItemManager.Test places two items on the map, and the pickup button shows because the
        // player is near one.
        Do("join Bob", "click ItemManager.Test", "wait 0.1");
        Assert.Equal(2, Object.FindObjectsOfType<MapItem>().Length);
        Assert.True(Shown("button"));
        var arms = One<CameraUnitController>().transform;
        // Key E picks up one item, leaving one on the map. The sword shows in the arms with 5
        // damage, and the saved unit_info1 JSON records index 1.
        Do("key E", "wait 0.1");
        Assert.Single(Object.FindObjectsOfType<MapItem>());
        Assert.Equal("DMG: 5", Text("textDmg"));
        Assert.True(arms.Find("Sword_01").gameObject.activeSelf && !arms.Find("Axe_01").gameObject.activeSelf);
        Assert.Contains("\"index\":1", PlayerPrefs.GetString("unit_info1"));

        // Walking right for a second reaches the second item. Its pickup is sent to Bob as
        // UpdateItems, so it vanishes for every player, and the button hides once no item is left.
        Do("hold D 1");
        Assert.True(Shown("button"));
        Assert.Contains("RPC UpdateItems to Bob", Do("key E", "wait 0.1"));
        Assert.Empty(Object.FindObjectsOfType<MapItem>());
        Assert.False(Shown("button"));
        Assert.Equal(0, Unit("Ann").GetComponent<UnitControllerNet>().GetInfo().GetWeapon().index);
        Assert.True(arms.Find("Sword_01").gameObject.activeSelf);
        Do("key C");
        // The block trigger follows the weapon in hand, here the sword.
        Assert.Equal("sword_block", arms.GetComponent<Animator>().lastTrigger);
    }

    [Fact]
    public void HudShowsTeamHpMarkersDamageMessagesScoreboardAndRegion()
    {
        // Checked on the menu before any game starts. The fps label must read as milliseconds with
        // one decimal, followed by a whole fps count in brackets.
        Assert.Matches(@"^\d+\.\d ms \(\d+ fps\)$", Text("textFps"));
        StartGame();
        // The local player is on team 0, shown with the blue health sprite, and the region label
        // reads local.
        Assert.Equal("hpBlue", MenuManager.instance.imageHP.sprite.name);
        Assert.Equal("region=local", Text("textRegion"));
        Do("join Bob", "wait 0.1");
        var markers = Object.FindObjectsOfType<UIGameHP>();
        // Markers are blue for the player's own team and red for Bob's. Bob's marker sits at his
        // position projected to the screen by the main camera.
        Assert.Equal(new[] { Color.blue, Color.red }, markers.Select(m => m.image.color));
        Assert.Equal((Vector2)MenuManager.instance.mainCamera.WorldToScreenPoint(Unit("Bob").transform.position), markers[1].GetComponent<RectTransform>().anchoredPosition);

        // Sends ShowDamage straight to the local player, without any hit, so the test can check
        // the number and its yellow color.
        One<GameManager>().photonView.RPC("ShowDamage", PhotonNetwork.LocalPlayer, 7);
        Assert.Equal("7", Text("textDamage"));
        Assert.Equal(Color.yellow, MenuManager.instance.textDamage.color);
        GameManager.instance.SendAllKilled("Bob", "Cid");
        // The kill message is still shown at 4.9 seconds, and by 5.1 seconds it is gone along with
        // the damage text.
        Do("wait 4.9");
        Assert.Equal("Bob killed Cid", Text("message(Clone)"));
        Do("wait 0.2");
        Assert.False(Shown("message(Clone)") || Shown("textDamage"));

        // With Bob at 300 and Ann at 100, the scoreboard lists Bob first as place 1. Each row sits
        // under its team's parent, and only the local player's score is green.
        PhotonNetwork.LocalPlayer.SetScore(100);
        Other("Bob").SetScore(300);
        Do("click MenuManager.OnStatistic");
        var rows = Object.FindObjectsOfType<UIUserStat>();
        Assert.Equal(new[] { "Bob", "Ann" }, rows.Select(r => r.textName.text));
        Assert.Equal(new[] { "1", "2" }, rows.Select(r => r.textPlace.text));
        Assert.Equal(new[] { "team1", "team0" }, rows.Select(r => r.transform.parent.name));
        Assert.Equal(new[] { Color.white, Color.green }, rows.Select(r => r.textScore.color));
    }
}
