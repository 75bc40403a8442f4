using UnityEngine;

/// <summary>
/// Fills numbers into the text of the UILabel it sits on. The label's first text is the
/// template, e.g. "{0:N0} / {1:N0}"; it is taken when the component wakes, or at the first Format
/// if that comes earlier (an inactive object has not woken yet).
/// </summary>
public class StringFormat : MonoBehaviour
{
    private UILabel label;
    private string template;

    void Awake()
    {
        if (label == null)
        {
            ReadTemplate();
        }
    }

    private void ReadTemplate()
    {
        label = GetComponent<UILabel>();
        template = label.text;
    }

    public void Format(params object[] args)
    {
        if (label == null)
        {
            ReadTemplate();
        }

        label.text = string.Format(template, args);
    }
}
