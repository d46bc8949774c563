/*
 * Draws one shop entry from a table.TableShop row. Assigning TableInfo redraws the icon, quantity
 * and bonus; Start draws again for rows assigned before it ran, and a null row leaves the widgets
 * untouched. The price label is rewritten every frame: in-app items show FormattedPrice, and other
 * items show their gold cost.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour
{
    public UISprite uiIcon;
    public UILabel uiNum;
    public UISprite uiMoneyType;
    public UILabel uiMoney;
    public UILabel uiSendNum;

    private table.TableShop m_tableInfo;
    public table.TableShop TableInfo
    {
        get { return m_tableInfo; }
        set
        {
            m_tableInfo = value;
            Present();
        }
    }

    void Start()
    {
        Present();
    }

    private void Present()
    {
        if (TableInfo == null)
        {
            return;
        }

        uiIcon.spriteName = TableInfo.icon;

        // In-app rows show their gold amount prefixed with "X ", while other rows show num.
        if (TableInfo.IsIAP)
        {
            uiNum.text = "X " + TableInfo.gold.ToString();
            uiSendNum.text = TableInfo.send.ToString();
        }
        else
        {
            uiNum.text = TableInfo.num.ToString();
            uiSendNum.text = TableInfo.send.ToString();
        }
    }

    void Update()
    {
        if (TableInfo != null)
        {
            if (TableInfo.IsIAP)
            {
                uiMoney.text = TableInfo.FormattedPrice;
            }
            else
            {
                uiMoney.text = TableInfo.gold.ToString();
            }
        }
    }
}
