/*
 * Fades the music on this object's AudioSource to silence once FadeOutMusicChannel is called,
 * lowering musicVolume every frame until it reaches 0.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public float musicVolume = 1.0f;
    public float fadeOutDuration = 2.0f;

    private bool fadingOut;

    void Update()
    {
        if (fadingOut)
        {
            // Full volume reaches 0 in fadeOutDuration seconds.
            musicVolume = Mathf.MoveTowards(musicVolume, 0.0f, Time.deltaTime / fadeOutDuration);
            // Starting from 0.5, the fade takes half of fadeOutDuration.
            fadingOut = musicVolume > 0.0f;

            AudioSource music = GetComponent<AudioSource>();
            if (music != null)
            {
                music.volume = musicVolume;
            }
        }
    }

    public void FadeOutMusicChannel()
    {
        fadingOut = true;
    }
}
