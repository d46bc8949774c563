/*
 * Runs the gold shop panel in the battle scene. Start binds the grid's first six children to the
 * shop rows with ids 1 to 6 and wires each item's "moneyType" child as its buy button. It also
 * mirrors the user's gold into two labels through UserData.PropertyChanged, and OnDestroy
 * unsubscribes. ShopUIClick and ShopButtonExit slide the window through WindowMove, toggle the
 * battle cull mask and set BlockMatrix.ifGoldWindow. Exiting also sets BlockMatrix.Instance.ifStop
 * and BottomBar.ShowShop back to true. A click on an item plays the buy sound every time but
 * starts a payment only for in-app rows.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopWindow : MonoBehaviour
{
    public static ShopWindow ShopUI;

    //HighVolunm
    public UIButton buttonExit;
    public UILabel RecodeGolds;

    //LowColumn
    public UIGrid uiShopGrid;

    //Order Related
    public bool ifCopy;//not use,but need

    //Gold Count Box
    private UILabel goldCount;

    //Count Number
    private int functionReturncount;
    private int functionDestroycount;
    private int functionRefreshcount;
    private int timeti;

    //Sounds
    public AudioClip soundButton;
    public AudioClip soundBuy;

    //Animation value
    TweenPosition tp;
    private Vector3 PositionFrom;
    private Vector3 PositionTo;

    /// <summary>
    /// Grid child i is bound to the row with id ShopItems[i]. LINQ First throws if the table has no
    /// row with that id.
    /// </summary>
    private static readonly uint[] ShopItems = new uint[] { 1, 2, 3, 4, 5, 6 };//样品装

    void Awake()
    {
        ShopUI = this;
        audio.volume = UserData.Instance.Volume;
    }

    void Start()
    {
        tp = transform.GetComponent<TweenPosition>();
        PositionFrom = tp.from;
        PositionTo = tp.to;
        goldCount = GameObject.Find("GoldValue").gameObject.GetComponent<UILabel>();

        //Display item and event
        IList<table.TableShop> tableData = Table.Query<table.TableShop>(null);

        for (int i = 0; i < ShopItems.Length; i++)
        {
            ShopItem item = uiShopGrid.transform.GetChild(i).GetComponent<ShopItem>();
            // item is declared inside the loop, so each click handler keeps its own item. i is
            // read only by this immediate First call.
            item.TableInfo = tableData.First(m => m.id == ShopItems[i]);

            //Add Event
            UIEventListener.Get(item.transform.FindChild("moneyType").gameObject).onClick = go =>
            {
               OnShopItemClicked(item);
            };
        }

        UIEventListener.Get(buttonExit.gameObject).onClick = ShopButtonExit;

        UserData.Instance.PropertyChanged += UserData_PropertyChanged;
        // A call with null arguments paints both gold labels once, because the handler treats a
        // null e as a full refresh.
        UserData_PropertyChanged(this, null);
    }

    void OnDestroy()
    {
        UserData.Instance.PropertyChanged -= UserData_PropertyChanged;
    }

    private void UserData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Reacts only to a refresh call or a "Gold" change; any other property change is ignored.
        if (e == null || e.PropertyName == "Gold")
        {
            goldCount.text = RecodeGolds.text = UserData.Instance.Gold.ToString();
        }
    }

    /// <summary>
    /// Exchange
    /// </summary>
    private void OnShopItemClicked(ShopItem item)
    {
        audio.clip = soundBuy;
        audio.Play();

        if (item.TableInfo.IsIAP)
        {
            Payment.Pay(item.TableInfo);
        }
    }

    public void ShopUIClick()
    {
        BattleScene.HighCullMask.SetActive(true);
        BlockMatrix.ifGoldWindow = true;
        WindowMove();
    }

    public void ShopButtonExit(GameObject obj)
    {
        audio.clip = soundButton;
        audio.Play();
        BattleScene.HighCullMask.SetActive(false);
        WindowMove();
        BlockMatrix.ifGoldWindow = false;       
        BlockMatrix.Instance.ifStop = true;
        BottomBar.ShowShop = true;
    }

    /// <summary>
    /// Uses the same swap-the-endpoints scheme as the ranking window, so calls alternate between
    /// opening and closing. The tween starts with duration 0 and is then set to 0.35 s before it
    /// restarts.
    /// </summary>
    private void WindowMove()
    {
        Vector3 va = PositionFrom;
        Vector3 vb = PositionTo;
        tp = UITweener.Begin<TweenPosition>(gameObject, 0);
        tp.enabled = true;
        tp.from = PositionFrom;
        PositionFrom = vb;
        tp.to = PositionTo;
        PositionTo = va;
        tp.duration = 0.35f;
        tp.ResetToBeginning();
    }

    /// <summary>
    /// Colours the price red when the user's gold is below an item's cost, and white otherwise. It
    /// covers ShopItems.Length / 2, which is three items, and rebinds each one, which redraws it
    /// too.
    /// </summary>
    private void ChangeColor()
    {
        IList<table.TableShop> tableData = Table.Query<table.TableShop>(null);

        for (int i = 0; i < ShopItems.Length / 2; i++)
        {
            ShopItem item = uiShopGrid.transform.GetChild(i).GetComponent<ShopItem>();
            item.TableInfo = tableData.First(m => m.id == ShopItems[i]);

            if (UserData.Instance.Gold < item.TableInfo.gold)
            {
                item.uiMoney.color = new Color(212.0f / 255.0f, 9.0f / 255.0f, 9.0f / 255.0f);
            }
            else
            {
                item.uiMoney.color = new Color(1, 1, 1);
            }
        }
    }
}
