/*
 * Builds the two scenes the engine loads by name and wires each script's fields by hand, as an
 * inspector would. Register hands Menu and Game to the engine; each builder makes objects with Go
 * or Ui, sets the fields that need specific values, then calls Fill to give the remaining empty
 * engine-typed fields child objects. Menu reads items.json into an ItemInfo component, while Game
 * reads the catalogue from ItemInfo.instance, so it relies on that instance being set when the
 * game scene is built. The catalogue groups drive the parts library, the equipment parts, the
 * arms' weapons and the sound clips.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using PsychoticLab;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the engine: the scenes "menu" and "game" that the scripts load by name, built in
/// code with the objects, components and inspector wiring the scripts look up. The art is blank
/// placeholder objects; the item catalogue is read from items.json.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Only registers the builders; Program calls this before its first LoadScene, so a scene name
    /// can be loaded only after this has run.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("menu", Menu);
        Engine.AddScene("game", Game);
    }

    static void Menu()
    {
        var itemInfo = Go("ItemInfo", null, typeof(ItemInfo)).GetComponent<ItemInfo>();
        // The file is read from the program's own directory, not the working directory; if it is
        // missing, File.ReadAllText throws before the rest of the menu is built.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "items.json")), itemInfo);
        List<ItemInfoGroup> groups = itemInfo.groups;
        Library(groups);

        // Model turns the empty "Character" object into the full builder: randomizer, part
        // containers, hidden equipment parts, UnitController and Animator.
        var character = Model(Go("Character", null), groups);
        var mainCamera = Go("MainCamera", null, typeof(Camera), typeof(MenuCamera));
        // The tag is what lets Camera.main find this camera.
        mainCamera.tag = "MainCamera";
        var menuCamera = mainCamera.GetComponent<MenuCamera>();
        menuCamera.speedMove = 5f;
        menuCamera.speedRotate = 90f;

        var canvas = Ui("Canvas", null, typeof(Canvas)).transform;
        var panelSkin = Ui("panelSkin", canvas, typeof(UIPanelSkin)).GetComponent<UIPanelSkin>();
        var panelEquip = Ui("panelEquip", canvas, typeof(UIEquipPanel)).GetComponent<UIEquipPanel>();
        // Five wizard pages under the skin panel; page 0 also gets the tab buttons and uiRect
        // below.
        var pages = Enumerable.Range(0, 5).Select(i => Ui("page" + i, panelSkin.transform)).ToList();
        // On the canvas, which stays active, so that it starts and turns the model whatever panel shows.
        var setup = canvas.gameObject.AddComponent<CharacterSetup>();
        setup.characterRandomizer = character.GetComponent<CharacterRandomizer>();
        // With the default centre pivot, position 200,540 and size 400×1080 make this rect span x
        // 0 to 400 and y 0 to 1080.
        var uiRect = Ui("uiRect", pages[0].transform).GetComponent<RectTransform>();
        uiRect.position = new Vector3(200f, 540f, 0f);
        uiRect.sizeDelta = new Vector2(400f, 1080f);
        setup.uiRects = new List<RectTransform> { uiRect };
        // Fill runs after characterRandomizer and uiRects are set, so it leaves those two alone
        // and creates sliderBodyArt among the other empty fields; the listener on the next line is
        // added by hand because Fill only makes the component.
        Fill(setup);
        setup.sliderBodyArt.onValueChanged.AddListener(v => setup.OnSliderBodyArt());

        panelSkin.characterSetup = setup;
        panelSkin.characterRandomizer = setup.characterRandomizer;
        panelSkin.groupButtons = Enumerable.Range(0, 4).Select(i => Ui("tab" + i, pages[0].transform, typeof(Button), typeof(Image)).GetComponent<Button>()).ToList();
        // Each page gets a "content" holder with one filled UIItemSkin cell, so prefabItem,
        // rootItems and rootRect all end up with five entries in page order.
        panelSkin.prefabItem = pages.Select(p => Fill(Ui("cell", Ui("content", p.transform).transform, typeof(UIItemSkin)).GetComponent<UIItemSkin>()).gameObject).ToList();
        panelSkin.rootItems = panelSkin.prefabItem.Select(c => c.transform.parent).ToList();
        panelSkin.rootRect = pages.Select(p => Ui("viewport", p.transform).GetComponent<RectTransform>()).ToList();
        // The last page is the gear panel, so Next from the wizard's last page opens it.
        panelSkin.pages = pages.Append(panelEquip.gameObject).ToList();
        panelSkin.menuCamera = menuCamera;
        panelSkin.cameraPos = new List<Transform> { Go("cameraPosBody", null).transform, Go("cameraPosFace", null).transform };
        // The body view sits 3 units back at height 1 and the face view 1 unit back at height 1.6.
        panelSkin.cameraPos[0].position = new Vector3(0f, 1f, -3f);
        panelSkin.cameraPos[1].position = new Vector3(0f, 1.6f, -1f);
        panelSkin.panelEquip = panelEquip.gameObject;
        panelSkin.buttonStart = Ui("buttonStart", panelEquip.transform, typeof(Button));

        panelEquip.characterSetup = setup;
        // The group template lives under rootGroup, which is why rootGroup is taken from its
        // parent rather than made separately.
        var group = Fill(Ui("group", Ui("rootGroup", panelEquip.transform).transform, typeof(UIItemGroup)).GetComponent<UIItemGroup>());
        // Two sprites, index 0 for a normal tab and 1 for the selected one.
        group.sprites = new[] { new Sprite { name = "tab" }, new Sprite { name = "tabSelected" } };
        panelEquip.prefabGroup = group.gameObject;
        panelEquip.rootGroup = group.transform.parent;
        // As with the group, the item template's parent becomes rootItem.
        panelEquip.prefabItem = Fill(Ui("item", Ui("rootItem", panelEquip.transform).transform, typeof(UIItem)).GetComponent<UIItem>()).gameObject;
        panelEquip.rootItem = panelEquip.prefabItem.transform.parent;
        panelEquip.scrollItems = Ui("scrollItems", panelEquip.transform).GetComponent<RectTransform>();

        // One render rig for every cell that can be visible at once: the longest list and the
        // wizard page's cells that stay behind it.
        var renders = Go("Renders", null, typeof(UIRenderManager)).GetComponent<UIRenderManager>();
        renders.renders = Enumerable.Range(0, 20).Select(i =>
        {
            var rig = Fill(Go("render" + i, renders.transform, typeof(UIRenderIcon), typeof(Camera)).GetComponent<UIRenderIcon>());
            // Each rig renders into its own 128×128 texture with a 16-bit depth buffer.
            rig.GetComponent<Camera>().targetTexture = new RenderTexture(128, 128, 16);
            return rig;
        }).ToList();

        var menuScene = Go("MenuScene", canvas, typeof(MenuScene)).GetComponent<MenuScene>();
        menuScene.characterSetup = setup;
        menuScene.prefabWorld = Engine.Prefab("World");
        // Added to the World prefab, so every world made from it carries the rotating banner.
        Go("banner", menuScene.prefabWorld.transform, typeof(Rotator1));
        menuScene.panelBuy = Ui("panelBuy", canvas, typeof(UIPanelBuy));
        // The buy panel starts hidden.
        menuScene.panelBuy.SetActive(false);
        Fill(menuScene);
        // Fill created the player name field; without this listener, typing a name would not reach
        // OnPlayerNameChanged.
        menuScene.playerName.onValueChanged.AddListener(menuScene.OnPlayerNameChanged);

        Go("Ads", null, typeof(Ads));
        Go("Purchaser", null, typeof(Purchaser));
        Ui("iosOnly", canvas, typeof(IOSEnable));
        var gif = Fill(Ui("gif", canvas, typeof(GifScript)).GetComponent<GifScript>());
        gif.frames = Enumerable.Range(0, 3).Select(i => new Texture2D(64, 64) { name = "frame" + i }).ToArray();
        Fill(Go("FPS", canvas, typeof(FPSDisplay)).GetComponent<FPSDisplay>());

        var playFab = Go("PlayFab", null, typeof(PlayFabScript)).GetComponent<PlayFabScript>();
        playFab.m_autoDetectPlatform = true;
        playFab.m_playFabSettingsTitleId = "GAME";
        playFab.m_mainTitleDataKey = "promo";
        playFab.m_isRandomizeLinks = true;
        playFab.m_globalAlterLinkTimeout = 5f;
        playFab.m_isLoadNewLinksAfterTime = true;
        playFab.m_loadNewLinksTimer = 60f;
        playFab.m_extractedImageDataList = new List<PlayFabScript.ExtractedImageData>();
        playFab.m_extractedVideoDataList = new List<PlayFabScript.ExtractedVideoData>();
        // Two image slots and one video slot are made and filled here; the two prefab fields are
        // left out of Fill below and stay unset.
        playFab.m_sceneImageList = Enumerable.Range(0, 2).Select(i => Fill(Ui("imageSlot" + i, canvas, typeof(ImageScript)).GetComponent<ImageScript>())).ToList();
        playFab.m_sceneVideoList = new List<VideoScript> { Fill(Ui("videoSlot", canvas, typeof(VideoScript)).GetComponent<VideoScript>()) };
        Fill(playFab, "m_imagePrefab", "m_videoPrefab");
    }

    static void Game()
    {
        // The catalogue comes from ItemInfo.instance, not from items.json, so the game scene uses
        // what the menu loaded.
        List<ItemInfoGroup> groups = ItemInfo.instance.groups;
        Library(groups);
        // The same model as the menu character, made on the networked prefab and given unit tag,
        // net controller, PhotonView and collider.
        var unit = Model(Engine.Prefab("ModularCharacters"), groups);
        unit.tag = "unit";
        unit.AddComponent<UnitControllerNet>();
        unit.AddComponent<PhotonView>();
        var box = unit.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 1f, 0f);
        // The box is 0.8 wide and 2 tall, centred at height 1, so it spans from the pivot up to
        // height 2.
        box.size = new Vector3(0.8f, 2f, 0.8f);
        Fill(unit.GetComponent<UnitControllerNet>());
        // The marker sits at 2.2, just above the collider's top at 2.
        Go("marker", unit.transform, typeof(Billboard)).transform.localPosition = new Vector3(0f, 2.2f, 0f);
        // Registered under the name that PhotonNetwork.InstantiateAs uses when Program.Join spawns
        // another player's character.
        PhotonNetwork.RegisterPrefab("ModularCharacters", unit);

        var hud = Ui("Canvas", null, typeof(Canvas)).transform;
        var manager = Go("GameManager", null, typeof(GameManager), typeof(PhotonView)).GetComponent<GameManager>();
        manager.prefabPlayer = Player(groups);
        manager.prefabBullet = Engine.Prefab("Bullet");
        // The Bullet component is added to the prefab, so each bullet spawned from it has one.
        manager.prefabBullet.AddComponent<Bullet>();
        manager.prefabMap = Map();
        manager.defaultCamera = Go("DefaultCamera", null, typeof(Camera));
        manager.defaultCamera.tag = "MainCamera";
        manager.rootPlayerName = Ui("playerNames", hud).transform;
        manager.prefabPlayerName = Ui("playerName", manager.rootPlayerName, typeof(Text));

        var menu = Go("MenuManager", hud, typeof(MenuManager)).GetComponent<MenuManager>();
        menu.panelWin = Ui("panelWin", hud, typeof(PanelWin));
        // The win panel is filled while active and then hidden until the game shows it.
        Fill(menu.panelWin.GetComponent<PanelWin>());
        menu.panelWin.SetActive(false);
        menu.rootMessages = Ui("messages", hud).transform;
        menu.prefabTextMsg = Ui("message", menu.rootMessages, typeof(Text), typeof(TextMsg));
        menu.rootGameHP = Ui("markers", hud).transform;
        var marker = Ui("marker", menu.rootGameHP, typeof(UIGameHP)).GetComponent<UIGameHP>();
        marker.canvas = hud.GetComponent<Canvas>();
        // "target" is left out of Fill, so the template's target stays unset; the marker shares
        // the HUD canvas.
        menu.prefabGameHP = Fill(marker, "target").gameObject;
        var statistic = Ui("panelStatistic", hud, typeof(UIPanelStatistic)).GetComponent<UIPanelStatistic>();
        statistic.rootTeam = new[] { Ui("team0", statistic.transform).transform, Ui("team1", statistic.transform).transform };
        // One userStat template per team root, so the array index matches the team index.
        statistic.prefabUserStat = statistic.rootTeam.Select(t => Fill(Ui("userStat", t, typeof(UIUserStat)).GetComponent<UIUserStat>()).gameObject).ToArray();
        statistic.gameObject.SetActive(false);
        menu.panelStatistic = statistic.gameObject;
        // Index 0 is the blue bar and index 1 the red one.
        menu.spriteHP = new[] { new Sprite { name = "hpBlue" }, new Sprite { name = "hpRed" } };
        // mainCamera is left out of Fill and stays unset.
        Fill(menu, "mainCamera");

        Go("GameScores", null, typeof(GameScores));
        Fill(Go("GameTimer", hud, typeof(GameTimer)).GetComponent<GameTimer>());
        Fill(Go("RoundTimer", hud, typeof(InRoomRoundTimer)).GetComponent<InRoomRoundTimer>());
        // The earlier repeating countdown, kept off: it would start the round a second time.
        Fill(Go("RoundTimerOld", hud, typeof(InRoomRoundTimerOld)).GetComponent<InRoomRoundTimerOld>()).enabled = false;
        // Index matches the group that Program.Join gives: (PlayerCount − 1) % 2, so the third
        // player to join is group 0 and spawns at spawn0 at z 0 facing +z, while group 1 spawns at
        // z 12 turned 180° to face it.
        Go("UnitManager", null, typeof(UnitManager)).GetComponent<UnitManager>().points = new List<Transform>
        {
            Point("spawn0", new Vector3(0f, 1f, 0f), 0f), Point("spawn1", new Vector3(0f, 1f, 12f), 180f)
        };
        Go("ItemManager", null, typeof(ItemManager), typeof(PhotonView)).GetComponent<ItemManager>().testPoint = new List<Transform>
        {
            Point("testPoint0", new Vector3(0f, 1.6f, 2.2f), 0f), Point("testPoint1", new Vector3(3f, 1.6f, 2.2f), 0f)
        };
        var sound = Fill(Go("SoundManager", null, typeof(SoundManager)).GetComponent<SoundManager>());
        // One named clip per distinct non-empty attack sound in the catalogue, plus "dead";
        // Distinct keeps a sound shared by several items, or an item sound called "dead", from
        // giving two clips.
        sound.clips = groups.SelectMany(g => g.items).Select(i => i.attackSound).Where(s => !string.IsNullOrEmpty(s)).Append("dead")
            .Distinct().Select(s => new AudioClip { name = s }).ToList();
    }

    // The player rig: the first-person controller, its camera with the arms that show the gear, and
    // the touch controls.
    static GameObject Player(List<ItemInfoGroup> groups)
    {
        var rig = Engine.Prefab("Player");
        // The controller, input and look scripts all sit on the rig, where FP_Controller and
        // FP_CameraLook find FP_Input through GetComponent when their own field is empty.
        foreach (Type t in new[] { typeof(FP_Controller), typeof(FP_Input), typeof(FP_CameraLook) }) rig.AddComponent(t);
        var camera = Go("Camera", rig.transform, typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0f, 0.6f, 0f);
        // FP_CameraLook pitches this camera, 0.6 above the rig, while it turns the rig itself.
        rig.GetComponent<FP_CameraLook>().headBob.MainCamera = camera.transform;
        var arms = Go("Arms", camera.transform, typeof(Animator), typeof(CameraUnitController)).GetComponent<CameraUnitController>();
        arms.handMale = new List<GameObject> { Go("hand_male", arms.transform) };
        arms.handFemale = new List<GameObject> { Go("hand_female", arms.transform) };
        // The arms get a hidden part for every catalogue element, the same names as the
        // character's equipment.
        Parts(arms.gameObject, groups);
        foreach (ItemInfoItem item in groups.Find(g => g.id == "weapon").items.Where(i => i.isRange))
        {
            // Relies on GetFirstId naming one of the parts made by Parts just above; each range
            // weapon's part gets a WeaponRange with a hidden shell.
            var weapon = arms.transform.Find(item.GetFirstId()).gameObject.AddComponent<WeaponRange>();
            weapon.shell = Go("shell", weapon.transform);
            weapon.shell.SetActive(false);
        }
        var controls = Ui("Controls", rig.transform, typeof(Canvas)).transform;
        Inputs inputs = rig.GetComponent<FP_Input>().inputs;
        // Every public field of Inputs gets a UI object named after it carrying that field's type,
        // so each field type has to be a component type.
        foreach (FieldInfo f in typeof(Inputs).GetFields())
        {
            f.SetValue(inputs, Ui(f.Name, controls, f.FieldType).GetComponent(f.FieldType));
        }
        // The get-item control then gets children for its own empty engine-typed fields.
        Fill(inputs.buttonGetItem);
        return rig;
    }

    static GameObject Map()
    {
        var map = Engine.Prefab("Map");
        var level = map.AddComponent<LevelBlock>();
        // The gate's block sits at height 1 at z 6 and its target 3 units higher at height 4.
        level.items = new List<LevelBlockInfo> { new LevelBlockInfo { block = Go("gate", map.transform).transform, target = Go("gateOpen", map.transform).transform } };
        level.items[0].block.position = new Vector3(0f, 1f, 6f);
        level.items[0].target.position = new Vector3(0f, 4f, 6f);
        level.groupBlock = new[] { Go("barrier0", map.transform), Go("barrier1", map.transform) };
        Go("windmill", map.transform, typeof(Rotator));
        return map;
    }

    // The placeholder character: under "male", "female" and "allGender", one container per part
    // list of the builder, named after its field, with blank parts; the catalogue's equipment parts
    // under "Equipment"; the palettes and the material.
    static GameObject Model(GameObject root, List<ItemInfoGroup> groups)
    {
        var randomizer = root.AddComponent<CharacterRandomizer>();
        // For each part-list type the randomizer holds, a container named after that field holds
        // one child per list field with three parts; a group field named "male" would give
        // "male_torso_1" to "male_torso_3".
        foreach (FieldInfo g in ModelGroups())
        {
            var container = Go(g.Name, root.transform);
            foreach (FieldInfo list in g.FieldType.GetFields())
            {
                var parts = Go(list.Name, container.transform);
                for (int i = 1; i <= 3; i++) Go(g.Name + "_" + list.Name + "_" + i, parts.transform);
            }
        }
        int n = 0;
        // n counts the colour-array fields from 1, and ToArray runs at once so each field gets its
        // own n: for n = 1 red is 0.5 and green 0.25, for n = 2 red is 1 and green 0.5, with blue
        // 1/3, 2/3 and 1 in both.
        foreach (FieldInfo f in typeof(CharacterRandomizer).GetFields().Where(f => f.FieldType == typeof(Color[])))
        {
            n++;
            f.SetValue(randomizer, Enumerable.Range(1, 3).Select(i => new Color(n % 3 / 2f, n % 5 / 4f, i / 3f)).ToArray());
        }
        randomizer.material = new Material { name = "Character" };
        // The weapons are those Equipment parts named in a weapon item's items list; names that
        // appear only in itemsMale or itemsFemale are not among them.
        root.AddComponent<UnitController>().weapons = Parts(Go("Equipment", root.transform), groups)
            .Where(p => groups.Find(g => g.id == "weapon").items.Any(i => i.items.Contains(p.name))).ToList();
        root.AddComponent<Animator>();
        return root;
    }

    static IEnumerable<FieldInfo> ModelGroups()
    {
        // Model and Library both take their group and list names from these fields, so the
        // library's "_Static" names match the model's part names.
        return typeof(CharacterRandomizer).GetFields().Where(f => f.FieldType == typeof(CharacterObjectGroups) || f.FieldType == typeof(CharacterObjectListsAllGender));
    }

    // A hidden part for each of the catalogue's element names.
    static List<GameObject> Parts(GameObject parent, List<ItemInfoGroup> groups)
    {
        // Distinct makes an element shared by several items a single part, and every part starts
        // hidden.
        var parts = groups.SelectMany(g => g.items).SelectMany(i => i.items.Concat(i.itemsMale).Concat(i.itemsFemale)).Distinct()
            .Select(e => Go(e, parent.transform)).ToList();
        parts.ForEach(p => p.SetActive(false));
        return parts;
    }

    // The parts library: weapons and shields by their element names, the other gear and the model's
    // parts as "_Static" previews.
    static void Library(List<ItemInfoGroup> groups)
    {
        // Weapon and shield elements keep their names; any other element gets "_Static", so an
        // element "x" in another group gives the prefab "x_Static".
        var names = groups.SelectMany(g => g.items.SelectMany(i => i.items.Concat(i.itemsMale).Concat(i.itemsFemale))
            .Select(e => g.id == "weapon" || g.id == "shield" ? e : e + "_Static"));
        foreach (FieldInfo g in ModelGroups())
        {
            // Each Concat is lazy, but the foreach variable g is fresh on each pass, so every
            // group's names use its own field name.
            names = names.Concat(g.FieldType.GetFields().SelectMany(list => Enumerable.Range(1, 3).Select(i => g.Name + "_" + list.Name + "_" + i + "_Static")));
        }
        // Distinct runs before Engine.Prefab, so a name that comes up twice gives one prefab.
        Go("HeroPartsLibrary", null, typeof(HeroPartsLibrary)).GetComponent<HeroPartsLibrary>().allObjects = names.Distinct().Select(Engine.Prefab).ToList();
    }

    static Transform Point(string name, Vector3 position, float yaw)
    {
        var t = Go(name, null).transform;
        t.position = position;
        // The yaw turns the point about the vertical axis only.
        t.rotation = Quaternion.Euler(0f, yaw, 0f);
        return t;
    }

    static GameObject Go(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // With worldPositionStays false the child keeps its local values, so it starts at its
        // parent's origin.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        // Passing RectTransform to the GameObject constructor makes it replace the plain
        // Transform.
        return Go(name, parent, components.Append(typeof(RectTransform)).ToArray());
    }

    // Gives a component plain UI placeholders for its empty fields: a child object named after the
    // field with the engine component the field takes (two for an array).
    static T Fill<T>(T component, params string[] except) where T : Component
    {
        foreach (FieldInfo f in component.GetType().GetFields())
        {
            Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            // Only GameObject or components from a UnityEngine namespace count; the project's own
            // script types have no such namespace and are skipped.
            bool engine = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && (type.Namespace ?? "").StartsWith("UnityEngine");
            // Fields already set or named in except are left as they are, which is why callers set
            // fields before calling Fill.
            if (!engine || f.GetValue(component) != null || except.Contains(f.Name)) continue;
            Func<string, object> make = name =>
            {
                // Transform and GameObject fields get a bare UI object, whose RectTransform
                // already satisfies a Transform or RectTransform field.
                var go = Ui(name, component.transform, typeof(Transform).IsAssignableFrom(type) || type == typeof(GameObject) ? Type.EmptyTypes : new[] { type });
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            };
            if (!f.FieldType.IsArray)
            {
                f.SetValue(component, make(f.Name));
                continue;
            }
            // An array field gets two children named after it, so a field "labels" gets "labels0"
            // and "labels1".
            var array = Array.CreateInstance(type, 2);
            for (int i = 0; i < 2; i++) array.SetValue(make(f.Name + i), i);
            f.SetValue(component, array);
        }
        return component;
    }
}
