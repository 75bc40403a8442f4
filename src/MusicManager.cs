using UnityEngine;
using Zenrilin.Support;

/// <summary>
/// The shared music player: one object that lives across scenes and plays the global background
/// music and one-shot sounds. Scenes with their own music (the raid) turn it off with SetBGM.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public AudioClip bgm;

    private static MusicManager instance;
    private AudioSource audioSource;

    void Awake()
    {
        // Only the first instance is kept; a copy in a later scene removes itself.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.clip = bgm;
        audioSource.loop = true;

        SetBGM(Constant.Configuration(Constant.Config.BGM));
    }

    /// <summary>
    /// Starts the background music (if it is not already playing) or stops it.
    /// </summary>
    public static void SetBGM(bool on)
    {
        if (instance == null)
            return;

        if (!on)
        {
            instance.audioSource.Stop();
        }
        else if (!instance.audioSource.isPlaying)
        {
            instance.audioSource.Play();
        }
    }

    /// <summary>
    /// Plays an effect once over the music, unless sound effects are turned off.
    /// </summary>
    public static void PlaySoundOneShot(AudioClip clip)
    {
        if (instance == null || !Constant.Configuration(Constant.Config.SFX))
            return;

        instance.audioSource.PlayOneShot(clip);
    }
}
