// Stand-in for NGUI 2.6's widgets (UIWidget, UILabel, UISprite, UISlicedSprite, UITexture) and
// UIAtlas. Nothing is drawn; the widgets keep the values the game sets and reads.
// A widget's size is its transform's localScale, as in NGUI 2.x.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
    Color mColor = Color.white;
    int mDepth = 0;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>Would ask the panel to rebuild the geometry; there is none here.</summary>
    public void MarkAsChangedLite()
    {
    }
}

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Outline,
    }

    string mText = "";
    Effect mEffectStyle = Effect.None;
    Color mEffectColor = Color.black;
    Vector2 mEffectDistance = Vector2.one;

    public string text
    {
        get { return mText; }
        set { mText = value; }
    }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set { mEffectStyle = value; }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { mEffectColor = value; }
    }

    public Vector2 effectDistance
    {
        get { return mEffectDistance; }
        set { mEffectDistance = value; }
    }
}

public class UISprite : UIWidget
{
    UIAtlas mAtlas;
    string mSpriteName;
    float mFillAmount = 1f;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    /// <summary>Would size the widget to the sprite's pixels; there are no sprite pixels here.</summary>
    public void MakePixelPerfect()
    {
    }
}

public class UISlicedSprite : UISprite
{
}

public class UITexture : UIWidget
{
    Texture mTexture;
    Material mMaterial;
    Rect mRect = new Rect(0f, 0f, 1f, 1f);

    /// <summary>The texture set on the widget, or else its material's texture.</summary>
    public Texture mainTexture
    {
        get
        {
            if (mTexture != null)
                return mTexture;
            return (mMaterial != null) ? mMaterial.mainTexture : null;
        }
        set { mTexture = value; }
    }

    public Material material
    {
        get { return mMaterial; }
        set { mMaterial = value; }
    }

    /// <summary>This stand-in never makes a material of its own, so the material is always one set from outside.</summary>
    public bool hasDynamicMaterial
    {
        get { return false; }
    }

    public Rect uvRect
    {
        get { return mRect; }
        set { mRect = value; }
    }
}

public class UIAtlas : MonoBehaviour
{
    public class Sprite
    {
        public string name;
    }

    List<Sprite> mSprites = new List<Sprite>();

    public List<Sprite> spriteList
    {
        get { return mSprites; }
        set { mSprites = value; }
    }
}
