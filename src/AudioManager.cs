using ElbeLor.Pelnoro.Core;
using UnityEngine;

/// <summary>
/// Plays the sound effects and the background music (clips from Resources/Audio) through two
/// sources. Carried by the prefab Prefabs/Common/AudioManager.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private AudioSource effectSource;
    private AudioSource musicSource;

    static AudioManager instance = null;
    public static AudioManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        effectSource = gameObject.AddComponent<AudioSource>();
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
        // The prefab is made in InitGame.AsyncLoad, after the user data is loaded, so the saved
        // switches apply before anything plays.
        SetAudioEffectMute(!UserData.Instance.GetService().SoundEnabled);
        SetAudioMusicMute(!UserData.Instance.GetService().MusicEnabled);
    }

    public void PlayAudioEffect(string name)
    {
        effectSource.PlayOneShot(Resources.Load<AudioClip>("Audio/" + name));
    }

    public void PlayAudioMusic(string name)
    {
        musicSource.clip = Resources.Load<AudioClip>("Audio/" + name);
        musicSource.Play();
    }

    public void SetAudioEffectMute(bool mute)
    {
        effectSource.mute = mute;
    }

    public void SetAudioMusicMute(bool mute)
    {
        musicSource.mute = mute;
    }
}
