using UnityEngine;
using System.Collections;

/// <summary>
/// Menu background music that outlives scene loads; the menus start it and fade it in.
/// </summary>
public class JukeboxScript : MonoBehaviour {
	
	public static JukeboxScript instance;
	
	public AudioSource AudioSourceMenuBackgroundMusic;
	public float MaxBackgroundMusicVolume = 1;
	
	// Use this for initialization
	void Awake () {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	public void Play () {
		AudioSourceMenuBackgroundMusic.Play();
	}
	
	/// <summary>
	/// Raises the volume from where it is to MaxBackgroundMusicVolume over at most fadeTime seconds.
	/// </summary>
	public IEnumerator FadeMenuBackgroundMusicIn () {
		float fadeTime = 2.0f;
		
		while (AudioSourceMenuBackgroundMusic.volume < MaxBackgroundMusicVolume)
		{
			AudioSourceMenuBackgroundMusic.volume += MaxBackgroundMusicVolume * Time.deltaTime / fadeTime;
			if (AudioSourceMenuBackgroundMusic.volume > MaxBackgroundMusicVolume)
				AudioSourceMenuBackgroundMusic.volume = MaxBackgroundMusicVolume;
			yield return null;
		}
	}
}
