// Stand-in for NGUI 2.6's IgnoreTimeScale: base class of the tweens, springs and drag helpers.
// It measures the real time between calls, which the game itself never reads.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
    float mRealTime;
    float mRealTimeDelta;

    public float realTimeDelta { get { return mRealTimeDelta; } }

    protected float UpdateRealTimeDelta()
    {
        float now = Time.realtimeSinceStartup;
        mRealTimeDelta = (mRealTime == 0f) ? 0f : Mathf.Max(0f, now - mRealTime);
        mRealTime = now;
        return mRealTimeDelta;
    }
}
