/*
 * Swaps the child sprite to a random gem icon from 1 to 10, because the integer Random.Range
 * excludes its upper bound, then restarts the position tween.
 */
using UnityEngine;

public class GemGachaChangeGemIcon : MonoBehaviour
{
    private UISprite iconSprite;
    private TweenPosition tweenPos;

    void Start()
    {
        iconSprite = transform.GetComponentInChildren<UISprite>();
        tweenPos = transform.GetComponent<TweenPosition>();
    }

    void ChangeIcon()
    {
        iconSprite.spriteName = "gem_icon_" + Random.Range(1, 11);
        tweenPos.Reset();
        tweenPos.Play(true);
    }
}
