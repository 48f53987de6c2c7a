/*
 * Keeps the audio settings as plain fields, with the current music name and the set of sound names
 * marked as playing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music and sound switches and volumes, and what is playing by name.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public static AudioPlayer instance;

    public bool musicOn = true;
    public bool soundOn = true;
    public float musicVolume = 1f;
    public float soundVolume = 1f;
    public string curMusic;
    public HashSet<string> playingSounds = new HashSet<string>();

    private void Awake()
    {
        // The first instance to wake becomes the shared one, and later ones leave it as it is.
        if (instance == null)
        {
            instance = this;
        }
    }

    public void updateMusicState(bool on)
    {
        musicOn = on;
    }

    public void updateSoundState(bool on)
    {
        soundOn = on;
        // Turning sounds off forgets every sound marked as playing, and playSound adds none while
        // they are off.
        if (!on)
        {
            playingSounds.Clear();
        }
    }

    public void setMusicVolume(float vol)
    {
        musicVolume = vol;
    }

    public void setSoundVolume(float vol)
    {
        soundVolume = vol;
    }

    public void playMusic(string musicName)
    {
        curMusic = musicName;
    }

    public void playSound(string soundName)
    {
        if (soundOn)
        {
            // The set keeps one entry for a name played twice, so a single stopSound removes it.
            playingSounds.Add(soundName);
        }
    }

    public void stopSound(string soundName)
    {
        playingSounds.Remove(soundName);
    }
}
