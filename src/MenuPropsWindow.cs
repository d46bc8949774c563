/*
 * Runs the menu's item store panel. Start binds three grid entries and one separate bundle entry
 * to shop table rows, then wires their price buttons, the exit button and a jump to the shop
 * window. A purchase spends Gold and raises item counters in UserData; when Gold is short, it
 * flashes a warning and opens the shop window instead. Opening and closing both go through
 * WindowMove, which swaps the stored tween endpoints on each call. The gold label follows UserData
 * changes until the object is destroyed.
 */
using System.Linq;
using UnityEngine;

public class MenuPropsWindow : MonoBehaviour 
{
    public static MenuPropsWindow MenuPropsUI;
		
	public UILabel ShowGoldCount;
    public GameObject FouthItems;
	public UIGrid uiPropsGrid;
	TweenPosition tp;
    /// <summary>
    /// Table row id for the bundle entry placed outside the grid; it must match the case 104 branch
    /// in OnPropsItemClicked.
    /// </summary>
    uint FouthItemsNum = 104;
    Vector3 PositionFrom;
    Vector3 PositionTo;
    public UISprite buttonExit;
    public GameObject GoldPrompt;
    public AudioClip soundButton;
    public AudioClip soundBuy;
    public UI2DSprite buttonShopJump;
    /// <summary>
    /// Ids are bound in order to the grid's first children, so child i gets the row whose id is
    /// ShopItems[i].
    /// </summary>
    static readonly uint[] ShopItems = { 101, 102, 103};
	void Awake()
	{
        MenuPropsUI = this;
	}
    void Start()
    {
        audio.volume = UserData.Instance.Volume;
        // Captures the tween endpoints set up on this object before any WindowMove call;
        // WindowMove later swaps these copies.
        tp = transform.GetComponent<TweenPosition>();
        PositionFrom = tp.from;
        PositionTo = tp.to;
        var Tableitem = Table.Query<table.TableShop>(null);
        for (int i = 0; i < ShopItems.Length; ++i)
        {
            var item = uiPropsGrid.transform.GetChild(i).GetComponent<PropsItem>();
            // First runs immediately, so it reads i before the loop moves on, and it throws if no
            // row carries the id. Because item is declared inside the loop, each click handler
            // keeps its own entry.
            item.TableInfo = Tableitem.First(m => m.id == ShopItems[i]);
            UIEventListener.Get(item.transform.FindChild("moneyType").gameObject).onClick =
                go => OnPropsItemClicked(item);
                
        }

        var item_forth = FouthItems.GetComponent<PropsItem>();
        item_forth.TableInfo = Tableitem.First(m => m.id == FouthItemsNum);
        UIEventListener.Get(item_forth.transform.FindChild("moneyType").gameObject).onClick =
             go => OnPropsItemClicked(item_forth);
					
		UIEventListener.Get(buttonExit.gameObject).onClick = PropsButtonExit;
        UIEventListener.Get(buttonShopJump.gameObject).onClick = go => 
            MenuShopWindow.MenuShopUI.MenuShopUIClick();
        UserData.Instance.PropertyChanged += UserData_PropertyChanged;
        // Passing null makes the handler treat it as a Gold change, which fills the label once
        // before any real event.
        UserData_PropertyChanged(this, null);
	}

    void OnDestroy()
    {
        // Unsubscribes so UserData does not keep calling into a destroyed window.
        UserData.Instance.PropertyChanged -= UserData_PropertyChanged;
    }

    void UserData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // A null argument means refresh; any other property name is ignored.
        if (e == null || e.PropertyName == "Gold")
        {
            ShowGoldCount.text = UserData.Instance.Gold.ToString();
        }
    }

    void Update()
    {
        if( Input.GetKeyDown(KeyCode.Escape) )
        {
            // Escape only acts on this panel while the shop window's ifshop flag is set. The shop
            // window sets it on Escape when it is not at its own origin.
            if (!MenuShopWindow.MenuShopUI.ifshop)
                return;
            // A local position of exactly zero is taken as the panel being open.
            if (transform.localPosition == Vector3.zero)
            { 
                PropsButtonExit(gameObject);
            }
            else
            {
                MenuShopWindow.MenuShopUI.ifshop = false;
            }
        }
        // Clears the shop's flag on every frame the panel is away from the origin, so an earlier
        // Escape cannot close it later.
        if (transform.localPosition != Vector3.zero)
        {
            MenuShopWindow.MenuShopUI.ifshop = false;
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
                // An equal balance is enough: with 300 Gold and a price of 300, the purchase goes
                // through and leaves 0.
                if (UserData.Instance.Gold >= item.TableInfo.gold)
                {
                    UserData.Instance.Gold -= (int)item.TableInfo.gold;
                    UserData.Instance.ItemDestroy++;
                }
                else
                {
                    PromptGoldShortage();
                    MenuShopWindow.MenuShopUI.MenuShopUIClick();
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
                    PromptGoldShortage();
                    MenuShopWindow.MenuShopUI.MenuShopUIClick();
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
                    PromptGoldShortage();
                    MenuShopWindow.MenuShopUI.MenuShopUIClick();
                }
                 break;
            case 104:
                Debug.Log("if pay golds for props");
                // One purchase of the bundle adds 1 to ItemDestroy, 3 to ItemReturn and 2 to
                // ItemRefresh, all for a single price.
                if (UserData.Instance.Gold >= item.TableInfo.gold)
                {
                    UserData.Instance.Gold -= (int)item.TableInfo.gold;
                    UserData.Instance.ItemDestroy ++;
                    UserData.Instance.ItemReturn += 3;
                    UserData.Instance.ItemRefresh += 2;
                }
                else
                {
                    PromptGoldShortage();
                    MenuShopWindow.MenuShopUI.MenuShopUIClick();
                }
                break;
        }
    }
    #endregion
	
	
	public void PropsUIClick()
	{
        // Shows the menu cull mask and clears MenuScene's ifperform flag; PropsButtonExit reverses
        // both.
        MenuScene.Instance.CullMask.SetActive(true);
        MenuScene.Instance.ifperform = false;
        WindowMove();
	}
	
	public void PropsButtonExit(GameObject obj)
	{
        audio.clip = soundButton;
        audio.Play();
        MenuScene.Instance.CullMask.SetActive(false);
        MenuScene.Instance.ifperform = true;
        WindowMove();
	}

	void WindowMove()
	{
        // Example: if the inspector tween goes from A to B, the first call slides A to B and
        // stores From=B, To=A, so the next call slides B back to A. Open and close calls must
        // alternate for the panel to end where expected.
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
    void PromptGoldShortage()
    {
        audio.clip = soundBuy;
        audio.Play();
        // Fades the warning from fully visible to transparent over 0.8 seconds, after a 0.8 second
        // delay.
        var ta = UITweener.Begin<TweenAlpha>(GoldPrompt, 0.8f);
        ta.enabled = true;
        ta.from = 1f;
        ta.to = 0f;
        ta.delay = 0.8f;
        ta.ResetToBeginning();
    }
}
