/*
 * Two-tab switch between uncompleted and completed achievements. Index 0 of buttonLabels is the
 * uncompleted tab and index 1 the completed tab; the selected tab gets black text and its sprite
 * shown. OnToggleButton flips the state and raises OnToggle with the new value.
 */
using UnityEngine;

public class AchievementTopButton : MonoBehaviour
{
    private bool isCompleteSelected;
    public ButtonLabel[] buttonLabels;

    void Start()
    {
        // Starts on the uncompleted tab, matching AchievementPanel's default filter.
        SetNotComplete();
    }

    void OnToggleButton()
    {
        if (isCompleteSelected)
        {
            SetNotComplete();
        }
        else
        {
            SetComplete();
        }

        if (OnToggle != null)
        {
            OnToggle(isCompleteSelected);
        }
    }

    private static Color colorSelected = new Color(0f, 0f, 0f);
    /// <summary>
    /// Unselected tab text is a mid grey, 176 of 255 per channel.
    /// </summary>
    private static Color colorNotSelected = new Color(176f / 255f, 176f / 255f, 176f / 255f);
    private void SetNotComplete()
    {
        // Exactly two labels are required. Otherwise the state is left unchanged, and
        // OnToggleButton still raises OnToggle with the old value.
        if (buttonLabels.Length != 2)
        {
            Debug.Log("[!] Assign Button Labels");
            return;
        }

        buttonLabels[1].label.color = colorNotSelected;
        buttonLabels[0].label.color = colorSelected;

        NGUITools.SetActive(buttonLabels[1].sprite, false);
        NGUITools.SetActive(buttonLabels[0].sprite, true);

        isCompleteSelected = false;
    }

    private void SetComplete()
    {
        if (buttonLabels.Length != 2)
        {
            Debug.Log("[!] Assign Button Labels");
            return;
        }

        buttonLabels[0].label.color = colorNotSelected;
        buttonLabels[1].label.color = colorSelected;

        NGUITools.SetActive(buttonLabels[0].sprite, false);
        NGUITools.SetActive(buttonLabels[1].sprite, true);

        isCompleteSelected = true;
    }

    public bool IsCompleteSelected
    {
        get { return isCompleteSelected; }
    }

    public delegate void OnToggleEventDelegate(bool completeButton);
    public event OnToggleEventDelegate OnToggle;

    [System.Serializable]
    public class ButtonLabel
    {
        public UILabel label;
        public GameObject sprite;
    }
}
