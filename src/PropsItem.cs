/*
 * Shows one store entry's icon and gold price from its table row, refreshing whenever TableInfo is
 * assigned and again in Start.
 */
using UnityEngine;

public class PropsItem : MonoBehaviour
{
    public UISprite uiIcon;
    public UILabel uiMoney;
    table.TableShop m_tableInfo;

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

    void Present()
    {
        if (TableInfo == null)
            return;
        // Only rows with cent equal to 0 get their icon and price drawn here.
        if (TableInfo.cent == 0)
        {
            uiIcon.spriteName = TableInfo.icon;
            uiMoney.text = TableInfo.gold.ToString();
        }
    }

}
