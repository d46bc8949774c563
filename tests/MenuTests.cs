/*
 * Drives the menu, loading and test scenes through the host: new and continued games, quitting,
 * sound, help, the pack offers and the props and gold shops, then the loading screen, the level
 * table dump and the screen setup. A window counts as open when found by name or, for the shop
 * windows, when moved to the origin.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    static void SaveGame(int level, int score)
    {
        // One saved tile is enough for the menu to treat a game as in progress.
        UserData.Instance.BlockMatrix = new[] { new BlockItemInfo { tag = "apple", x = 0, y = 0 } };
        UserData.Instance.Level = level;
        UserData.Instance.GetScoreObj = score;
    }

    [Fact]
    public void NewGameWithoutSaveStartsLevelOne()
    {
        // A level left over without a saved board is not carried into a new game.
        UserData.Instance.Level = 5;
        Play();
        Run("click button_Start", "wait 0.1");
        Assert.Equal("LoadingScene", Application.loadedLevelName);
        Assert.Equal(1, UserData.Instance.Level);
    }

    [Fact]
    public void NewGameOverSaveAsksFirstAndBlocksTheMenu()
    {
        SaveGame(3, 5200);
        Play();
        Run("click button_Start");
        Assert.True(Active("PopupWindow"));
        // While the popup is up, Continue does nothing; cancel closes it and keeps the save.
        Run("click button_Continue", "click window_cancel", "wait 0.1");
        Assert.False(Active("PopupWindow"));
        Assert.Equal("MenuScene", Application.loadedLevelName);
        Assert.True(UserData.Instance.HalfWork);
        // Confirming clears the save and starts level 1.
        Run("click button_Start", "click window_sure", "wait 0.1");
        Assert.Equal("LoadingScene", Application.loadedLevelName);
        Assert.False(UserData.Instance.HalfWork);
        Assert.Equal(1, UserData.Instance.Level);
    }

    [Fact]
    public void ContinueLoadsTheSavedLevelOrNothing()
    {
        Play();
        Run("click button_Continue", "wait 0.1");
        // With no save, Continue only logs and stays in the menu.
        Assert.Contains("nocontinue", Log);
        Assert.Equal("MenuScene", Application.loadedLevelName);

        SaveGame(3, 5200);
        Run("click button_Continue", "wait 0.1");
        Assert.Equal("LoadingScene", Application.loadedLevelName);
        Assert.Equal("3", GameObject.Find("stage").GetComponent<UILabel>().text);
        // The loading screen shows the saved level and that level's target, not the saved score.
        Assert.Equal("5000", GameObject.Find("score").GetComponent<UILabel>().text);
    }

    [Fact]
    public void ExitButtonAndEscapeQuit()
    {
        Play();
        Run("click button_Exit");
        Assert.True(Engine.QuitRequested);
        // Reset clears the quit request before Escape is tried.
        Engine.Reset();
        Play();
        Run("key Escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void SoundButtonTogglesEveryMenuSource()
    {
        Play();
        Run("click button_volumn");
        Assert.Equal(0, UserData.Instance.Volume);
        Assert.Equal("off", GameObject.Find("button_volumn").GetComponent<UISprite>().spriteName);
        Assert.Equal(0f, GameObject.Find("Camera").audio.volume);
        Assert.Equal(0f, GameObject.Find("MenuScene").transform.Find("Penny").audio.volume);
        // Muting reaches the camera, the Penny offer and the props window alike.
        Assert.Equal(0f, MenuPropsWindow.MenuPropsUI.audio.volume);
        Run("click button_volumn");
        Assert.Equal(1, UserData.Instance.Volume);
        Assert.Equal("on", GameObject.Find("button_volumn").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void HelpOpensWithItsMaskAndItsExitHidesBoth()
    {
        Play();
        Run("click buttonHelp", "wait 0.5");
        Assert.True(Active("HelpWindowBase") && Active("CullMask"));
        Run("click HelpWindowBase/buttonExit");
        Assert.False(Active("HelpWindowBase") || Active("CullMask"));
    }

    [Theory]
    [InlineData("pennyButton", "Penny", "BuyPennyPackageButton", "click Penny/ExitPennyPackageButton", "penny:false")]
    [InlineData("ValuePackageButton", "ValuePackage", "BuyValuePackageButton", "key Escape", "value:false")]
    public void PackOfferAnsweredUnpaidGrantsNothing(string button, string offer, string buy, string close, string answer)
    {
        Play();
        Run("click " + button, "wait 0.5");
        Assert.True(Active(offer) && Active("CullMask"));
        Run("click " + buy);
        Assert.Contains("Global.ShopReturn: " + answer, Log);
        Assert.Equal(20, UserData.Instance.Gold);
        Assert.False(UserData.Instance.IsGift("Penny") || UserData.Instance.IsGift("Value"));
        Run(close);
        Assert.False(Active(offer) || Active("CullMask"));
        Assert.True(MenuScene.Instance.ifperform);
        Assert.False(Engine.QuitRequested);
    }

    [Fact]
    public void OwnedPackHidesItsButtonAndPayingInTheMenuClosesTheOffer()
    {
        UserData.Instance.SetGift("Value");
        Play();
        Assert.False(Active("ValuePackageButton"));
        Run("click pennyButton", "wait 0.1");
        // A paid answer while the offer is open adds 100 gold and removes both the offer and its
        // button.
        Global.Instance.ShopReturn("penny:true");
        Assert.Equal(120, UserData.Instance.Gold);
        Assert.False(Active("pennyButton") || Active("Penny"));
    }

    [Fact]
    public void PropsShopSellsForGoldAndOpensTheGoldStoreWhenShort()
    {
        Play();
        Run("click PropsButton", "wait 0.5");
        Assert.Equal(Vector3.zero, MenuPropsWindow.MenuPropsUI.transform.localPosition);
        var prices = new[] { "uiPropsGrid/Item0", "uiPropsGrid/Item1", "uiPropsGrid/Item2", "FouthItems" }
            .Select(p => GameObject.Find("MenuPropsWindow/" + p + "/money").GetComponent<UILabel>().text);
        Assert.Equal(new[] { "10", "10", "10", "50" }, prices);
        // Two 10-gold buys use up the starting 20.
        Run("click MenuPropsWindow/uiPropsGrid/Item0/moneyType", "click MenuPropsWindow/uiPropsGrid/Item2/moneyType");
        Assert.Equal(0, UserData.Instance.Gold);
        Assert.Equal(1, UserData.Instance.ItemDestroy);
        Assert.Equal(1, UserData.Instance.ItemRefresh);
        Assert.Equal("0", GameObject.Find("ShowGoldCount").GetComponent<UILabel>().text);

        // Short of 50 gold, the prompt shows fully opaque, fades out within 2 s, and the gold
        // store opens; nothing is bought.
        Run("click MenuPropsWindow/FouthItems/moneyType");
        Assert.Equal(1f, GameObject.Find("GoldPrompt").GetComponent<UILabel>().color.a);
        Run("wait 2");
        Assert.Equal(0f, GameObject.Find("GoldPrompt").GetComponent<UILabel>().color.a);
        Assert.Equal(Vector3.zero, MenuShopWindow.MenuShopUI.transform.localPosition);
        Assert.Equal(0, UserData.Instance.ItemReturn);

        UserData.Instance.Gold = 50;
        Run("click MenuPropsWindow/FouthItems/moneyType");
        // At 50 gold the fourth item adds one Destroy, three Return and two Refresh.
        Assert.Equal(new[] { 0, 2, 3, 3 }, new[] { UserData.Instance.Gold, UserData.Instance.ItemDestroy, UserData.Instance.ItemReturn, UserData.Instance.ItemRefresh });
    }

    [Fact]
    public void GoldStoreStartsPaymentsAndSlidesAway()
    {
        Play();
        // The gold store is absent from the dump until first opened, and leaves it again once it
        // slides away.
        Assert.DoesNotContain("/MenuShopWindow/", Host.Show());
        Run("click PropsButton", "wait 0.5", "click buttonShopJump", "wait 0.5");
        Assert.True(Active("HighCullMask"));
        Assert.Contains("/MenuShopWindow/RecodeGolds = 20\n", Host.Show());
        Assert.Equal("X 60", GameObject.Find("MenuShopWindow/uiShopGrid/Item0/num").GetComponent<UILabel>().text);
        Run("click MenuShopWindow/uiShopGrid/Item0/moneyType");
        // Item0 asks the payment for 60 gold; the answer is unpaid, so gold stays 20.
        Assert.Contains("Call Payment 60 gold", Log);
        Assert.Contains("Global.ShopReturn: gold1:false", Log);
        Assert.Equal(20, UserData.Instance.Gold);
        Run("click MenuShopWindow/buttonExit", "wait 0.5");
        Assert.False(Active("HighCullMask"));
        Assert.NotEqual(Vector3.zero, MenuShopWindow.MenuShopUI.transform.localPosition);
        Assert.DoesNotContain("/MenuShopWindow/", Host.Show());
    }
}

public class ScreenTests : GameTest
{
    [Fact]
    public void LoadingShowsLevelAndTargetBouncesAndAsksForTheBoard()
    {
        UserData.Instance.Level = 2;
        UserData.Instance.BlockMatrix = new[] { new BlockItemInfo { tag = "apple" } };
        Play();
        Run("click button_Continue", "wait 0.1");
        Assert.Equal("2", GameObject.Find("stage").GetComponent<UILabel>().text);
        Assert.Equal("3000", GameObject.Find("score").GetComponent<UILabel>().text);
        Assert.Equal(0f, GameObject.Find("progress").GetComponent<UISprite>().fillAmount);
        Run("wait 0.5");
        // By 0.5 s some bouncing item is above y 0; a second later the battle scene is loaded.
        Assert.Contains(GameObject.Find("ItemBounce").transform.Cast<Transform>(), t => t.localPosition.y > 0);
        Run("wait 1");
        Assert.Equal("BattleScene", Application.loadedLevelName);
    }

    [Fact]
    public void TableTestLogsEveryLevelAndTwoScores()
    {
        Play();
        Run("load TableTest", "wait 0.1");
        Assert.Contains("1, 1000", Log);
        Assert.Contains("50, 99000", Log);
        // The two lines logged right after the 50th level's.
        var last = Log.Skip(Log.IndexOf("50, 99000") + 1).Take(2);
        Assert.Equal(new[] { "19000", "17000" }, last);
    }

    [Fact]
    public void MenuSetsTheDesignResolutionAndAspect()
    {
        Screen.SetResolution(1080, 1920, true);
        Play();
        // Asked for 1080 by 1920 full screen, the menu sets a 720 by 1280 window; 720 / 1280 =
        // 0.5625.
        Assert.Equal(new[] { 720, 1280 }, new[] { Screen.width, Screen.height });
        Assert.False(Screen.fullScreen);
        Assert.Equal(0.5625f, GameObject.Find("Camera").camera.aspect);
        Run("wait 0.5");
        Assert.NotEqual(Vector3.one, GameObject.Find("button_Start").transform.localScale);
    }
}
