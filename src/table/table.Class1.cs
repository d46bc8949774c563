/*
 * Row types for the level, shop and name tables, all read through Table.Query, with helpers for
 * looking up a level's score, showing a shop price and building a random name.
 */
using System;
using System.Linq;

namespace table
{
    public class TableLevel
    {
        public uint level;
        public int score;

        public static int GetScore(int level)
        {
            // First throws if no row has the requested level.
            return Table.Query<TableLevel>().Where(t => t.level == level).Select(t => t.score).First();
        }
    }

    public class TableShop
    {
        /// <summary>
        /// 如果游戏中心获取到的价格不同于原定价时, 更换为相应定价
        /// </summary>
        public string FormattedPrice
        {
            // With no override set, cent is shown in whole units with two decimals, so 199 becomes
            // 1.99.
            get { return _formattedPrice ?? (cent * .01f).ToString("N2"); }
            set
            {
                _formattedPrice = value;
                UnityEngine.Debug.Log(string.Format("商店定价更新: {0}({1}): {2} to {3}", name, ProductId, cent * .01f, value));
            }
        }
        /// <summary>
        /// Any row with a nonzero cent counts as an in-app purchase.
        /// </summary>
        public bool IsIAP { get { return cent > 0; } }
        string _formattedPrice;

        public uint id;
        public string name;
        public string icon;
        public uint gold;
        public uint num;
        public uint cent;
        public string ProductId;
        public uint send;
    }

    public class TableName
    {
        public static string Random()
        {
            // Joins one random first-name entry with one random second-name entry.
            return Extensions.Random(Table.Query<TableNameFirst>()).value + Extensions.Random(Table.Query<TableNameSecond>()).value;
        }
    }

    public class TableNameFirst
    {
        public string value;
    }
    public class TableNameSecond
    {
        public string value;
    }
}
