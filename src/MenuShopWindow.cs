/*
 * Runs the menu's purchase window. Start binds six grid entries to shop table rows with ids 1 to 6
 * and routes each price button to OnShopItemClicked, which only starts a payment for rows flagged
 * IsIAP. The window slides in and out through WindowMove, which swaps its stored tween endpoints
 * on every call. MenuShopUIClick and ShopButtonExit also turn the high cull mask on and off.
 * MenuPropsWindow reads and clears the public ifshop flag to decide which window handles Escape.
 */
using System.Linq;
using UnityEngine;

public class MenuShopWindow : MonoBehaviour
{
    public static MenuShopWindow MenuShopUI;
    static readonly uint[] ShopItems = { 1, 2, 3, 4, 5, 6 };
	public UIButton buttonExit;
    public UILabel RecodeGolds;
    public UIGrid uiShopGrid;
    public bool ifCopy;
    public AudioClip soundButton;
    public AudioClip soundBuy;
    TweenPosition tp;
    Vector3 PositionFrom;
    Vector3 PositionTo;
    public GameObject HighCullMask;
    public bool ifshop;

    void Awake()
    {
        MenuShopUI = this;
        // Volume is read once in Awake, so later changes to UserData.Volume are not applied to
        // this source.
        audio.volume = UserData.Instance.Volume;
    }
    void Start()
    {
        tp = transform.GetComponent<TweenPosition>();
        PositionFrom = tp.from;
        PositionTo = tp.to;
        var Tableitem = Table.Query<table.TableShop>(null);
        for (int i = 0; i < ShopItems.Length; ++i)
        {
            var item = uiShopGrid.transform.GetChild(i).GetComponent<ShopItem>();
            item.TableInfo = Tableitem.First(m => m.id == ShopItems[i]);
            UIEventListener.Get(item.transform.FindChild("moneyType").gameObject).onClick =
                go => OnShopItemClicked(item);
        }

        UIEventListener.Get(buttonExit.gameObject).onClick = ShopButtonExit;
        UserData.Instance.PropertyChanged += UserData_PropertyChanged;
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
            RecodeGolds.text = UserData.Instance.Gold.ToString();
        }
    }
    void Update()
    {
        if( Input.GetKeyDown(KeyCode.Escape) )
        {
            // At the origin the window is open and closes itself; otherwise Escape is handed on by
            // setting ifshop for the props panel.
            if (transform.localPosition == Vector3.zero)
                ShopButtonExit(gameObject);
            else
                ifshop = true;

        }
    }
    void OnShopItemClicked(ShopItem item)
    {
        audio.clip = soundBuy;
        audio.Play();

        // Rows without IsIAP only play the sound.
        if (item.TableInfo.IsIAP)
        {
            Payment.Pay(item.TableInfo);
        }
    }
	
	public void MenuShopUIClick()
	{
        audio.clip = soundBuy;
        audio.Play();
        HighCullMask.SetActive(true);
        WindowMove();
	}
	
	public void ShopButtonExit(GameObject obj)
	{
        audio.clip = soundButton;
        audio.Play();
        HighCullMask.SetActive(false);
        WindowMove();
	}
	void WindowMove()
	{
        Vector3 vectorTemp = PositionFrom;
        Vector3 vectorTempB = PositionTo;
		// The duration is set to 0.35 seconds below, after Begin; the endpoint swap works as in
		// MenuPropsWindow.WindowMove.
		tp = UITweener.Begin<TweenPosition>(gameObject, 0f);
		tp.enabled = true;
		tp.from = PositionFrom;
        PositionFrom = vectorTempB;
		tp.to = PositionTo;
        PositionTo = vectorTemp;
        tp.duration = 0.35f;
		tp.ResetToBeginning();
    }
    void ChangeColor()
    {
        var Tableitem = Table.Query<table.TableShop>(null);
        // Covers the first half of the entries, 6 / 2 = 3. Each price is painted red when Gold is
        // below its gold cost and white otherwise.
        for (int i = 0; i < ShopItems.Length/2; ++i)
        {
            var item = uiShopGrid.transform.GetChild(i).GetComponent<ShopItem>();
            item.TableInfo = Tableitem.First(m => m.id == ShopItems[i]);
            if (UserData.Instance.Gold < item.TableInfo.gold)
            {
                item.uiMoney.color = new Color(0.83f, 0.035f, 0.035f, 1f);
            }
            else
            {
                item.uiMoney.color = new Color(1f, 1f, 1f, 1f);
            }
                
        }
    }
}
