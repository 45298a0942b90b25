/*
 * Describes the game's scenes and prefabs in code. Register puts five scene builders into
 * Engine.Scenes and installs Prefab as Engine.PrefabResolver. Each builder creates a camera first,
 * then that scene's root objects and their components. Prefab turns a resource path into a new
 * object named after the path's last segment. For the paths in its switch it also wires up
 * children and fields; for any other path it adds the component whose type matches that name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the editor's scene and prefab files would hold, cut down to what the game looks for: each
/// scene's root objects in build order, and the prefab table behind Resources.Load. A prefab named
/// like a game class carries that class; the table below adds what else the game expects inside.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.Scenes.Add(new KeyValuePair<string, Action>("LogoScene", BuildLogoScene));
        Engine.Scenes.Add(new KeyValuePair<string, Action>("MainScene", BuildMainScene));
        Engine.Scenes.Add(new KeyValuePair<string, Action>("GameScene", BuildGameScene));
        Engine.Scenes.Add(new KeyValuePair<string, Action>("ChapterScene", BuildChapterScene));
        Engine.Scenes.Add(new KeyValuePair<string, Action>("DailyScene", BuildDailyScene));
        // Resources.Load calls, such as those in BuildGameScene, reach Prefab through this
        // resolver. Prefab itself builds a new object on every call.
        Engine.PrefabResolver = Prefab;
    }

    /// <summary>
    /// Every scene builder calls this first. The MainCamera tag is what Camera.main looks up, and z
    /// -10 puts the camera in front of the board's parts at z 0 and 1.
    /// </summary>
    private static void NewCamera()
    {
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.AddComponent<Camera>();
        go.transform.position = new Vector3(0, 0, -10);
    }

    private static void BuildLogoScene()
    {
        NewCamera();
        new GameObject("LoadingImg").AddComponent<Image>();
        // DontDestroyOnLoad keeps MyGame and the managers added to it through later scene loads.
        // That is why UIManager still exists when the chapter and daily scene managers call
        // UIManager.Instance.
        var myGame = new GameObject("MyGame");
        UnityEngine.Object.DontDestroyOnLoad(myGame);
        // The UI child is made before the components, so it already exists when each AddComponent
        // below runs that component's Awake.
        Child(myGame, "UI");
        myGame.AddComponent<Functions>();
        myGame.AddComponent<UIManager>();
        myGame.AddComponent<GameLogic>();
        myGame.AddComponent<Analysis>();
        myGame.AddComponent<Appsflyer>();
        myGame.AddComponent<MopubManager>();
        myGame.AddComponent<ElbeLorAdManager>();
        myGame.AddComponent<Purchaser>();
        myGame.AddComponent<FacebookUtilities>();
        // InitGame sits on its own object outside MyGame, so it is not kept and goes away with the
        // next scene load.
        new GameObject("InitGame").AddComponent<InitGame>();
    }

    private static void BuildMainScene()
    {
        NewCamera();
        new GameObject("MainSceneManager").AddComponent<MainSceneManager>();
    }

    private static void BuildChapterScene()
    {
        NewCamera();
        new GameObject("ChapterSceneManager").AddComponent<ChapterSceneManager>();
    }

    private static void BuildDailyScene()
    {
        NewCamera();
        new GameObject("DailySceneManager").AddComponent<DailySceneManager>();
    }

    /// <summary>
    /// The board is a world-space canvas in pixel units (scale 0.01): the word region above, the
    /// wheel below, the swipe line and the word preview between them.
    /// </summary>
    private static void BuildGameScene()
    {
        NewCamera();
        var board = new GameObject("Board");
        // The board stays inactive while its children are built and their prefab and preview
        // references are filled in. Components added to an inactive object do not run Awake until
        // the board is activated at the end.
        board.SetActive(false);
        // At 0.01 scale one local unit is one pixel. The word region at y 265 sits 2.65 world
        // units above the board, and the wheel at y -420 sits 4.2 below it.
        board.transform.localScale = Vector3.one * 0.01f;
        var regionObject = Child(board, "WordRegion");
        ((RectTransform)regionObject.transform).sizeDelta = new Vector2(680, 520);
        regionObject.transform.localPosition = new Vector3(0, 265, 1);
        var region = regionObject.AddComponent<WordRegion>();
        Child(board, "LineDrawer").AddComponent<LineDrawer>();
        var pan = Child(board, "Pan").AddComponent<Pan>();
        pan.transform.localPosition = new Vector3(0, -420, 0);
        Child(pan.gameObject, "CenterPoint");
        // The radius is in board pixels, so 150 is 1.5 world units.
        pan.radius = 150;
        pan.letter = Resources.Load<GameObject>("Prefabs/Game/Letter");
        var preview = Child(board, "TextPreview").AddComponent<TextPreview>();
        preview.transform.localPosition = new Vector3(0, -190, 0);
        preview.letter = Resources.Load<GameObject>("Prefabs/Game/FlyingLetter");
        region.textPreview = preview;
        region.cell = Resources.Load<GameObject>("Prefabs/Game/Cell");
        region.letter = pan.letter;
        board.SetActive(true);
        new GameObject("GameSceneManager").AddComponent<GameSceneManager>();
    }

    /// <summary>
    /// Passing false for worldPositionStays keeps the new object's local values. Under the
    /// 0.01-scale board it stays at local scale 1 instead of being scaled up to 100 to keep its
    /// world size.
    /// </summary>
    private static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Returns the GameObject rather than the Button component, since the UI fields filled from it
    /// hold GameObjects.
    /// </summary>
    private static GameObject Button(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        return go;
    }

    private static void Set(object target, string field, object value)
    {
        // NonPublic lets this reach private fields such as pageView and selectors. GetField
        // returns null for a name the type does not declare, and SetValue on that null then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Pages for a PageView and one selector per page, each with the "Active" mark the guide
    /// dialogs switch.
    /// </summary>
    private static void Pages(GameObject dialog, Component guide, int count)
    {
        // With count 3 this builds PageView/Content with Page1 to Page3, plus Selector1 to
        // Selector3 directly under the dialog, each holding an Active child. Selector i matches
        // page i by list position.
        var pageView = Child(dialog, "PageView").AddComponent<PageView>();
        pageView.content = Child(pageView.gameObject, "Content").transform;
        var selectors = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            Child(pageView.content.gameObject, "Page" + (i + 1));
            GameObject selector = Child(dialog, "Selector" + (i + 1));
            Child(selector, "Active");
            selectors.Add(selector);
        }
        Set(guide, "pageView", pageView);
        Set(guide, "selectors", selectors);
    }

    private static GameObject Prefab(string path)
    {
        // The object is named after the last path segment, so Prefabs/Game/Cell gives Cell. A path
        // with no slash keeps its whole text, since LastIndexOf returns -1.
        string name = path.Substring(path.LastIndexOf('/') + 1);
        var go = new GameObject(name);
        switch (path)
        {
            case "Prefabs/Common/SceneTransition":
                go.tag = "Transition";
                var transition = go.AddComponent<Transition>();
                transition.max = 30;
                transition.min = 0;
                transition.transVelo = 2;
                Child(go, "Mask");
                break;
            case "Prefabs/Common/sceneSwitcher":
                go.AddComponent<SceneSwitch>();
                break;
            case "Prefabs/Common/TopCanvas":
                go.AddComponent<TopCanvasManager>();
                break;
            case "Prefabs/UI/MainSceneUI":
                // The daily entry is one button, found by path and held in btnDaily.
                go.AddComponent<MainSceneUIManager>().btnDaily = Button(Child(go, "VerticalButtons"), "DailyChallenge");
                break;
            case "Prefabs/UI/GameSceneUI":
                var ui = go.AddComponent<GameSceneUIManager>();
                ui.hintBtn = Button(go, "Hint");
                ui.shuffleBtn = Button(go, "Shuffle");
                // The daily bar starts empty, its stages' butterfly marks hidden until reached.
                ui.dailyProgressBar = Child(go, "dailyProgressBar");
                ui.fillImg = Child(ui.dailyProgressBar, "fill").AddComponent<Image>();
                ui.fillImg.fillAmount = 0;
                for (int i = 1; i <= 3; i++) Child(Child(ui.dailyProgressBar, "Stage" + i), "Finished").SetActive(false);
                break;
            case "Prefabs/UI/ChapterSceneUI":
                go.AddComponent<ChapterSceneUIManager>();
                break;
            case "Prefabs/UI/DailySceneUI":
                go.AddComponent<DailySceneUIManager>();
                break;
            case "Prefabs/UI/Dialogs/Dialogs":
                go.AddComponent<DialogManager>();
                break;
            case "Prefabs/UI/Dialogs/ShopDlg":
                // Five coin packs (coins and price), then the no-ads item (price only); the sale row.
                var shop = go.AddComponent<ShopDlg>();
                shop.superSaleItem = Child(go, "superSaleItem");
                shop.superSaleText = Child(shop.superSaleItem, "superSaleText").AddComponent<Text>();
                shop.superSalePrice = Child(shop.superSaleItem, "superSalePrice").AddComponent<Text>();
                var coinTexts = new List<Text>();
                var priceTexts = new List<Text>();
                // Items 1 to 5 get a coinNum and a price text; item 6 gets only a price and
                // becomes noAdItem. So coinNumTexts ends with five entries and coinPriceTexts with
                // six, as many as ShopConfig's prices.
                for (int i = 1; i <= 6; i++)
                {
                    GameObject item = Child(go, "Item" + i);
                    if (i < 6) coinTexts.Add(Child(item, "coinNum").AddComponent<Text>());
                    else shop.noAdItem = item;
                    priceTexts.Add(Child(item, "price").AddComponent<Text>());
                }
                shop.coinNumTexts = coinTexts.ToArray();
                shop.coinPriceTexts = priceTexts.ToArray();
                break;
            case "Prefabs/UI/Dialogs/HowToPlayDlg":
                Pages(go, go.AddComponent<HowToPlayDlg>(), 3);
                break;
            case "Prefabs/UI/Dialogs/HowToPlayExtraDlg":
                Pages(go, go.AddComponent<HowToPlayExtraDlg>(), 2);
                break;
            case "Prefabs/UI/Dialogs/DailySpinDlg":
                var spin = go.AddComponent<DailySpinDlg>();
                spin.button = Button(go, "Spin");
                // The video button and the claim's messages start hidden; a claim turns them on.
                foreach (string hidden in new[] { "buttonWatchVid", "congrats", "info" })
                {
                    GameObject child = Child(go, hidden);
                    child.SetActive(false);
                    // Each child's name is also the name of the field it fills, so renaming one
                    // child means renaming that field too.
                    Set(spin, hidden, child);
                }
                break;
            case "Prefabs/UI/Tutorials/Tutorial1":
                go.AddComponent<Tutorial1>();
                Child(go, "Line1").AddComponent<LineRenderer>();
                Child(go, "Line2").AddComponent<LineRenderer>();
                break;
            case "Prefabs/Game/Cell":
                var cell = go.AddComponent<Cell>();
                // The cell's background is the root object itself; its letter is a separate child.
                cell.cellBg = go;
                cell.letter = Child(go, "letter");
                break;
            default:
                // Any other path gets the component whose type FindType matches to the name; for
                // example, Prefabs/Common/AudioManager gives an AudioManager. When no type is
                // found, the object is returned with no component added.
                Type type = Engine.FindType(name);
                if (type != null) go.AddComponent(type);
                break;
        }
        return go;
    }
}
