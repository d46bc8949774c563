// Stand-in for the NGUI widgets the game uses (UIWidget, UISprite, UIAtlas, UILabel, UITexture,
// UI2DSprite, UIGrid, UIButton, UIEventListener, UISpriteAnimation): state, taps and sprite
// stepping only; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public int width = 100;
    public int height = 100;
    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
}

public class UISpriteData { public string name; }

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
    public float fillAmount = 1f;
}

public class UILabel : UIWidget { public string text = ""; }
public class UITexture : UIWidget { public Texture mainTexture; }
public class UI2DSprite : UIWidget { }
public class UIButton : MonoBehaviour { }

public class UIGrid : MonoBehaviour
{
    public Transform GetChild(int index) { return transform.GetChild(index); }
}

/// <summary>Receives NGUI's OnClick message on its object and hands the object to onClick.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    void OnClick() { if (onClick != null) onClick(gameObject); }

    public static UIEventListener Get(GameObject go)
    {
        return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
    }
}

/// <summary>Steps the sibling UISprite through the atlas names that start with namePrefix.</summary>
public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    public string namePrefix = "";
    public bool loop = true;
    int m_index;
    float m_elapsed;

    public void Reset()
    {
        m_index = 0;
        m_elapsed = 0;
        Show();
    }

    void Show()
    {
        var sprite = GetComponent<UISprite>();
        if (sprite == null || sprite.atlas == null) return;
        var names = sprite.atlas.spriteList.Select(s => s.name).Where(n => n.StartsWith(namePrefix)).ToList();
        if (names.Count == 0) return;
        if (m_index >= names.Count)
        {
            if (!loop) { m_index = names.Count - 1; enabled = false; }
            else m_index = 0;
        }
        sprite.spriteName = names[m_index];
    }

    void Update()
    {
        if (framesPerSecond <= 0) return;
        m_elapsed += Time.deltaTime;
        if (m_elapsed + 1e-4f < 1f / framesPerSecond) return;
        m_elapsed = 0;
        m_index++;
        Show();
    }
}
