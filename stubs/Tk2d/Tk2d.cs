// Stand-in for 2D Toolkit 2.x: sprites (only their tint is kept), sprite animation libraries
// and clips (found by name), and the animator. There are no frames to show, so a clip that is
// played completes at the next frame: Playing turns false and AnimationCompleted is called.
using System;
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
    Color mColor = Color.white;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSpriteAnimationClip
{
    public string name;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    tk2dSpriteAnimation mLibrary;
    int mDefaultClipId = 0;
    float mClipFps = 30f;
    tk2dSpriteAnimationClip mCurrentClip;
    int mFrame = 0;
    bool mPlaying = false;
    bool mPaused = false;
    int mPlayFrameCount = 0;

    public tk2dSpriteAnimation Library
    {
        get { return mLibrary; }
        set { mLibrary = value; }
    }

    public int DefaultClipId
    {
        get { return mDefaultClipId; }
        set { mDefaultClipId = value; }
    }

    public float ClipFps
    {
        get { return mClipFps; }
        set { mClipFps = value; }
    }

    public bool Playing
    {
        get { return mPlaying; }
    }

    public bool IsPlaying(string name)
    {
        return mPlaying && mCurrentClip != null && mCurrentClip.name == name;
    }

    /// <summary>Plays the clip last played, else the library's default clip.</summary>
    public void Play()
    {
        PlayFromFrame(0);
    }

    public void Play(string name)
    {
        PlayFromFrame(name, 0);
    }

    public void PlayFromFrame(int frame)
    {
        tk2dSpriteAnimationClip clip = mCurrentClip;
        if (clip == null && mLibrary != null && mDefaultClipId >= 0 && mDefaultClipId < mLibrary.clips.Length)
            clip = mLibrary.clips[mDefaultClipId];
        if (clip == null)
            clip = new tk2dSpriteAnimationClip();
        Begin(clip, frame);
    }

    /// <summary>Plays the library's clip with this name; without one, a clip that only has the name.</summary>
    public void PlayFromFrame(string name, int frame)
    {
        tk2dSpriteAnimationClip clip = null;
        if (mLibrary != null)
            clip = Array.Find(mLibrary.clips, c => c != null && c.name == name);
        if (clip == null)
            clip = new tk2dSpriteAnimationClip { name = name };
        Begin(clip, frame);
    }

    void Begin(tk2dSpriteAnimationClip clip, int frame)
    {
        mCurrentClip = clip;
        mFrame = frame;
        mPlaying = true;
        mPaused = false;
        mPlayFrameCount = Time.frameCount;
    }

    public void Stop()
    {
        mPlaying = false;
    }

    public void Pause()
    {
        mPaused = true;
    }

    public void Resume()
    {
        mPaused = false;
    }

    public void SetFrame(int frame)
    {
        mFrame = frame;
    }

    void Update()
    {
        if (!mPlaying || mPaused || Time.frameCount <= mPlayFrameCount)
            return;
        mPlaying = false;
        if (AnimationCompleted != null)
            AnimationCompleted(this, mCurrentClip);
    }
}
