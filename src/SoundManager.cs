/*
 * Plays named clips through one AudioSource; Awake sets the static instance and indexes the clips
 * by name, which Play looks up.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource audioSource;
    public List<AudioClip> clips;

    private Dictionary<string, AudioClip> clipList = new Dictionary<string, AudioClip>();
    
    void Awake()
    {
        instance = this;
        foreach (var c in clips)
        {  
            // Two clips with the same name make Add throw.
            clipList.Add(c.name, c);
        }  
    }
	
    public void Play(string sound)
    {   
        // Unknown names are silently ignored.
        if(clipList.ContainsKey(sound))
        {
            audioSource.PlayOneShot(clipList[sound]);
        }
    }
}
