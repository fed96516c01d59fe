/*
 * Covers the menu scene, where tests begin without StartGame. The areas tested are the look editor
 * and its wrap rules, the page wizard with its model renders, the gear shop with its confirm
 * panel, the money and name keys, and the stats that gear gives. Purchases, gear and the look are
 * kept in PlayerPrefs, so Restart shows what survives a new run. Setting buy_ keys beforehand lets
 * a test own items without paying. ToGear and Equip come from the Play base class and open the
 * gear page and choose an item by group and index.
 */
using System.Linq;
using PsychoticLab;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : Play
{
    [Fact]
    public void LookEditorChangesTheModelResetsAndTurnsByDrag()
    {
        var model = One<CharacterRandomizer>();
        // Switches to female, steps to torso 2, picks hair color 1 and sets body art to 0.25. Only
        // the second female torso shows, and the male torso stays hidden.
        Do("click CharacterSetup.OnGender", "click CharacterSetup.OnTorso", "click CharacterSetup.OnHairColor", "slide 0.25");
        Assert.Equal("Female", Text("textGender"));
        Assert.Equal("2", Text("textTorso"));
        Assert.True(model.female.torso[1].activeSelf);
        Assert.False(model.female.torso[0].activeSelf || model.male.torso[1].activeSelf);
        Assert.Equal(model.whiteHair[1], model.material.GetColor("_Color_Hair"));
        Assert.Equal(0.25f, model.material.GetFloat("_BodyArt_Amount"));

        // Dragging 100 pixels right from x 1000 turns the model 50 degrees back, from 0 to 310.
        // The same drag starting at x 100 leaves the model as it was.
        Do("mouse 1000 500", "mousedown", "mouse 1100 500", "mouseup");
        Assert.Equal(310f, model.transform.eulerAngles.y, 2);
        Do("mouse 100 500", "mousedown", "mouse 300 500", "mouseup");
        Assert.Equal(310f, model.transform.eulerAngles.y, 2);

        // R resets the look to male with the first torso.
        Do("key R");
        Assert.Equal("Male", Text("textGender"));
        Assert.Equal("1", Text("textTorso"));
        Assert.True(model.male.torso[0].activeSelf);

        // A random look must match its own labels, and head types are shown counted from 1.
        Do("click CharacterSetup.OnRnd");
        var info = One<CharacterSetup>().info;
        Assert.Equal(info.gender.ToString(), Text("textGender"));
        Assert.Equal((info.headType + 1).ToString(), Text("textHeadType"));
        Assert.True(One<CharacterSetup>().GetCharacterObjectGroups().headAllElements[info.headType].activeSelf);
    }

    [Fact]
    public void LookEditorWrapsEachKindByItsOwnRule()
    {
        var info = MenuScene.instance.characterSetup.info;
        // Hair swatches depend on skin color: after one skin step, hair color 1 is the brown one.
        Do("click CharacterSetup.OnHairColor", "click CharacterSetup.OnSkinColor");
        Assert.Equal(One<CharacterRandomizer>().brownHair[1], MenuScene.instance.characterSetup.imageHairColor.color);
        // Four skin steps in all bring the color back to White, and three torso steps bring the
        // torso back to 1.
        Do(Enumerable.Repeat("click CharacterSetup.OnSkinColor", 3).ToArray());
        Assert.Equal(SkinColor.White, info.skinColor);
        Do(Enumerable.Repeat("click CharacterSetup.OnTorso", 3).ToArray());
        Assert.Equal("1", Text("textTorso"));
        // Chest runs through its numbered pieces, and the next click sets it to -1, meaning none.
        Do(Enumerable.Repeat("click CharacterSetup.OnChest", 3).ToArray());
        Assert.Equal("3", Text("textChest"));
        Do("click CharacterSetup.OnChest");
        Assert.Equal(-1, info.chest);
        // One step of head covering type gives -1, and its label then shows the facial-hair text.
        // Four more steps wrap the type to 0, and two covering steps land on base hair.
        Do("click CharacterSetup.OnHeadCoveringType", "click CharacterSetup.OnHeadCovering");
        Assert.Equal(-1, info.headCoveringType);
        Assert.Equal("No facial hair", Text("textHeadCovering"));
        Do(Enumerable.Repeat("click CharacterSetup.OnHeadCoveringType", 4).ToArray());
        Assert.Equal("0", Text("textHeadCoveringType"));
        Do("click CharacterSetup.OnHeadCovering", "click CharacterSetup.OnHeadCovering");
        Assert.Equal(HeadCovering.HeadCoverings_Base_Hair, info.headCovering);
        Do("click CharacterSetup.OnHeadCoveringType", "click CharacterSetup.OnHair");
        Assert.Equal("No facial hair", Text("textHeadCovering"));
        Assert.Equal("0", Text("textHeadCoveringType"));
        Do("click CharacterSetup.OnHeadCoveringType", "click CharacterSetup.OnFacialHairType");
        Assert.Equal("Base hair", Text("textHeadCovering"));
        Assert.Equal(-1, info.headCoveringType);
    }

    [Fact]
    public void WizardPagesHoldRigsWhileVisibleAndPickTheLook()
    {
        var model = One<CharacterRandomizer>();
        var info = MenuScene.instance.characterSetup.info;
        // The skin page shows three head choices, each with its own render on. Picking the third
        // one sets headType 2 on the female model.
        Do("click CharacterSetup.OnGender", "click UIPanelSkin.OnNext", "wait 0.1");
        Assert.Equal(3, Object.FindObjectsOfType<UIItemSkin>().Length);
        Assert.Equal(3, UIRenderManager.instance.renders.Count(r => r.isOn));
        Do("click UIItemSkin#2.OnClick");
        Assert.Equal(2, info.headType);
        Assert.True(model.female.headAllElements[2].activeSelf);
        Assert.False(model.female.headAllElements[0].activeSelf);

        Do("click UIPanelSkin.OnNext", "click UIPanelSkin.OnNext");
        Assert.True(Shown("page4"));
        // Moving page 4 far off screen switches every render off once a frame has run, so renders
        // stay on only while their page is visible.
        One<UIPanelSkin>().rootRect[4].position = new Vector3(5000f, 0f, 0f);
        Do("wait 0.1");
        Assert.Equal(0, UIRenderManager.instance.renders.Count(r => r.isOn));
        // Prev from page 4 goes back to page 2, and two Next clicks then lead to the equipment
        // panel.
        Do("click UIPanelSkin.OnPrev");
        Assert.True(Shown("page2"));
        Do("click UIPanelSkin.OnNext", "click UIPanelSkin.OnNext");
        Assert.True(Shown("panelEquip"));
    }

    [Fact]
    public void GearShopBuysThroughTheConfirmPanelAndKeepsItAcrossRuns()
    {
        ToGear();
        // In the weapon group, cell 0 is owned, so it shows purchased without a money icon. Cells
        // 1 to 3 cost 50, 120 and 100.
        Do("click UIItemGroup#0.OnClick", "wait 0.1");
        var cells = Object.FindObjectsOfType<UIItem>();
        Assert.Equal(new[] { "0", "1", "2", "3" }, cells.Select(c => c.textCount.text));
        Assert.Equal(new[] { "50", "120", "100" }, cells.Skip(1).Select(c => c.textCost.text));
        Assert.Equal("DM: 8", cells[1].textParam.text);
        Assert.True(cells[0].textPurchased.activeSelf && !cells[0].iconMoney.activeSelf);

        // Money starts at 100, so weapon 2 at 120 can't be bought and no confirm panel shows.
        // Weapon 1 at 50 is bought, which leaves 50, gives 8 damage and shows the axe.
        Equip("weapon", 2);
        Assert.False(Shown("panelBuy"));
        Equip("weapon", 1);
        Assert.Equal("50", Text("textMoney"));
        Assert.Equal("DMG: 8", Text("textDamage"));
        Assert.True(One<CharacterRandomizer>().transform.Find("Equipment/Axe_01").gameObject.activeSelf);

        // After Restart the saved look skips the look pages. Money, the purchase and the equipped
        // weapon all come back from PlayerPrefs.
        Restart();
        Assert.True(Shown("panelEquip") && !Shown("panelSkin"));
        Assert.Equal(50, PlayerPrefs.GetInt("money"));
        Assert.True(ItemInfo.instance.groups[0].items[1].isBuy);
        Assert.Equal(1, MenuScene.instance.characterSetup.info.GetWeapon().index);
        Assert.True(One<CharacterRandomizer>().transform.Find("Equipment/Axe_01").gameObject.activeSelf);

        // With a saved look the model still turns by drag and plays its idle animations.
        var model = One<CharacterRandomizer>();
        Do("mouse 1000 500", "mousedown", "mouse 1100 500", "mouseup");
        Assert.Equal(310f, model.transform.eulerAngles.y, 2);
        // Waits in 2.5-second steps, nine at most, for the idle sequence to reach the stun
        // animation.
        bool stun = false;
        for (int i = 0; i < 9 && !stun; i++)
        {
            Do("wait 2.5");
            stun = model.GetComponent<Animator>().lastTrigger == "stun";
        }
        Assert.True(stun);
    }

    [Fact]
    public void GearRulesOneItemAGroupHelmetsLinkedGroupsAndItems()
    {
        // Marks these items as bought before the run, so the test can equip them without money.
        foreach (string item in new[] { "helmet_0", "helmet_13", "shield_0", "weapon_2", "back_1", "armor_0" })
        {
            PlayerPrefs.SetInt("buy_" + item, 1);
        }
        Restart();
        ToGear();
        var info = MenuScene.instance.characterSetup.info;
        var equipment = One<CharacterRandomizer>().transform.Find("Equipment");
        // Helmet 0 sets elements to No and the HP label to 10, while helmet 13 sets Yes and shows
        // Helmet_14. Equipping helmet 13 again takes it off and leaves no helmet.
        Equip("helmet", 0);
        Assert.Equal(Elements.No, info.elements);
        Assert.Equal("HP: 10", Text("textHP"));
        Equip("helmet", 13);
        Assert.Equal(Elements.Yes, info.elements);
        Assert.True(equipment.Find("Helmet_14").gameObject.activeSelf);
        Assert.False(equipment.Find("Helmet_01").gameObject.activeSelf);
        Equip("helmet", 13);
        Assert.DoesNotContain(info.equip, e => e.group == "helmet");
        Assert.False(equipment.Find("Helmet_14").gameObject.activeSelf);

        // Equipping weapon 2 removes the shield from the gear, from the model and from the saved
        // unit_info1. Armor 0 likewise removes the back item and its cape, and the armor is saved.
        Equip("shield", 0);
        Equip("weapon", 2);
        Assert.DoesNotContain(info.equip, e => e.group == "shield");
        Assert.DoesNotContain("\"shield\"", PlayerPrefs.GetString("unit_info1"));
        Assert.False(equipment.Find("Shield_01").gameObject.activeSelf);
        Equip("back", 1);
        Equip("armor", 0);
        Assert.DoesNotContain(info.equip, e => e.group == "back");
        Assert.False(equipment.Find("Cape_02").gameObject.activeSelf);
        Assert.True(equipment.Find("Armor_01_Male").gameObject.activeSelf);
        Assert.Contains("\"armor\"", PlayerPrefs.GetString("unit_info1"));
    }

    [Fact]
    public void MenuMoneyNameWipeAndStartOnlyWithAWeapon()
    {
        // A fresh run starts with 100 money and a generated name of Player plus digits. C adds
        // 100, and R deletes the money key.
        Assert.Equal("100", Text("textMoney"));
        Assert.Matches("^Player[0-9]+$", PlayerPrefs.GetString("player_name"));
        Do("key C");
        Assert.Equal("200", Text("textMoney"));
        Do("key R");
        Assert.False(PlayerPrefs.HasKey("money"));
        // Starting without a weapon keeps the menu open, though the typed name is saved. After
        // weapon 0 is equipped, the start loads the game.
        Do("type Ann", "click MenuScene.OnStart", "wait 0.1");
        Assert.Equal("Ann", PlayerPrefs.GetString("player_name"));
        Assert.NotNull(MenuScene.instance);
        ToGear();
        Equip("weapon", 0);
        Do("click MenuScene.OnStart", "wait 0.1");
        Assert.True(MenuScene.instance == null && GameManager.instance != null);
    }

    [Fact]
    public void SavedGearGivesHpDamageAndBlock()
    {
        var info = new CharacterSetupInfo();
        // Bare stats are 5 HP, 0 damage and 0.5 block. SetEquip returns false when it puts an item
        // on and true when the item was already worn and comes off. Helmet 1 and armor 1 give 5 +
        // 10 + 15, and helmet 2 replaces helmet 1 for 5 + 15 + 15. Equipping helmet 2 again leaves
        // 5 + 15.
        Assert.Equal(5, info.GetHP());
        Assert.Equal(0, info.GetDamage());
        Assert.Equal(0.5f, info.GetBlock());
        Assert.False(info.SetEquip(new ItemId("helmet", 1), true));
        Assert.False(info.SetEquip(new ItemId("armor", 1), true));
        Assert.Equal(5 + 10 + 15, info.GetHP());
        Assert.False(info.SetEquip(new ItemId("helmet", 2), true));
        Assert.Equal(5 + 15 + 15, info.GetHP());
        Assert.True(info.SetEquip(new ItemId("helmet", 2), true));
        Assert.Equal(5 + 15, info.GetHP());
        // Weapon 3 gives 10 damage, and shield 0 replaces shield 1 for a 0.6 block. With one item
        // per group, armor, weapon and shield make 3 entries.
        info.SetEquip(new ItemId("weapon", 3), false);
        info.SetEquip(new ItemId("shield", 1), false);
        info.SetEquip(new ItemId("shield", 0), false);
        Assert.Equal(10, info.GetDamage());
        Assert.Equal(0.6f, info.GetBlock());
        Assert.Equal(3, info.equip.Count);
    }

    [Fact]
    public void ItemCellsLabelCostsAndStatsByGroup()
    {
        ToGear();
        // Opens the given tab and reads each cell as cost|stat. Tab 1 shows a percentage, tab 3
        // shows HP, and tab 4 shows no stat.
        string[] Labels(int tab)
        {
            Do("click UIItemGroup#" + tab + ".OnClick");
            return Object.FindObjectsOfType<UIItem>().Select(c => c.textCost.text + "|" + c.textParam.text).ToArray();
        }
        Assert.Equal(new[] { "20|SH: 60%", "70|SH: 80%" }, Labels(1));
        Assert.Equal(new[] { "80|HP: 10", "130|HP: 15" }, Labels(3));
        Assert.Equal(new[] { "10|", "60|" }, Labels(4));
    }
}
