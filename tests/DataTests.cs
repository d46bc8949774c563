/*
 * Checks the data tables, the saved player data and the three purchase entry points, each on the
 * empty save GameTest prepares, so gold starts at 20.
 */
using System.Collections.Generic;
using System.Linq;
using table;
using UnityEngine;
using Xunit;

public class TableTests : GameTest
{
    [Fact]
    public void QueryLoadsEachTableOnceAndCachesIt()
    {
        var levels = Table.Query<TableLevel>();
        Assert.Equal(50, levels.Count);
        // A second query for the same type returns the cached list, even with another path.
        Assert.Same(levels, Table.Query<TableLevel>("Table/NoSuchTable"));
        Assert.Equal(1000, TableLevel.GetScore(1));
        Assert.Equal(19000, TableLevel.GetScore(10));
        // Levels past the table's 50 throw instead of giving a score.
        Assert.Throws<System.InvalidOperationException>(() => TableLevel.GetScore(51));
    }

    [Fact]
    public void ShopPricesAndInAppPurchases()
    {
        var shop = Table.Query<TableShop>();
        var gold = shop.First(i => i.id == 2);
        Assert.True(gold.IsIAP);
        Assert.Equal("12.00", gold.FormattedPrice);
        gold.FormattedPrice = "$11.99";
        // The price text starts as the table's value and can be replaced.
        Assert.Equal("$11.99", gold.FormattedPrice);
        Assert.False(shop.First(i => i.id == 104).IsIAP);
        // Every id up to 8 is an in-app purchase; id 104 is not.
        Assert.All(shop.Where(i => i.id <= 8), i => Assert.True(i.IsIAP));
    }

    [Fact]
    public void RandomNameJoinsOneFirstAndOneSecondPart()
    {
        var name = TableName.Random();
        var first = Table.Query<TableNameFirst>().Select(f => f.value);
        var second = Table.Query<TableNameSecond>().Select(s => s.value);
        // The name must be one first part followed by exactly one second part.
        Assert.Contains(first, f => name.StartsWith(f) && second.Contains(name.Substring(f.Length)));
    }
}

public class UserDataTests : GameTest
{
    [Fact]
    public void BoardIsSavedAsJsonAndReadBackThroughTheConverter()
    {
        var board = new List<BlockItemInfo>
        {
            new BlockItemInfo { tag = "apple", x = 0, y = 3 },
            new BlockItemInfo { tag = "pear", x = 8, y = 8 },
        };
        UserData.Instance.BlockMatrix = board;
        // Any saved board marks the game as half done.
        Assert.True(UserData.Instance.HalfWork);
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Assert.Equal(board, UserData.Instance.BlockMatrix.ToList());
    }

    [Fact]
    public void ClearingTheBoardResetsLevelAndScore()
    {
        UserData.Instance.BlockMatrix = new[] { new BlockItemInfo { tag = "apple" } };
        UserData.Instance.Level = 4;
        UserData.Instance.GetScoreObj = 7000;
        // Setting null clears the save: HalfWork goes false, the board reads back empty rather
        // than null, and level and score return to 0.
        UserData.Instance.BlockMatrix = null;
        Assert.False(UserData.Instance.HalfWork);
        Assert.Empty(UserData.Instance.BlockMatrix);
        Assert.Equal(0, UserData.Instance.Level);
        Assert.Equal(0, UserData.Instance.GetScoreObj);
    }

    [Fact]
    public void GoldStartsAtTwentyAndNeverGoesBelowZero()
    {
        var changes = new List<string>();
        UserData.Instance.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
        Assert.Equal(20, UserData.Instance.Gold);
        // 20 - 28 stops at 0, and setting the same 0 again raises no second change event.
        UserData.Instance.Gold -= 28;
        Assert.Equal(0, UserData.Instance.Gold);
        UserData.Instance.Gold = 0;
        Assert.Equal(new[] { "Gold" }, changes);
    }

    [Fact]
    public void FlagsAreKeptPerName()
    {
        UserData.Instance.SetGuide("GuideItemReturn");
        UserData.Instance.SetGift("Penny");
        Assert.True(UserData.Instance.IsGuide("GuideItemReturn"));
        Assert.False(UserData.Instance.IsGuide("GuideItemRefresh"));
        // Guide, reward and gift flags are kept apart, so a name set as a guide is not a reward.
        Assert.False(UserData.Instance.IsReward("GuideItemReturn"));
        Assert.True(UserData.Instance.IsGift("Penny"));
        Assert.Equal(1, UserData.Instance.Volume);
    }
}

public class PurchaseTests : GameTest
{
    [Fact]
    public void PaidGoldPackGrantsGoldAndBonus()
    {
        // A paid gold2 answer adds 120 plus 10; a success callback for gold3 adds 300 plus 30.
        Global.Instance.ShopReturn("gold2:true");
        Assert.Equal(20 + 120 + 10, UserData.Instance.Gold);
        Payment.Callback("Success:gold3");
        Assert.Equal(150 + 300 + 30, UserData.Instance.Gold);
    }

    [Fact]
    public void PacksGrantTheirGoldAndSetTheirGift()
    {
        Assert.True(Payment.ShopReturn("penny"));
        Assert.True(Payment.ShopReturn("value"));
        // The two packs add 100 and 600 gold.
        Assert.Equal(20 + 100 + 600, UserData.Instance.Gold);
        Assert.True(UserData.Instance.IsGift("Penny"));
        Assert.True(UserData.Instance.IsGift("Value"));
    }

    [Fact]
    public void UnpaidFailedOrUnknownPurchasesGrantNothing()
    {
        Global.Instance.ShopReturn("gold2:false");
        Payment.Callback("Fail");
        Assert.False(Payment.ShopReturn("gold99"));
        // Pay(6) ends in an unpaid ShopReturn for gold6; none of these four paths adds gold.
        Payment.Pay(6);
        Assert.Equal(20, UserData.Instance.Gold);
        Assert.Contains("Global.ShopReturn: gold6:false", Log);
    }
}
