/*
 * Builds each scene's object tree in code. Node makes a named, optionally parented and optionally
 * inactive object, and the other helpers build on it: Widget adds one component, Label adds a
 * UILabel with text, Window parks a node off screen with a tween home, and Grid fills numbered
 * children through a callback. Each public scene method chains these helpers and assigns the
 * results to the scripts' public fields. Host.Start registers the methods by scene name, and
 * loading a scene runs its method.
 */
using System;
using UnityEngine;

/// <summary>
/// What the scene files hold, for each scene the scripts load: only the objects, components,
/// names and field links that the scripts read, created in an order where every Awake and Start
/// finds what it needs.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// y 1500 lies beyond the 640 limit that Host.OnScreen puts on y, so for a parent at the
    /// origin, a window parked here is left out of show until its tween moves it.
    /// </summary>
    static readonly Vector3 Hidden = new Vector3(0, 1500, 0);

    static GameObject Node(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // The parent is set before any deactivation, so an inactive node is already in place in
        // the tree.
        if (parent != null) go.transform.parent = parent.transform;
        // Anything added later under an inactive node is inactive in the hierarchy too, until the
        // node is activated.
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Returns the component rather than the node; callers reach the node through gameObject, as
    /// with Showbar and GoldPrompt.
    /// </summary>
    static T Widget<T>(string name, GameObject parent, bool active = true) where T : Component
    {
        return Node(name, parent, active).AddComponent<T>();
    }

    static UILabel Label(string name, GameObject parent, string text = "")
    {
        // Labels are always created active; text defaults to empty.
        var label = Widget<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A clip here holds only a name, and one clip object may be shared by several sound fields.
    /// </summary>
    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    /// <summary>A window that waits off screen; its TweenPosition slides it to the origin.</summary>
    static GameObject Window(string name, GameObject parent)
    {
        var go = Node(name, parent);
        go.AddComponent<AudioSource>();
        // The window's start position and the tween's from agree, so the first play begins where
        // the window already sits.
        go.transform.localPosition = Hidden;
        var tp = go.AddComponent<TweenPosition>();
        tp.from = Hidden;
        tp.to = Vector3.zero;
        // Disabled, so the window waits off screen until a script starts the tween.
        tp.enabled = false;
        return go;
    }

    static UIGrid Grid(string name, GameObject parent, int count, Action<GameObject> fill)
    {
        var grid = Widget<UIGrid>(name, parent);
        // Children are named Item0 up to Item{count-1} and are already parented under the grid
        // when fill runs, so fill can add children of its own. A count of 0 leaves the grid empty.
        for (int i = 0; i < count; i++) fill(Node("Item" + i, grid.gameObject));
        return grid;
    }

    /// <summary>Five bouncing icons, each knowing its resting place.</summary>
    static UIGrid Bounce(GameObject parent)
    {
        // i is captured by the lambda and advances once per call, so the five items sit at x =
        // -200, -100, 0, 100 and 200.
        int i = 0;
        return Grid("ItemBounce", parent, 5, item =>
        {
            item.transform.localPosition = new Vector3(100 * i++ - 200, 0, 0);
            // ItemPosition stores the spot just set, after localPosition has been assigned.
            item.AddComponent<ItemPosition>().position = item.transform.localPosition;
        });
    }

    /// <summary>
    /// Shared by grid cells and by the standalone FouthItems node in both props windows.
    /// </summary>
    static void PropsCell(GameObject cell)
    {
        var item = cell.AddComponent<PropsItem>();
        item.uiIcon = Widget<UISprite>("icon", cell);
        item.uiMoney = Label("money", cell);
        Widget<UISprite>("moneyType", cell);
    }

    /// <summary>
    /// Every shop cell gets the same five children, each linked into a ShopItem field.
    /// </summary>
    static void ShopCell(GameObject cell)
    {
        var item = cell.AddComponent<ShopItem>();
        item.uiIcon = Widget<UISprite>("icon", cell);
        item.uiNum = Label("num", cell);
        item.uiMoneyType = Widget<UISprite>("moneyType", cell);
        item.uiMoney = Label("money", cell);
        item.uiSendNum = Label("send", cell);
    }

    static UISprite Button(string name, GameObject parent, float time)
    {
        var sprite = Widget<UISprite>(name, parent);
        var pulse = sprite.gameObject.AddComponent<ButtonItem>();
        // The x and y factors swap between ScaleFrom and ScaleTo, 1.02/0.98 against 0.98/1.02,
        // with time as the last setting.
        pulse.ScaleFrom = new Vector3(1.02f, 0.98f, 1);
        pulse.ScaleTo = new Vector3(0.98f, 1.02f, 1);
        pulse.time = time;
        return sprite;
    }

    public static void Menu()
    {
        var cameraObject = Node("Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<AudioSource>();
        // This one camera is later handed to ScreenAdaptation.
        var camera = cameraObject.AddComponent<Camera>();
        var root = Node("MenuScene");
        root.AddComponent<AudioSource>();
        // One inactive CullMask is shared by the ranking window, the help window and MenuScene.
        var cullMask = Node("CullMask", root, false);
        var exitSounds = Node("ExitSounds", root).AddComponent<AudioSource>();

        // Created first: RankingWindow.Start publishes RankingUI, which MenuScene.Start reads.
        var rankingObject = Window("RankingWindow", root);
        var ranking = rankingObject.AddComponent<RankingWindow>();
        ranking.CullMask = cullMask;
        ranking.buttonExit = Widget<UISprite>("buttonExit", rankingObject);
        ranking.soundButton = Clip("button");
        // Five rows, each with a Name and a Score label.
        ranking.TopFiveList = Grid("TopFiveList", rankingObject, 5, row => { Label("Name", row); Label("Score", row); });
        ranking.MainRolesList = Grid("MainRolesList", rankingObject, 3, row =>
        {
            Widget<UITexture>("uiBlack", row);
            Label("position", row);
            Label("Name", row);
            Label("Score", row);
        });
        // Starts inactive and holds a single RankingItem with Name and Score.
        ranking.NonRolesList = Node("NonRolesList", rankingObject, false);
        var record = Node("RankingItem", ranking.NonRolesList);
        Label("Name", record);
        Label("Score", record);
        ranking.ShowInternetBox = Widget<UITexture>("ShowInternetBox", rankingObject, false);
        ranking.ShowNonInternet = Widget<UITexture>("ShowNonInternet", rankingObject, false);
        ranking.NormalBackGround = new Texture { name = "NormalBackGround" };
        ranking.SpecialBackGround = new Texture { name = "SpecialBackGround" };
        // NetworkingShow hangs under ShowInternetBox, which is inactive, so it stays hidden until
        // the box is shown.
        var networkingObject = Node("NetworkingShow", ranking.ShowInternetBox.gameObject);
        var networking = networkingObject.AddComponent<NetworkingShow>();
        networking.ItemBounce = Bounce(networkingObject);
        networking.ShowInfo = Label("ShowInfo", networkingObject);
        networking.buttonExit = Widget<UITexture>("buttonExit", networkingObject);

        var propsObject = Window("MenuPropsWindow", root);
        var props = propsObject.AddComponent<MenuPropsWindow>();
        props.ShowGoldCount = Label("ShowGoldCount", propsObject);
        props.uiPropsGrid = Grid("uiPropsGrid", propsObject, 3, PropsCell);
        props.FouthItems = Node("FouthItems", propsObject);
        PropsCell(props.FouthItems);
        props.buttonExit = Widget<UISprite>("buttonExit", propsObject);
        var prompt = Label("GoldPrompt", propsObject, "not enough gold");
        // The prompt starts invisible through zero alpha, while its object stays active.
        prompt.color.a = 0;
        props.GoldPrompt = prompt.gameObject;
        props.soundButton = Clip("button");
        props.soundBuy = Clip("buy");
        props.buttonShopJump = Widget<UI2DSprite>("buttonShopJump", propsObject);

        var shopObject = Window("MenuShopWindow", root);
        var shop = shopObject.AddComponent<MenuShopWindow>();
        shop.buttonExit = Widget<UIButton>("buttonExit", shopObject);
        shop.RecodeGolds = Label("RecodeGolds", shopObject);
        shop.uiShopGrid = Grid("uiShopGrid", shopObject, 6, ShopCell);
        // HighCullMask is parented to root rather than to the shop window.
        shop.HighCullMask = Node("HighCullMask", root, false);
        shop.soundButton = Clip("button");
        shop.soundBuy = Clip("buy");

        var helpObject = Node("HelpWindowBase", root, false);
        helpObject.AddComponent<AudioSource>();
        var help = helpObject.AddComponent<HelpWindow>();
        help.buttonExit = Widget<UI2DSprite>("buttonExit", helpObject);
        help.cullmask = cullMask;
        help.soundButton = Clip("button");

        // Both offer panels exist, inactive, before MenuScene, so its fields can point at them.
        var pennyObject = Node("Penny", root, false);
        var valueObject = Node("ValuePackage", root, false);
        root.AddComponent<PropsControl>();
        root.AddComponent<ScreenAdaptation>().cameras = new[] { camera };
        var menu = root.AddComponent<MenuScene>();
        menu.HightScore = Label("HightScore", root);
        // The start button's pulse time is 0.8 against 1 for the other two.
        menu.button_Start = Button("button_Start", root, 0.8f);
        menu.button_Continue = Button("button_Continue", root, 1f);
        menu.button_Exit = Button("button_Exit", root, 1f);
        menu.button_volumn = Widget<UISprite>("button_volumn", root);
        menu.PopupWindow = Node("PopupWindow", root, false);
        menu.window_sure = Widget<UI2DSprite>("window_sure", menu.PopupWindow);
        menu.window_cancel = Widget<UI2DSprite>("window_cancel", menu.PopupWindow);
        menu.ShowLogo = Node("ShowLogo", root);
        menu.PennyPackageButton = Widget<UI2DSprite>("pennyButton", root);
        menu.ValuePackageButton = Widget<UI2DSprite>("ValuePackageButton", root);
        menu.PennyPackage = pennyObject;
        menu.Valuepackage = valueObject;
        menu.CullMask = cullMask;
        menu.PropsButton = Widget<UI2DSprite>("PropsButton", root);
        menu.soundButton = Clip("button");
        menu.soundShop = Clip("shop");
        menu.buttonRanking = Widget<UITexture>("buttonRanking", root);
        menu.buttonHelp = Widget<UI2DSprite>("buttonHelp", root);
        menu.HelpWindowBase = helpObject;

        // The offers come after MenuScene, so its Update sees Escape before an open offer closes.
        pennyObject.AddComponent<AudioSource>();
        var penny = pennyObject.AddComponent<PennyPackageWindow>();
        penny.ExitPennyPackageButton = Widget<UISprite>("ExitPennyPackageButton", pennyObject);
        penny.BuyPennyPackageButton = Widget<UI2DSprite>("BuyPennyPackageButton", pennyObject);
        penny.soundButton = Clip("button");
        // Both offers share exitSounds, one AudioSource on a node under root.
        penny.ExitSound = exitSounds;
        penny.LightBlue = Widget<UITexture>("LightBlue", pennyObject);
        penny.LightStarOne = Widget<UITexture>("LightStarOne", pennyObject);
        penny.LightStarTwo = Widget<UITexture>("LightStarTwo", pennyObject);

        valueObject.AddComponent<AudioSource>();
        var value = valueObject.AddComponent<ValuePackageWindow>();
        value.ExitValuePackageButton = Widget<UISprite>("ExitValuePackageButton", valueObject);
        value.BuyValuePackageButton = Widget<UI2DSprite>("BuyValuePackageButton", valueObject);
        value.soundButton = Clip("button");
        value.ExitSound = exitSounds;
        value.LightBlue = Widget<UITexture>("LightBlue", valueObject);
        value.LightStarOne = Widget<UITexture>("LightStarOne", valueObject);
        value.LightStarTwo = Widget<UITexture>("LightStarTwo", valueObject);
    }

    public static void Loading()
    {
        var root = Node("LoadingScene");
        root.AddComponent<AudioSource>();
        // LoadingScene gets two labels, a progress sprite, a button clip and the bouncing grid.
        var loading = root.AddComponent<LoadingScene>();
        loading.stage = Label("stage", root);
        loading.score = Label("score", root);
        loading.progress = Widget<UISprite>("progress", root);
        loading.soundButton = Clip("button");
        loading.ItemBounce = Bounce(root);
    }

    public static void TableTest()
    {
        // Each test scene is one node with one test component.
        Node("TableTest").AddComponent<TableTest>();
    }

    public static void HttpTest()
    {
        Node("HttpTest").AddComponent<HttpTest>();
    }
}
