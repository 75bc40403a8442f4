// Stand-in for NGUI 2.6's input controls: UIButtonMessage, UIImageButton, UICheckbox, UISlider,
// UIInput and UIPopupList. They keep their values; the ones that react to a click do so in
// OnClick, the message a click delivers.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    /// <summary>Sends functionName to target (this object when target is unset), with this object as argument.</summary>
    void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName))
            return;
        GameObject receiver = (target != null) ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIImageButton : MonoBehaviour
{
    bool mEnabled = true;

    /// <summary>A disabled button also turns its collider off, so it takes no clicks.</summary>
    public bool isEnabled
    {
        get { return mEnabled; }
        set
        {
            mEnabled = value;
            Collider col = collider;
            if (col != null)
                col.enabled = value;
        }
    }
}

public class UICheckbox : MonoBehaviour
{
    bool mChecked = false;

    public bool isChecked
    {
        get { return mChecked; }
        set { mChecked = value; }
    }

    void OnClick()
    {
        if (enabled)
            isChecked = !isChecked;
    }
}

public class UISlider : MonoBehaviour
{
    public Transform foreground;

    float mValue = 1f;
    Vector3 mFullScale;
    bool mHasFullScale = false;

    /// <summary>0 to 1; the foreground is scaled along x to that share of its starting width.</summary>
    public float sliderValue
    {
        get { return mValue; }
        set
        {
            mValue = Mathf.Clamp01(value);
            ForceUpdate();
        }
    }

    public void ForceUpdate()
    {
        if (foreground == null)
            return;
        if (!mHasFullScale)
        {
            mFullScale = foreground.localScale;
            mHasFullScale = true;
        }
        foreground.localScale = new Vector3(mFullScale.x * mValue, mFullScale.y, mFullScale.z);
    }
}

public class UIInput : MonoBehaviour
{
    public enum KeyboardType
    {
        Default,
        EmailAddress,
    }

    public delegate void OnSubmit(string inputString);

    public KeyboardType type = KeyboardType.Default;
    public OnSubmit onSubmit;

    string mText = "";
    string mDefaultText = "";

    public string text
    {
        get { return mText; }
        set { mText = value; }
    }

    public string defaultText
    {
        get { return mDefaultText; }
        set { mDefaultText = value; }
    }
}

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public bool isLocalized = false;

    string mSelection;

    /// <summary>The chosen item; until one is chosen, the first item.</summary>
    public string selection
    {
        get
        {
            if (string.IsNullOrEmpty(mSelection) && items.Count > 0)
                return items[0];
            return mSelection;
        }
        set { mSelection = value; }
    }
}
