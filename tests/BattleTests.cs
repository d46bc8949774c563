/*
 * Drives the battle scene through the host and checks its rules: dealing, restoring a save,
 * selecting and clearing groups, the round-end bonus, failing and retrying, pausing, the three
 * props and their first-use guides, and the bar animations. Most tests save a board with
 * SaveBoard, reach it through Continue, type commands such as "tap row column" and "wait seconds",
 * and read the board back with Board(). Board() lists rows top first, but tap rows count from the
 * bottom, so "tap 0 0" is the bottom-left cell and Board()[8] is the bottom row.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    /// <summary>
    /// One empty row as Board() prints it: nine columns, a dot for each empty cell.
    /// </summary>
    const string Empty = ".........";

    [Fact]
    public void NewGameDealsAFullBoardOfFiveKinds()
    {
        Play();
        Run("click button_Start", "wait 2");
        Assert.Equal("BattleScene", Application.loadedLevelName);
        var tiles = string.Concat(Board());
        // 81 letters is the full 9 by 9 board with no gap, and each letter must be one of the five
        // kinds.
        Assert.Equal(81, tiles.Length);
        Assert.All(tiles, t => Assert.Contains(t, "abglp"));
        Assert.Contains("TopBar/SmallBar/TargetScores = 1000\n", Host.Show());
    }

    [Fact]
    public void SavedBoardIsRestoredTileForTile()
    {
        // SaveBoard places the last given row at row 0, so these three rows land at the bottom and
        // Skip(6) below leaves exactly them.
        SaveBoard(3, 5200, "p........", "abg......", "lbgpa...a");
        Continue();
        Assert.Equal(new[] { "p........", "abg......", "lbgpa...a" }, Board().Skip(6));
        Assert.Equal(5200, BlockMatrix.Instance.ScoreObj);
        Assert.Equal("3", Text("TopBar/BigBar/Level"));
        // The target shown is level 3's, 5000, not the saved score.
        Assert.Equal("5000", Text("TopBar/SmallBar/TargetScores"));
    }

    [Fact]
    public void SecondTapClearsTheGroupTilesFallAndEmptyColumnsClose()
    {
        SaveBoard(1, 0, "aab....l.", "abbpp..lg");
        Continue();
        // A first tap only selects: the bottom-left a and the two a's touching it print in upper
        // case and nothing is removed.
        Run("tap 0 0", "wait 0.1");
        Assert.Equal(new[] { "AAb....l.", "Abbpp..lg" }, Board().Skip(7));
        // The selected tile at row 1, column 0 is no longer at local y -145, so selecting also
        // moves the tile.
        Assert.NotEqual(-145f, Engine.Components<BlockItem>().First(b => b.BeadsPosition == new Vector2(1, 0)).transform.localPosition.y);
        // The prompt previews the group's worth: three tiles give 45, and the pair in the
        // round-end test gives 20, both five times the square of the count.
        Assert.Equal("45", Text("LabelPrompts/points"));
        Run("tap 0 0", "wait 1");
        // The second tap clears the group; b falls to row 0 of column 1, and the empty columns 0,
        // 5 and 6 close up, so row 0 becomes b b p p l g.
        Assert.Equal(new[] { ".b..l....", "bbpplg..." }, Board().Skip(7));
        Assert.Equal(45, BlockMatrix.Instance.ScoreObj);
        Assert.Equal("45", Text("ShowGetScore"));
        // Row 0, column 5 now holds a lone g; a tile with no matching neighbour clears nothing, so
        // score and row stay.
        Run("tap 0 5", "tap 0 5", "wait 1");
        Assert.Equal(45, BlockMatrix.Instance.ScoreObj);
        Assert.Equal("bbpplg...", Board()[8]);
    }

    [Fact]
    public void RoundEndAddsTheBonusAndDealsTheNextLevel()
    {
        SaveBoard(1, 0, "aapgl");
        Continue();
        Run("tap 0 0", "tap 0 0", "wait 7");
        // 20 for the pair, plus 2000 less 20 times the square of the three tiles left: 20 + 2000 -
        // 180 = 1840, past level 1's 1000.
        Assert.Equal(20 + 2000 - 20 * 3 * 3, BlockMatrix.Instance.ScoreObj);
        Assert.Equal(2, UserData.Instance.Level);
        Run("wait 10");
        Assert.Equal(81, string.Concat(Board()).Count(t => t != '.'));
        Assert.Equal("2", Text("TopBar/BigBar/Level"));
        // Level 2's target; the fail window stays hidden because the round was passed.
        Assert.Equal("3000", Text("TopBar/SmallBar/TargetScores"));
        Assert.False(Active("FailShow"));
    }

    [Fact]
    public void FailWindowRetryCostsEightGoldAndReplaysTheLevel()
    {
        FailLevelThree();
        // OK takes 8 of the starting 20 gold and redeals level 3 from a score of 0.
        Run("click buttonOK", "wait 10");
        Assert.Equal(12, UserData.Instance.Gold);
        Assert.False(Active("FailShow"));
        Assert.Equal(0, BlockMatrix.Instance.ScoreObj);
        Assert.Equal(3, GameManager.Instance.LevelObj);
        Assert.Equal(81, string.Concat(Board()).Count(t => t != '.'));
    }

    [Fact]
    public void FailWindowShortOfGoldOpensTheStoreAndCancelReturnsToTheMenu()
    {
        // 5 gold can't pay the 8-gold retry, so OK opens the store instead and takes nothing.
        UserData.Instance.Gold = 5;
        FailLevelThree();
        Run("click buttonOK", "wait 0.5");
        Assert.Equal(Vector3.zero, ShopWindow.ShopUI.transform.localPosition);
        Assert.Equal(5, UserData.Instance.Gold);
        Run("click FailShow/buttonCancel", "wait 0.2");
        Assert.Equal("MenuScene", Application.loadedLevelName);
        // Back in the menu, the failed round's 2000 is recorded as the high score.
        Assert.Equal(2000, UserData.Instance.HighScore);
    }

    [Fact]
    public void PauseResumesOrSavesAndContinueRestores()
    {
        SaveBoard(2, 1500, "aab", "pgl");
        Continue();
        Run("click Stopbutton", "wait 0.5");
        Assert.True(Active("StopWindow(Clone)"));
        Assert.False(BlockMatrix.Instance.ifStop);
        Run("click StopWindow(Clone)/buttonCancel");
        Assert.False(Active("StopWindow(Clone)"));
        // ifStop is false while the pause window is up and true once cancel closes it.
        Assert.True(BlockMatrix.Instance.ifStop);
        // Escape reopens the pause window, so the taps on the a pair reach nothing and row 7 still
        // starts with aab.
        Run("key Escape", "wait 0.5", "tap 0 0", "tap 0 0", "wait 1");
        Assert.Equal("aab", Board()[7].Substring(0, 3));
        Run("click StopWindow(Clone)/buttonContinue", "wait 0.1");
        Assert.Equal("MenuScene", Application.loadedLevelName);
        Run("click button_Continue", "wait 2");
        Assert.Equal(new[] { "aab......", "pgl......" }, Board().Skip(7));
        Assert.Equal(1500, BlockMatrix.Instance.ScoreObj);
        Assert.Equal(2, GameManager.Instance.LevelObj);
    }

    [Fact]
    public void PropsDestroyUndoAndShuffle()
    {
        SaveBoard(3, 100, "pg.", "aag", "abl");
        UserData.Instance.ItemDestroy = 1;
        UserData.Instance.ItemReturn = 1;
        UserData.Instance.ItemRefresh = 1;
        Continue();
        // Destroy removes the tapped cell and its eight neighbours; around row 1, column 1 that is
        // every saved tile.
        Run("click PropsDestroy", "tap 1 1", "tap 1 1", "wait 1");
        Assert.Equal(Empty, Board()[8]);
        Assert.Equal(0, UserData.Instance.ItemDestroy);

        SaveBoard(3, 100, "pg.", "aag", "abl");
        Continue();
        // Clearing the three a's and then using undo restores both the board and the score of 100.
        Run("tap 0 0", "tap 0 0", "wait 1", "click PropsReturn", "wait 1");
        Assert.Equal(new[] { "pg.......", "aag......", "abl......" }, Board().Skip(6));
        Assert.Equal(100, BlockMatrix.Instance.ScoreObj);
        Assert.Equal(0, UserData.Instance.ItemReturn);

        Run("click PropsRefresh", "wait 2");
        // Shuffle only rearranges: sorted, the eight tiles are unchanged.
        Assert.Equal("aaabgglp", string.Concat(string.Concat(Board()).Where(t => t != '.').OrderBy(t => t)));
        Assert.Equal(0, UserData.Instance.ItemRefresh);

        // With no Refresh left the button opens the props shop, and ifStop is false while it is
        // open.
        Run("click PropsRefresh", "wait 0.5");
        Assert.Equal(Vector3.zero, PropsWindow.PropsUI.transform.localPosition);
        Assert.False(BlockMatrix.Instance.ifStop);
    }

    [Fact]
    public void BattlePropsShopAndGoldStoreResumeTheBoardWhenClosed()
    {
        SaveBoard(3, 0, "aab", "pgl");
        Continue();
        // Item1 sells one Return for 10 gold.
        Run("click PropsReturn", "wait 0.5", "click PropsWindow/uiPropsGrid/Item1/moneyType");
        Assert.Equal(10, UserData.Instance.Gold);
        Assert.Equal(1, UserData.Instance.ItemReturn);
        Run("click PropsWindow/buttonExit", "wait 0.5");
        Assert.True(BlockMatrix.Instance.ifStop && BottomBar.ShowShop);

        Run("click AddGold", "wait 0.5");
        Assert.Equal(Vector3.zero, ShopWindow.ShopUI.transform.localPosition);
        // The payment answers unpaid, so closing the store leaves gold at 10.
        Run("click ShopWindow/uiShopGrid/Item5/moneyType");
        Assert.Contains("Global.ShopReturn: gold6:false", Log);
        Run("click ShopWindow/buttonExit", "wait 0.5");
        Assert.True(BlockMatrix.Instance.ifStop && BottomBar.ShowShop);
        Assert.Equal(10, UserData.Instance.Gold);
    }

    [Fact]
    public void FinishingLevelOneGivesARefreshAndLevelTwoGuidesItsUse()
    {
        SaveBoard(1, 0, "aap");
        Continue();
        // Clearing the pair passes level 1; 18 s covers the round end and the next deal.
        Run("tap 0 0", "tap 0 0", "wait 18");
        Assert.Equal(1, UserData.Instance.ItemRefresh);
        Assert.True(UserData.Instance.IsReward("ItemRefresh"));
        Assert.True(Active("GuideRefresh"));
        Assert.False(BlockMatrix.Instance.ifGuide);
        Run("click GuideRefresh/UseProp", "wait 2");
        Assert.False(Active("GuideRefresh"));
        Assert.True(UserData.Instance.IsGuide("GuideItemRefresh"));
        Assert.True(BlockMatrix.Instance.ifGuide);
    }

    [Fact]
    public void FinishingLevelThreeGivesAReturnAndLevelFourGuidesItAfterTheFirstClear()
    {
        SaveBoard(3, 3000, "aap");
        Continue();
        // 3000 + 2000 reaches level 3's 5000; the Return guide then waits for level 4's first
        // clear.
        Run("tap 0 0", "tap 0 0", "wait 18");
        Assert.Equal(1, UserData.Instance.ItemReturn);
        Assert.False(Active("GuideReturn"));
        var board = Board();
        // Finds the first cell, rows scanned from the bottom, whose right neighbour has the same
        // letter; 8 - row maps the tap row to Board()'s index.
        var cell = Enumerable.Range(0, 81).Select(i => new[] { i / 9, i % 9 })
            .First(c => c[1] < 8 && board[8 - c[0]][c[1]] == board[8 - c[0]][c[1] + 1]);
        var tap = "tap " + cell[0] + " " + cell[1];
        Run(tap, tap, "wait 1");
        Assert.True(Active("GuideReturn"));
        Run("click GuideReturn/UseProp", "wait 1");
        // Using the prop through the guide undoes the clear, records the guide and leaves the
        // stock at 1.
        Assert.Equal(board, Board());
        Assert.True(UserData.Instance.IsGuide("GuideItemReturn"));
        Assert.Equal(1, UserData.Instance.ItemReturn);
    }

    [Fact]
    public void FinishingLevelFiveGivesADestroyAndLevelSixGuidesItsUse()
    {
        SaveBoard(5, 7000, "aap");
        Continue();
        Run("tap 0 0", "tap 0 0", "wait 18");
        Assert.Equal(1, UserData.Instance.ItemDestroy);
        Assert.True(Active("GuideDestroy"));
        Run("click GuideDestroy/UseProp", "wait 0.5");
        Assert.True(Active("BlockCullMask"));
        Run("tap 4 4", "tap 4 4", "wait 1");
        // The 3 by 3 around the centre goes: 81 - 9 = 72, and the prop is not spent.
        Assert.Equal(72, string.Concat(Board()).Count(t => t != '.'));
        Assert.Equal(1, UserData.Instance.ItemDestroy);
        Assert.True(UserData.Instance.IsGuide("GuideItemDestroy"));
        Assert.False(Active("BlockCullMask"));
    }

    [Fact]
    public void BarsFollowTheDataShakeAfterAClearAndBounceLater()
    {
        SaveBoard(3, 0, "aaaaab", "pglpgg");
        Continue();
        UserData.Instance.Gold = 99;
        UserData.Instance.ItemReturn = 4;
        // Labels follow the values with no frame run between the sets and the reads.
        Assert.Equal(new[] { "99", "99", "4" }, new[] { Text("GetGoldNum"), Text("ShopLabel"), Text("ReturnNum") });
        Assert.Equal(Vector3.zero, GameObject.Find("BigBar").transform.localPosition);
        // Clearing the run of five a's shakes the big bar and spawns a star particle at render
        // queue 4000.
        Run("tap 1 0", "tap 1 0", "wait 0.4");
        Assert.NotNull(GameObject.Find("BigBar").GetComponent<TweenRotation>());
        Assert.Equal(4000, GameObject.Find("StarParticleCool(Clone)").renderer.sharedMaterial.renderQueue);
        Run("wait 11");
        Assert.NotNull(GameObject.Find("PropsDestroy").GetComponent<TweenScale>());
    }

    [Fact]
    public void ViewportCameraCoversTheRectBetweenItsMarkers()
    {
        SaveBoard(3, 0, "ab");
        Continue();
        Assert.Equal(new Rect(0.25f, 0.25f, 0.5f, 0.5f), GameObject.Find("ViewportCamera").camera.rect);
    }
}
