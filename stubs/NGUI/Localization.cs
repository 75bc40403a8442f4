// Stand-in for NGUI 2.6's Localization and UILocalize. The game ships no localization data in
// its source, so every key is returned as it is.
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization mInstance;

    public static Localization instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject("Localization");
                Object.DontDestroyOnLoad(go);
                mInstance = go.AddComponent<Localization>();
            }
            return mInstance;
        }
    }

    void Awake()
    {
        if (mInstance == null)
            mInstance = this;
    }

    /// <summary>The text for key; with no language data loaded that is the key itself.</summary>
    public string Get(string key)
    {
        return key;
    }

    public static string Localize(string key)
    {
        return instance.Get(key);
    }
}

public class UILocalize : MonoBehaviour
{
    public string key;

    void OnEnable()
    {
        Localize();
    }

    /// <summary>Puts the localized key into the label on this object.</summary>
    public void Localize()
    {
        if (string.IsNullOrEmpty(key))
            return;
        UILabel label = GetComponent<UILabel>();
        if (label != null)
            label.text = Localization.Localize(key);
    }
}
