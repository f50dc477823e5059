/*
 * Draws a menu screen with Unity's immediate-mode GUI and repaints all of it in OnGUI on every
 * pass. Three buttons load the SelectLevel, Options or Main scenes. A side panel cycles through a
 * list of promo images, and clicking it opens the address at the same index. Two coroutines drive
 * the panel; each sets its own flag when it starts and clears it when it ends, so OnGUI, which
 * checks the flag on every pass, restarts it only after the previous run has finished. Awake may
 * show an interstitial, fills the address list, and starts or fades in the menu music.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreSelectLevelScript : MonoBehaviour {

	private float sw;
    private float sh;
	
	public Texture TextureBackgroundImage;
	public Texture TextureCarImage;
	public Texture TextureGameNameImage;
	
	public GUIStyle StyleButtonLevels;
	public GUIStyle StyleButtonOptions;
	public GUIStyle StyleButtonBack;
	
	public AudioSource ClickSoundAudioSource;
	bool LoadingScreenOn;
    public Texture TextureLoadingScreen;
	
	bool ShowMyAd = true;
	public GUIStyle StyleButtonEmpty;
	public Texture TextureAdHeaderImage;
	public bool CalledJiggleMyAd;
	float RotationAngle;
	 
	/// <summary>
	/// Must hold an image for every index MyAdIndex can take; ListOfMyGameAddresses is read with
	/// the same index, so its entries must line up with these images.
	/// </summary>
	public List<Texture> ListOfMyAdImages = new List<Texture>();
	public List<string> ListOfMyGameAddresses = new List<string>();
	 
	public bool CalledGetMyAdIndex;
	public bool CalledGetMyAdIndexFirstTime;
	public int MyAdIndex;
	public int myAdChangingFrequency = 4;
	
	void OnGUI () {

		// Sizes are recomputed from the screen on every pass, so every rect below is a fraction of
		// the current width or height.
		sw = Screen.width;
        sh = Screen.height;
		
		// background 
		GUI.DrawTexture(new Rect(0, 0, sw, sh), TextureBackgroundImage);
		GUI.DrawTexture(new Rect(sw*0.07f, sh*0.01f, sw*0.45f, sh*0.4f), TextureGameNameImage);
		GUI.DrawTexture(new Rect(sw*0.16f, sh*0.2f, sw*0.425f, sh*0.74f), TextureCarImage);
		
		
 		// level button
        float buttonWidthRelative = 0.15f;
		float buttonHeightRelative = 0.13f;
		float buttonOffsetValue = 0.575f;
		
        if (GUI.Button(new Rect(sw * buttonOffsetValue, sh * (0.31f), sw * buttonWidthRelative, sh * buttonHeightRelative), string.Empty, StyleButtonLevels))
        {
			
			// SFX defaults to 1, so clicks play unless a 0 is stored; a click that is already
			// playing is not restarted.
			if ( PlayerPrefs.GetInt("SFX", 1) != 0 && (!ClickSoundAudioSource.isPlaying) ) 
				ClickSoundAudioSource.Play();
			
			// Set before the load so the loading overlay further down can be drawn during it.
			LoadingScreenOn = true;
			
			Application.LoadLevel("SelectLevel");
		}
		
			// options button
        if (GUI.Button(new Rect(sw * buttonOffsetValue, sh * (0.43f), sw * buttonWidthRelative, sh * buttonHeightRelative), string.Empty, StyleButtonOptions))
        {
			if ( PlayerPrefs.GetInt("SFX", 1) != 0 && (!ClickSoundAudioSource.isPlaying) ) 
				ClickSoundAudioSource.Play();
			
			Application.LoadLevel("Options");
		}
		
		// back button
		if (GUI.Button(new Rect(sw * buttonOffsetValue, sh * (0.55f), sw * buttonWidthRelative, sh * buttonHeightRelative), string.Empty, StyleButtonBack))
        {
			if ( PlayerPrefs.GetInt("SFX", 1) != 0 && (!ClickSoundAudioSource.isPlaying) ) 
				ClickSoundAudioSource.Play();
			
			Application.LoadLevel("Main");
		}
		
		// loading screen
		if (LoadingScreenOn)
        {
            GUI.depth = -10;
            GUI.Box(new Rect((Screen.width - TextureLoadingScreen.width) / 2, (Screen.height - TextureLoadingScreen.height) / 2, TextureLoadingScreen.width, TextureLoadingScreen.height), TextureLoadingScreen);
        }
		
		// Cleared on any pass where no level is loading, so the overlay only lasts while a load is
		// in progress.
		if (!Application.isLoadingLevel)
			LoadingScreenOn = false;
		
		 if (ShowMyAd)  
		 {   
	        float adOffsetXRelative = 0.75f;
			float adOffsetYRelative = 0.25f;
			float buttonWidthAdRelative = 0.12f;
			float buttonHeightAdRelative = 0.21f;
			GUI.DrawTexture(new Rect(sw * (adOffsetXRelative - 0.02f), sh * (adOffsetYRelative - 0.13f), sw * 0.16f, sh * 0.14f), TextureAdHeaderImage);
			
			// Starts an index coroutine only when none is running, giving one ad change every
			// myAdChangingFrequency seconds.
			if (!CalledGetMyAdIndex)
				StartCoroutine(GetMyAdIndex());
			
	        if (GUI.Button(new Rect(sw * adOffsetXRelative, sh * (adOffsetYRelative ), sw * buttonWidthAdRelative, sh * buttonHeightAdRelative), string.Empty, StyleButtonEmpty))
	        {
				Application.OpenURL(ListOfMyGameAddresses[MyAdIndex]);
			}
			
			// Centre of the ad button, used as the rotation pivot so the image jiggles in place.
			Vector2 PivotPoint = new Vector2(sw * adOffsetXRelative + ( (sw * buttonWidthAdRelative) / 2.0f ), sh * adOffsetYRelative + ( ( sh * buttonHeightAdRelative) / 2.0f )  );
			
			if (!CalledJiggleMyAd)
				StartCoroutine(JiggleMyAd());
			
			// Rotates the GUI matrix for what is drawn next; the button above was already placed
			// unrotated, so only the image tilts.
			GUIUtility.RotateAroundPivot(RotationAngle, PivotPoint);
			GUI.DrawTexture(new Rect(sw * adOffsetXRelative, sh * (adOffsetYRelative ), sw * buttonWidthAdRelative, sh * buttonHeightAdRelative), ListOfMyAdImages[MyAdIndex]);
		 }
	}
	
	IEnumerator GetMyAdIndex()
    {
        CalledGetMyAdIndex = true;
        if (!CalledGetMyAdIndexFirstTime)
        {
            CalledGetMyAdIndexFirstTime = true;
            // Random.Range with ints excludes the upper bound, so with 3 images the start is 0, 1
            // or 2.
            MyAdIndex = Random.Range(0, ListOfMyAdImages.Count);
        }
        else
        {
            // Wraps after the last image: with 3 images and index 2, the next run sets 0.
            MyAdIndex++;
            if(MyAdIndex > ListOfMyAdImages.Count - 1)
                MyAdIndex = 0;
        }

        // The flag stays set during this wait, which keeps OnGUI from starting another run.
        yield return new WaitForSeconds(myAdChangingFrequency);
        CalledGetMyAdIndex = false;
    }
	
	/// <summary>
	/// One cycle holds the angle at 0 for 0.625 s. It then flips between +1.7 and -1.7 degrees
	/// every 0.125 s and ends tilted at +1.7 until OnGUI starts the next cycle, which resets it to
	/// 0.
	/// </summary>
	IEnumerator JiggleMyAd()
    {
		float rotationValue = 1.7f;
		float yieldTime = 0.125f;
		
		CalledJiggleMyAd = true;

		RotationAngle = 0;
		yield return new WaitForSeconds( yieldTime * 5 );
        RotationAngle = rotationValue;
		yield return new WaitForSeconds( yieldTime * 1);
		RotationAngle = -rotationValue;
		yield return new WaitForSeconds( yieldTime * 1);
		RotationAngle = rotationValue;
		yield return new WaitForSeconds( yieldTime * 1);
		RotationAngle = -rotationValue;
		yield return new WaitForSeconds( yieldTime * 1);
		RotationAngle = rotationValue;
		 
		CalledJiggleMyAd = false;
    }
	
	// Use this for initialization
	void Awake () {
		// The static flag is set before the display call, so the interstitial shows at most once
		// while that flag stays true.
		if(MainScript.ShowInterstitialAfterPlayIsPressed && (!MainScript.InterstitialShownAfterPlayIsPressed) )
		{
			MainScript.InterstitialShownAfterPlayIsPressed = true;
			AdMobAndroid.displayInterstital();
		}
		
		ListOfMyGameAddresses.Add("market://details?id=com.telnevo.laneracer3d");
		ListOfMyGameAddresses.Add("market://details?id=com.telnevo.truckdelivery3d");
		ListOfMyGameAddresses.Add("market://details?id=com.telnevo.motorcyclechallenge");

        // Music is handled only if MusicOn is not 0 (the default is 1) and a JukeboxScript
        // instance exists.
        if ((PlayerPrefs.GetInt("MusicOn", 1) != 0) && (JukeboxScript.instance != null) )
        {
            if (JukeboxScript.instance.AudioSourceMenuBackgroundMusic.isPlaying == true)
            {
                float currentMaxBackgroundMusicVolume = JukeboxScript.instance.MaxBackgroundMusicVolume;

                // Already playing but below its maximum volume: fade it the rest of the way in.
                if (JukeboxScript.instance.AudioSourceMenuBackgroundMusic.volume < currentMaxBackgroundMusicVolume)
                    StartCoroutine(JukeboxScript.instance.FadeMenuBackgroundMusicIn());
            }

            // Not playing: start it at volume 0 and fade in, so it rises from silence.
            if (!JukeboxScript.instance.AudioSourceMenuBackgroundMusic.isPlaying)
            {
                JukeboxScript.instance.Play();
                JukeboxScript.instance.AudioSourceMenuBackgroundMusic.volume = 0;
                StartCoroutine(JukeboxScript.instance.FadeMenuBackgroundMusicIn());
            }
        }
	}
}
