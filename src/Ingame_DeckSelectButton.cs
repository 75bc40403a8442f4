/*
 * Charges a deck-change button over time in the essence dungeon and shows a change count. AddTime
 * fills the slider toward maxTime and enables the button once the slider is full. Reset empties
 * the slider and disables the button.
 */
using UnityEngine;

public class Ingame_DeckSelectButton : MonoBehaviour
{
    public CombatPlayManager gameManager;

    public UISlider slider;
    public UILabel changeCountLabel;
    private int changeCount;

    public UIImageButton button;

    private float progressTime;
    /// <summary>
    /// Seconds of AddTime input needed to fill the slider. Five calls with 4 reach 20/20 = 1 and
    /// enable the button.
    /// </summary>
    private float maxTime = 20f;

    void Start()
    {
        button.isEnabled = false;
    }

    public void AddTime(float time)
    {
        // Other manager types never charge, and a full slider ignores further time until Reset.
        if (gameManager is EssenceDungeonManager && slider.sliderValue != 1f)
        {
            button.isEnabled = false;
            progressTime += time;
            slider.sliderValue = progressTime / maxTime;
            if (slider.sliderValue == 1f)
            {
                button.isEnabled = true;
            }
        }
    }

    public void Reset()
    {
        if (gameManager is EssenceDungeonManager)
        {
            slider.sliderValue = 0;
            progressTime = 0;
        }
        button.isEnabled = false;
    }

    public void DecreaseDeckChangeCount(int val)
    {
        // Stores val as the count. At 0 it also calls Reset, which disables the button.
        changeCount = val;
        if (changeCount == 0)
        {
            changeCountLabel.text = changeCount.ToString();
            Reset();
        }
        else
        {
            changeCountLabel.text = changeCount.ToString();
        }

    }
}
