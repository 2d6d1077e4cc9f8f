// Stands in for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture, UI2DSprite) and sprite atlases (UIAtlas,
// UISpriteData): they keep what the code sets (text, sprite, colour, alpha, size, depth) and draw nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;
    public Material material;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public Vector2 localSize
    {
        get { return new Vector2(width, height); }
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    // Takes the size of the art it shows, where there is any.
    public virtual void MakePixelPerfect()
    {
    }
}

public class UILabel : UIWidget
{
    public string text = "";
    public Color effectColor = new Color(0f, 0f, 0f, 1f);

    // Takes the font of the current language after a language change; there are no fonts here.
    public void CheckFont()
    {
    }
}

public class UISprite : UIWidget
{
    // A sprite of a prefab or scene comes with its atlas.
    public UIAtlas atlas = new UIAtlas();
    public string spriteName;
    public float fillAmount = 1f;

    public override void MakePixelPerfect()
    {
        UISpriteData sprite = atlas != null ? atlas.GetSprite(spriteName) : null;
        if (sprite != null)
        {
            SetDimensions(sprite.width + sprite.paddingLeft + sprite.paddingRight, sprite.height + sprite.paddingTop + sprite.paddingBottom);
        }
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;

    public override void MakePixelPerfect()
    {
        if (mainTexture != null)
        {
            SetDimensions(mainTexture.width, mainTexture.height);
        }
    }
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
    public float fillAmount = 1f;
}

// One sprite of an atlas: its size in pixels and its transparent padding.
public class UISpriteData
{
    public string name;
    public int width;
    public int height;
    public int paddingLeft;
    public int paddingRight;
    public int paddingTop;
    public int paddingBottom;
}

// A set of named sprites; there is no art, so it holds the sprites a host or test puts in spriteList, and any
// other name the code asks for (a shipped atlas holds the sprites the code names) gets blank sprite data.
public class UIAtlas : Object
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        UISpriteData sprite = spriteList.Find(s => s.name == name);
        if (sprite == null && name != null)
        {
            sprite = new UISpriteData { name = name };
            spriteList.Add(sprite);
        }
        return sprite;
    }
}
