// Stand-in for NGUI 2.6's UITweener and the Tween* components the game uses.
// Runs on the frame loop: each Update moves the factor by Time.deltaTime / duration after the
// delay, applies the value, and on reaching the end calls onFinished and sends callWhenFinished
// to eventReceiver. onCompleteDelay is the game's local addition, called when the delay is over.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public delegate void OnFinished(UITweener tween);

    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public int tweenGroup = 0;
    public GameObject eventReceiver;
    public string callWhenFinished;
    public OnFinished onFinished;
    public OnFinished onCompleteDelay;

    float mFactor = 0f;
    float mDirection = 1f;
    float mDelayLeft = 0f;
    bool mStarted = false;

    protected void Update()
    {
        float delta = Time.deltaTime;

        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
            if (mDelayLeft <= 0f && onCompleteDelay != null)
                onCompleteDelay(this);
        }

        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f)
                return;
            delta = -mDelayLeft;
            mDelayLeft = 0f;
            if (onCompleteDelay != null)
                onCompleteDelay(this);
        }

        mFactor += (duration > 0f) ? mDirection * delta / duration : mDirection;

        bool finished = false;
        if (style == Style.Loop)
        {
            if (mFactor > 1f || mFactor < 0f)
                mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 2f - mFactor;
                mDirection = -mDirection;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mDirection = -mDirection;
            }
            mFactor = Mathf.Clamp01(mFactor);
        }
        else if (mFactor >= 1f || mFactor <= 0f)
        {
            mFactor = Mathf.Clamp01(mFactor);
            finished = true;
        }

        OnUpdate(mFactor);

        if (finished)
        {
            enabled = false;
            if (onFinished != null)
                onFinished(this);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>Plays towards the end (forward) or back towards the start, beginning with the delay.</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        mStarted = false;
        enabled = true;
    }

    /// <summary>Puts the tween back at the start of its current direction and applies that value.</summary>
    public void Reset()
    {
        mStarted = false;
        mFactor = (mDirection < 0f) ? 1f : 0f;
        OnUpdate(mFactor);
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.alpha = Mathf.Lerp(from, to, factor);
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.color = Color.Lerp(from, to, factor);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}
