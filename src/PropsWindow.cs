/*
 * Runs the battle scene's item store panel. Start binds three grid entries and a separate bundle
 * entry to shop table rows, then wires their price buttons and the exit button. A purchase spends
 * Gold and raises UserData item counters; when Gold is short, the shop window opens instead.
 * Opening and closing both call WindowMove, which swaps the stored tween endpoints so the panel
 * alternates between sliding in and out. Closing also sets BlockMatrix and BottomBar flags and
 * clears ifProps.
 */
using System.Linq;
using UnityEngine;

public class PropsWindow : MonoBehaviour 
{
    public static PropsWindow PropsUI;
    static readonly uint[] ShopItems = { 101, 102, 103};
		
	public UILabel ShowGoldCount;
    public GameObject FouthItems;
	public UIGrid uiPropsGrid;
	TweenPosition tp;
    uint FouthItemsNum = 104;
    Vector3 PositionFrom;
    Vector3 PositionTo;
    public UISprite buttonExit;
    /// <summary>
    /// True between PropsUIClick and PropsButtonExit.
    /// </summary>
    public bool ifProps;
    public AudioClip soundButton;
    public AudioClip soundBuy;

    void Awake()
    {
        // Volume is read once; later changes to UserData.Volume are not applied here.
        audio.volume = UserData.Instance.Volume;
    }

    void Start()
    {
        // Assigned in Start rather than Awake, so PropsUI is null for any caller that runs before
        // this Start.
        PropsUI = this;
        
        tp = transform.GetComponent<TweenPosition>();
        PositionFrom = tp.from;
        PositionTo = tp.to;
        var Tableitem = Table.Query<table.TableShop>(null);
        for (int i = 0; i < ShopItems.Length; ++i)
        {
            var item = uiPropsGrid.transform.GetChild(i).GetComponent<PropsItem>();
            // First runs at once and throws if no row has the id. Each handler captures its own
            // item because item is declared inside the loop.
            item.TableInfo = Tableitem.First(m => m.id == ShopItems[i]);
            UIEventListener.Get(item.transform.FindChild("moneyType").gameObject).onClick =
                go => OnPropsItemClicked(item);
                
        }

        var item_forth = FouthItems.GetComponent<PropsItem>();
        item_forth.TableInfo = Tableitem.First(m => m.id == FouthItemsNum);
        UIEventListener.Get(item_forth.transform.FindChild("moneyType").gameObject).onClick =
             go => OnPropsItemClicked(item_forth);
					
		UIEventListener.Get(buttonExit.gameObject).onClick = PropsButtonExit;
        UserData.Instance.PropertyChanged += UserData_PropertyChanged;
        // A null argument is taken as a Gold change, so the label is filled before any event
        // arrives.
        UserData_PropertyChanged(this, null);
    }

    void OnDestroy()
    {
        UserData.Instance.PropertyChanged -= UserData_PropertyChanged;
    }

    void UserData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e == null || e.PropertyName == "Gold")
        {
            ShowGoldCount.text = UserData.Instance.Gold.ToString();
        }
    }

    
    #region Shop items
    
    void OnPropsItemClicked(PropsItem item)
    {
        audio.clip = soundBuy;
        audio.Play();
        switch (item.TableInfo.id)
        {
            case 101:
                Debug.Log("if pay golds for _propfunctionDestroy");
                // With 300 Gold and a price of 300, the purchase succeeds and leaves 0; with 299,
                // the shop window opens and nothing is spent.
                if (UserData.Instance.Gold >= item.TableInfo.gold)
                {
                    UserData.Instance.Gold -= (int)item.TableInfo.gold;
                    UserData.Instance.ItemDestroy++;
                }
                else
                {
                    ShopWindow.ShopUI.ShopUIClick();
                }
                break;
            case 102:
                Debug.Log("if pay golds for _propfunctionReturn");
                if (UserData.Instance.Gold >= item.TableInfo.gold)
                {
                    UserData.Instance.Gold -= (int)item.TableInfo.gold;
                    UserData.Instance.ItemReturn++;
                }
                else
                {
                    ShopWindow.ShopUI.ShopUIClick();
                }
                 break;
            case 103:
                Debug.Log("if pay golds for _propfunctionRefresh");
                if (UserData.Instance.Gold >= item.TableInfo.gold)
                {
                    UserData.Instance.Gold -= (int)item.TableInfo.gold;
                    UserData.Instance.ItemRefresh++;
                }
                else
                {
                    ShopWindow.ShopUI.ShopUIClick();
                }
                 break;
            case 104:
                Debug.Log("if pay golds for props");
                // For one price, the bundle adds 1 ItemDestroy, 3 ItemReturn and 2 ItemRefresh.
                if (UserData.Instance.Gold >= item.TableInfo.gold)
                {
                    UserData.Instance.Gold -= (int)item.TableInfo.gold;
                    UserData.Instance.ItemDestroy ++;
                    UserData.Instance.ItemReturn += 3;
                    UserData.Instance.ItemRefresh += 2;
                }
                else
                {
                    ShopWindow.ShopUI.ShopUIClick();
                }
                break;
        }
    }
    #endregion
	
	
	public void PropsUIClick()
	{
        // The check skips a missing or destroyed mask.
        if (BattleScene.LowCullMask)
            BattleScene.LowCullMask.SetActive(true);
        ifProps = true;
        WindowMove();
	}
	
	public void PropsButtonExit(GameObject obj)
	{
        audio.clip = soundButton;
        audio.Play();
        if (BattleScene.LowCullMask)
            BattleScene.LowCullMask.SetActive(false);
        WindowMove();
        BlockMatrix.Instance.ifStop = true;
        BottomBar.ShowShop = true;
        ifProps = false;
	}

	void WindowMove()
	{
        // Example: if the tween goes from A to B, the first call slides A to B and stores From=B,
        // To=A, so the next call slides back. Open and close calls must alternate.
        Vector3 vectorTemp = PositionFrom;
        Vector3 vectorTempB = PositionTo;
		tp = UITweener.Begin<TweenPosition>(gameObject, 0.35f);
		tp.enabled = true;
		tp.from = PositionFrom;
        PositionFrom = vectorTempB;
		tp.to = PositionTo;
        PositionTo = vectorTemp;
		tp.ResetToBeginning();
	}
}
