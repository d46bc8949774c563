/*
 * Builds the battle scene and the prefabs it spawns from. Small helpers make an atlas with
 * numbered sprite names, a tile prefab with highlight children, a praise particle prefab, a
 * sliding object and a prop button. Battle then wires their results into BlockMatrix, TopBar,
 * BottomBar, GameManager, the shop windows, FailWindow, GuideProps and a second camera. Most
 * objects hang under Panel, while the pause window and the two cull masks sit under a separate
 * BattleScene root that carries the BattleScene component. Several sound fields share one named
 * clip through chained assignment.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The five tile kinds; `show` prints each by its first letter.</summary>
    public static readonly string[] Kinds = { "apple", "banana", "grape", "lemon", "pear" };

    /// <summary>
    /// Sprite names are the prefix followed by 0 to count-1, so Atlas("leaf", 10) lists leaf0
    /// through leaf9. The atlas component sits on the node handed to Engine.Prefab, and each caller
    /// starts its widget on the 0th name.
    /// </summary>
    static UIAtlas Atlas(string prefix, int count)
    {
        var atlas = Engine.Prefab(Node(prefix + "Atlas")).AddComponent<UIAtlas>();
        atlas.spriteList = Enumerable.Range(0, count).Select(i => new UISpriteData { name = prefix + i }).ToList();
        return atlas;
    }

    /// <summary>Something that slides between two places: its PropsPosition reads the tween's ends.</summary>
    static GameObject Slider(string name, GameObject parent, Vector3 from, Vector3 to, float delay = 0)
    {
        var go = Node(name, parent);
        // The object rests at from, which is also the tween's start, so nothing jumps when the
        // tween is enabled.
        go.transform.localPosition = from;
        var tp = go.AddComponent<TweenPosition>();
        tp.from = from;
        tp.to = to;
        // Delay lets several sliders that share one parent start one after another.
        tp.delay = delay;
        // Disabled so the object stays at from until a script enables the tween.
        tp.enabled = false;
        // Added last, once the tween and both of its ends are set.
        go.AddComponent<PropsPosition>();
        return go;
    }

    /// <summary>
    /// A tile carries its kind three ways: as its name, its tag and its sprite name. Host.Show
    /// prints tag[0] and upper-cases it when the sprite name starts with click-.
    /// </summary>
    static GameObject Tile(string kind)
    {
        var tile = Node(kind);
        tile.tag = kind;
        tile.AddComponent<UISprite>().spriteName = kind;
        var item = tile.AddComponent<BlockItem>();
        // The three effect sprites are active children, so each spawned tile brings its own copy.
        item.EffectWhiteBackground = Widget<UISprite>("EffectWhiteBackground", tile);
        item.EffectWhiteBox = Widget<UISprite>("EffectWhiteBox", tile);
        item.EffectHighlight = Widget<UISprite>("EffectHighlight", tile);
        return Engine.Prefab(tile);
    }

    /// <summary>
    /// Every call passes the same text twice, so Praise("Cool", "Cool") makes StarParticleCool with
    /// an animated child named Cool.
    /// </summary>
    static GameObject Praise(string name, string word)
    {
        var effect = Node("StarParticle" + name);
        Node(word, effect).AddComponent<Animation>();
        // Each praise prefab gets its own new Material.
        effect.AddComponent<Renderer>().sharedMaterial = new Material();
        effect.AddComponent<ParticleRenderQueue>();
        return Engine.Prefab(effect);
    }

    /// <summary>
    /// The holder, not the sprite, is what slides: it starts 300 below its resting place and rises
    /// to it after delay, and it is handed back through out so callers can hang labels on it.
    /// </summary>
    static UISprite Prop(string name, GameObject bar, float delay, out GameObject holder)
    {
        holder = Slider(name + "Position", bar, new Vector3(0, -300, 0), Vector3.zero, delay);
        var sprite = Widget<UISprite>(name, holder);
        sprite.spriteName = name;
        // The sprite itself carries the BoxCollider, not the holder.
        sprite.gameObject.AddComponent<BoxCollider>();
        return sprite;
    }

    /// <summary>The gold store and props shop, as the battle holds them.</summary>
    static void BattleShops(GameObject root)
    {
        // Both shops are Windows, so they start at Hidden with a disabled tween toward the origin.
        var shopObject = Window("ShopWindow", root);
        var shop = shopObject.AddComponent<ShopWindow>();
        shop.buttonExit = Widget<UIButton>("buttonExit", shopObject);
        shop.RecodeGolds = Label("RecodeGolds", shopObject);
        // Six shop cells here, against three props cells plus one more cell below.
        shop.uiShopGrid = Grid("uiShopGrid", shopObject, 6, ShopCell);
        shop.soundButton = Clip("button");
        shop.soundBuy = Clip("buy");

        var propsObject = Window("PropsWindow", root);
        var props = propsObject.AddComponent<PropsWindow>();
        props.ShowGoldCount = Label("ShowGoldCount", propsObject);
        props.uiPropsGrid = Grid("uiPropsGrid", propsObject, 3, PropsCell);
        props.FouthItems = Node("FouthItems", propsObject);
        // FouthItems is filled like a grid cell but lives outside uiPropsGrid.
        PropsCell(props.FouthItems);
        props.buttonExit = Widget<UISprite>("buttonExit", propsObject);
        props.soundButton = Clip("button");
        props.soundBuy = Clip("buy");
    }

    public static void Battle()
    {
        // The camera, Panel and its sound nodes come first because the board and managers below
        // take references to them.
        var mainCamera = Node("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<AudioSource>();
        var panel = Node("Panel");
        panel.AddComponent<AudioSource>();
        var extraSounds = Node("ExtraSounds", panel);
        extraSounds.AddComponent<AudioSource>();
        var cheerSounds = Node("CheerSounds", panel);
        cheerSounds.AddComponent<AudioSource>();
        Label("GoldValue", panel);
        Label("ShopLabel", panel);
        var gameOver = Node("GameOver", panel);
        gameOver.AddComponent<Animation>();

        var root = Node("BattleScene");
        // The pause window starts inactive under the separate BattleScene root, not under Panel.
        var stopObject = Node("StopWindow(Clone)", root, false);
        stopObject.AddComponent<AudioSource>();
        var stop = stopObject.AddComponent<StopWindow>();
        stop.buttonCancel = Widget<UI2DSprite>("buttonCancel", stopObject);
        stop.buttonContinue = Widget<UI2DSprite>("buttonContinue", stopObject);
        stop.buttonStopGame = Widget<UI2DSprite>("buttonStopGame", stopObject);
        stop.soundButton = Clip("button");
        Node("LowCullMask", root, false);
        Node("HighCullMask", root, false);
        root.AddComponent<BattleScene>();

        // The board and the top bar come before GameManager, whose Awake reads both.
        var board = Node("BlockMatrix", panel);
        board.AddComponent<AudioSource>();
        var sprite = board.AddComponent<UI2DSprite>();
        // The board is a 460 by 460 square.
        sprite.width = sprite.height = 460;
        var matrix = board.AddComponent<BlockMatrix>();
        // One tile prefab per Kinds entry, in the same order: apple first, pear last.
        matrix.CopyObj = Kinds.Select(Tile).ToList();
        matrix.effectBlockBalloon = Engine.Prefab(Node("effectBlockBalloon"));
        matrix.effectBallLight = Engine.Prefab(Node("effectBallLight"));
        var paoPao = Node("effectPaoPao");
        paoPao.AddComponent<UISprite>();
        matrix.effectPaoPao = Engine.Prefab(paoPao);
        var destroy = Node("effectDestroy");
        destroy.AddComponent<UISprite>();
        destroy.AddComponent<UISpriteAnimation>();
        matrix.effectDestroy = Engine.Prefab(destroy);
        matrix.effectParticleCool = Praise("Cool", "Cool");
        matrix.effectParticleGood = Praise("Good", "Good");
        matrix.effectParticleExcellent = Praise("Excellent", "Excellent");
        matrix.effectParticleFantastic = Praise("Fantastic", "Fantastic");
        matrix.ExtraSounds = extraSounds;
        matrix.CheerSounds = cheerSounds;
        matrix.PropsCullMask = Node("PropsCullMask", panel, false);
        matrix.ShowAddScore = Widget<UI2DSprite>("ShowAddScore", panel, false);
        matrix.EndAddScore = Widget<UILabel>("EndAddScore", panel, false);
        var prompts = Node("LabelPrompts", panel);
        // Three prompt labels in the order count, times, points; only times starts with text, "x".
        matrix.LabelPrompts = new[] { Label("count", prompts), Label("times", prompts, "x"), Label("points", prompts) };
        matrix.ShowFruitsScore = Widget<UILabel>("ShowFruitsScore", board, false);
        matrix.scoreProgress = Widget<UISprite>("scoreProgress", panel);
        // One clip object serves all five sound fields.
        matrix.soundButton = matrix.soundClick = matrix.soundCheer = matrix.soundWin = matrix.soundExplosion = Clip("effect");
        Node("BlockBounce", panel).AddComponent<BlockBounce>();

        var topObject = Node("TopBar", panel);
        topObject.AddComponent<AudioSource>();
        var top = topObject.AddComponent<TopBar>();
        // BigBar drops from y 300 to 0 and SmallBar from 300 to -60; both start above the top bar
        // and wait for their tweens.
        var bigBar = Slider("BigBar", topObject, new Vector3(0, 300, 0), new Vector3(0, 0, 0));
        var smallBar = Slider("SmallBar", topObject, new Vector3(0, 300, 0), new Vector3(0, -60, 0));
        top.BigBar = bigBar;
        top.SmallBar = smallBar;
        top.ShowGetScore = Label("ShowGetScore", bigBar, "0");
        top.Level = Label("Level", bigBar, "1");
        top.TargetScores = Label("TargetScores", smallBar, "1000");
        // The stop button slides along x, from 300 in to 200.
        top.Stopbutton = Slider("Stopbutton", topObject, new Vector3(300, 0, 0), new Vector3(200, 0, 0)).AddComponent<UISprite>();
        var leaves = Atlas("leaf", 10);
        top.LeftLeaves = Widget<UISprite>("LeftLeaves", topObject);
        top.RightLeaves = Widget<UISprite>("RightLeaves", topObject);
        // Both leaves share one atlas, start on leaf0 and hold a disabled sprite animation.
        foreach (var leaf in new[] { top.LeftLeaves, top.RightLeaves })
        {
            leaf.atlas = leaves;
            leaf.spriteName = "leaf0";
            leaf.gameObject.AddComponent<UISpriteAnimation>().enabled = false;
        }
        top.soundWoodFall = top.soundWoodShock = Clip("wood");

        var bottomObject = Node("BottomBar", panel);
        bottomObject.AddComponent<AudioSource>();
        var bottom = bottomObject.AddComponent<BottomBar>();
        GameObject destroyHolder, returnHolder, refreshHolder, goldHolder;
        // Delays of 0, 0.1, 0.2 and 0.3 make the four holders rise one after another. PropsItem
        // lists them in the same order.
        bottom.PropsDestroy = Prop("PropsDestroy", bottomObject, 0f, out destroyHolder);
        bottom.PropsReturn = Prop("PropsReturn", bottomObject, 0.1f, out returnHolder);
        bottom.PropsRefresh = Prop("PropsRefresh", bottomObject, 0.2f, out refreshHolder);
        bottom.GoldAnim = Prop("GoldAnim", bottomObject, 0.3f, out goldHolder);
        bottom.PropsItem = new[] { destroyHolder, returnHolder, refreshHolder, goldHolder };
        // The gold labels and icons sit inside goldHolder, so they rise with it.
        bottom.GetGoldNum = Label("GetGoldNum", goldHolder);
        bottom.AddGold = Widget<UISprite>("AddGold", goldHolder);
        bottom.GoldIcon = Widget<UISprite>("GoldIcon", goldHolder);
        // The gold icon gets its own six-frame atlas, gold0 to gold5.
        bottom.GoldIcon.atlas = Atlas("gold", 6);
        bottom.GoldIcon.spriteName = "gold0";
        bottom.GoldIcon.gameObject.AddComponent<UISpriteAnimation>().enabled = false;
        bottom.DestroyNum = Label("DestroyNum", destroyHolder);
        bottom.ReturnNum = Label("ReturnNum", returnHolder);
        bottom.RefreshNum = Label("RefreshNum", refreshHolder);
        bottom.soundButton = bottom.soundFruits = bottom.soundRefresh = bottom.soundShop = Clip("button");

        var managerObject = Node("GameManager", panel);
        managerObject.AddComponent<AudioSource>();
        var manager = managerObject.AddComponent<GameManager>();
        manager.ShowText = Node("ShowText", panel);
        Label("Label_level", manager.ShowText);
        Label("Label_score", manager.ShowText);
        // GameManager keeps the Showbar's GameObject, not the sprite.
        manager.Showbar = Widget<UISprite>("Showbar", panel).gameObject;
        manager.WinWindow = Node("WinWindow", panel, false);
        manager.WinWindow.AddComponent<Animation>();
        // These children are created inactive under WinWindow, itself inactive, so each must be
        // activated along with its window before it shows.
        manager.WinWindowBlueCat = Widget<UISprite>("WinWindowBlueCat", manager.WinWindow, false);
        manager.WinWindowBlueCat.gameObject.AddComponent<UISpriteAnimation>();
        manager.WinWindowLightItem = Widget<UISprite>("WinWindowLightItem", manager.WinWindow, false);
        manager.WinWindowLightItem.gameObject.AddComponent<UISpriteAnimation>();
        manager.WinWindowFloorItem = Widget<UITexture>("WinWindowFloorItem", manager.WinWindow, false);
        manager.soundWin = manager.soundFail = manager.soundOldRefresh = Clip("effect");

        // The shops go under Panel after GameManager.
        BattleShops(panel);

        var failObject = Node("FailWindow", panel);
        failObject.AddComponent<AudioSource>();
        var fail = failObject.AddComponent<FailWindow>();
        // FailShow is inactive, so its buttons, though active themselves, stay hidden until it is
        // shown.
        fail.FailShow = Node("FailShow", failObject, false);
        fail.buttonOK = Widget<UI2DSprite>("buttonOK", fail.FailShow);
        fail.buttonCancel = Widget<UI2DSprite>("buttonCancel", fail.FailShow);
        fail.DizzySprite = Widget<UISprite>("DizzySprite", fail.FailShow, false);
        fail.BlueCatSprite = Widget<UISprite>("BlueCatSprite", fail.FailShow, false);
        fail.soundFail = fail.soundButton = Clip("button");

        var guideObject = Node("GuideProps", panel);
        guideObject.AddComponent<AudioSource>();
        var guide = guideObject.AddComponent<GuideProps>();
        guide.CullMask = Widget<UI2DSprite>("GuideCullMask", panel, false);
        var names = new[] { "GuideDestroy", "GuideReturn", "GuideRefresh" };
        // Three inactive guide windows, each with a UseProp sprite and a PropsNum label; all three
        // arrays share the index order of names.
        guide.PropsWindow = names.Select(n => Node(n, panel, false)).ToArray();
        guide.SpriteProps = guide.PropsWindow.Select(w => Widget<UISprite>("UseProp", w)).ToArray();
        guide.PropsNum = guide.PropsWindow.Select(w => Label("PropsNum", w)).ToArray();
        guide.GuideWindowHand = Node("GuideWindowHand", panel, false);
        guide.GuideWindowHand.AddComponent<Animator>();
        // Only Reward0 starts active. It alone gets a SpriteRenderer, and Animators go on 0, 2 and
        // 3 but not 1.
        guide.Reward = Enumerable.Range(0, 4).Select(i => Node("Reward" + i, panel, i == 0)).ToArray();
        guide.Reward[0].AddComponent<SpriteRenderer>();
        foreach (var i in new[] { 0, 2, 3 }) guide.Reward[i].AddComponent<Animator>();
        // Each reward sprite is named after the guide window at the same index.
        guide.RewardProps = names.Select(n => new Sprite { name = n }).ToArray();
        guide.BlockCullMask = Node("BlockCullMask", panel, false);
        guide.soundRefresh = guide.soundButton = Clip("button");

        // A second camera that shows the part of the screen between two markers.
        var viewCamera = Node("ViewportCamera");
        viewCamera.AddComponent<Camera>();
        var viewport = viewCamera.AddComponent<UIViewport>();
        viewport.topLeft = Node("TopLeft", panel).transform;
        // Markers sit at x ±0.28125 and y ±0.5, so the span is 0.5625 wide for 1 high, the same
        // ratio as 720 by 1280.
        viewport.topLeft.localPosition = new Vector3(-0.28125f, 0.5f, 0);
        viewport.bottomRight = Node("BottomRight", panel).transform;
        viewport.bottomRight.localPosition = new Vector3(0.28125f, -0.5f, 0);
    }
}
