/*
 * A clickable grid cell that caches its own UISprite and forwards clicks, with its grid
 * coordinates, to the shared BlockMatrix instance.
 */
using UnityEngine;

public class BlockItem : MonoBehaviour
{
    public bool ifmove;
    public Vector2 BeadsPosition;
    public UISprite EffectWhiteBackground;
    public UISprite EffectWhiteBox;
    public UISprite EffectHighlight;

    UISprite m_sprite;


    public UISprite Sprite
    {
        get
        {
            if (m_sprite == null)
            {
                m_sprite = GetComponent<UISprite>();
            }
            return m_sprite;
        }
    }

  
    void OnClick()
    {  
        // The int casts truncate the stored coordinates toward zero.
        BlockMatrix.Instance.ClickPosition((int)BeadsPosition.x, (int)BeadsPosition.y);
    }
}
