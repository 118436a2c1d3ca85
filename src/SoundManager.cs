/*
 * Keeps one sound player alive across scene loads, holding the first AudioSource as looping music
 * and the second as one-shot effects. Channel volumes are multiplied by the master volume. Menu
 * and game music come from the normal or kpop lists and only restart when the clip changes.
 * ChangeMusicPitch slides the pitch over one second, and each music switch stops that slide and
 * resets the pitch to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public List<AudioClip> musics;
    public List<AudioClip> kpopMusics;
    public List<AudioClip> sfxs;

    public AudioSource BGM;
    public AudioSource SFX;

    private static SoundManager instance;

    public bool kpopmode;

    public enum AudioChannel
    {
        Master, Music, SFX
    };

    private float masterVolume = 1;
    private float musicVolume = 1;
    private float sfxVolume = 1;

    private void Awake()
    {
        // The object survives scene loads, and a duplicate created when a scene with its own copy
        // loads is destroyed.
        DontDestroyOnLoad(gameObject);

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // At least two AudioSource components are needed, and their order decides which one plays
        // music and which plays effects.
        AudioSource[] sources = GetComponents<AudioSource>();
        BGM = sources[0];
        SFX = sources[1];

        BGM.loop = true;
        SFX.loop = false;
    }

    public static SoundManager GetInstance()
    {
        return instance;
    }

    public void UpdateVolume(float value, AudioChannel channel)
    {
        switch (channel)
        {
            case AudioChannel.Master:
                masterVolume = value;
                break;
            case AudioChannel.Music:
                musicVolume = value;
                break;
            case AudioChannel.SFX:
                sfxVolume = value;
                break;
        }

        // Example: master 0.5 and music 0.8 give a music volume of 0.4.
        BGM.volume = musicVolume * masterVolume;
        SFX.volume = sfxVolume * masterVolume;
    }

    public void ChangeMusicPitch(float value)
    {
        StartCoroutine(ProgressivePitch(value));
    }

    IEnumerator ProgressivePitch(float value)
    {
        float setPitch = BGM.pitch;
        float time = 1f;
        float timer = 0;
        while (timer < time)
        {
            // timer / time goes from 0 to 1 over one second, and the final assignment lands on the
            // exact target.
            BGM.pitch = Mathf.Lerp(setPitch, value, timer / time);
            timer += Time.deltaTime;
            yield return 0;
        }
        BGM.pitch = value;
    }

    public void PlayMusicMenu()
    {
        // This stops any pitch slide still running, such as the game over one, before the pitch
        // goes back to 1.
        StopAllCoroutines();
        BGM.pitch = 1;
        if (kpopmode)
        {
            // The music is not restarted if the same clip is already loaded.
            if (BGM.clip != kpopMusics[0])
            {
                print("playing kpop menu music");
                BGM.clip = kpopMusics[0];
                BGM.Play();
            }
        }
        else if (BGM.clip != musics[0])
        {
            print("playing menu music");
            BGM.clip = musics[0];
            BGM.Play();
        }
    }

    public void PlayMusicGame()
    {
        StopAllCoroutines();
        BGM.pitch = 1;
        if (kpopmode)
        {
            if (BGM.clip != kpopMusics[1])
            {
                print("playing kpop game music");
                BGM.clip = kpopMusics[1];
                BGM.Play();
            }
        }
        else if (BGM.clip != musics[1])
        {
            print("playing game music");
            BGM.clip = musics[1];
            BGM.Play();
        }
    }

    public void PlayBossDamage()
    {
        // All effects share one source, so a new effect replaces the clip and cuts off the one
        // playing.
        SFX.clip = sfxs[0];
        SFX.Play();
    }

    public void PlayButtonClick()
    {
        SFX.clip = sfxs[1];
        SFX.Play();
    }

    public void PlayBoomEffect()
    {
        SFX.clip = sfxs[2];
        SFX.Play();
    }
}
