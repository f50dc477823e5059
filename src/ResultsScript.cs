/*
 * Shows the results of the last race. Awake reads the finish time and the completion flag from
 * LapTimeManagerScript's statics, splits the time into digit indices, rates it in stars against a
 * fixed target time for the chosen track, and saves progress to PlayerPrefs. OnGUI then draws
 * those values as textures on every pass. Progress goes to HighestLevelPassed, which the level
 * select screen uses to unlock tracks, and to NumberOfStarsAtLevel plus the track number, which it
 * shows under each track. The two buttons either replay the chosen track by its scene name or
 * return to SelectLevel.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultsScript : MonoBehaviour {
  
	private float sw;
	private float sh;
	
	public Texture TextureBackgroundImage;
    public Texture TextureHeaderResultsImage;
	
	public GUIStyle StyleButtonBack;
	public GUIStyle StyleButtonAgain;
	
	public AudioSource ClickSoundAudioSource;
	public AudioSource ApplauseSoundAudioSource;
	
	bool LoadingScreenOn;
	public Texture TextureLoadingScreen;
	
	public List<Texture2D> ListOfNumberTextures = new List<Texture2D>();
	public Texture TextureRating;
	public Texture TextureRaceTime;
	public Texture TextureDeliveryResult;
	public Texture TextureMoneyEarned;
	public Texture TextureMoneyNow;
	
	/// <summary>
	/// Finish time in seconds, copied from LapTimeManagerScript.ResultsRaceTime in Awake.
	/// </summary>
	public float RaceTimeFloat = 0;
	int Minutes = 0;
	int Seconds = 0;
	int TensOfSeconds = 0;
	int OnesOfSeconds = 0;
	int OneTenthOfSeconds = 0;
	
	float FastestLapTimeFloat = 0;
	int Minutes2 = 0;
	int Seconds2 = 0;
	int TensOfSeconds2 = 0;
	int OnesOfSeconds2 = 0;
	int OneTenthOfSeconds2 = 0;
	
	int MaxMoneyFromRace;
	public int MoneyEarned;
	public int MoneyNow;
	
	public int NumberOfDigitsInMoneyEarned;
	public int [] ArrayOfDigitsInMoneyEarned;
	public int NumberOfDigitsInMoneyNow;
	public int [] ArrayOfDigitsInMoneyNow;
	
	public int RaceMode;
	
	/// <summary>
	/// Indexed by NumberOfStars, which ranges from 0 to 3, so four textures are needed.
	/// </summary>
	public List<Texture2D> ListOfRankingStarsTextures = new List<Texture2D>();
	public int NumberOfStars;
	
	public float FixedBestTimeForLevel;
	
	public int ChosenTrackNumber;
	
	/// <summary>
	/// Indexed by ResultIndex, which is 0 when the level was not completed and 1 when it was, so
	/// two textures are needed.
	/// </summary>
	public List<Texture2D> ListOfResultTextures = new List<Texture2D>();
	public int ResultIndex;
	
	void OnGUI () {
		
		sw = Screen.width;
        sh = Screen.height;
		
		// background
		GUI.DrawTexture(new Rect(0, 0, sw, sh), TextureBackgroundImage);
        GUI.DrawTexture(new Rect(sw * (0.325f), sh * (0), sw * 0.36f, sh * 0.17f), TextureHeaderResultsImage);
		
		// Row layout as screen fractions: the rating, time and result rows sit at 0.26, 0.34 and
		// 0.42 of the height, each 0.08 tall.
		float record_1_HeightRelative = 0.26f;
		float record_SizeHeightRelative = 0.08f;
		float record_1_RatingStarsSizeWidthRelative = 0.14f;
		float record_1_RatingStarsSizeHeightRelative = 0.07f;
		
		float record_2_HeightRelative = 0.34f;
		float record_3_HeightRelative = 0.42f;
		
		float number_HeightRelative = 0.3465f;
		float number_WidthRelative = 0.04f;
		float number_SizeHeightRelative = 0.07f;
		float number_SizeWidthRelative = 0.345f;
		
		// rating
		GUI.DrawTexture(new Rect(sw * 0.26f, sh * record_1_HeightRelative, sw * 0.4f, sh * record_SizeHeightRelative), TextureRating);
		GUI.DrawTexture(new Rect(sw * 0.55f, sh * 0.265f, sw * record_1_RatingStarsSizeWidthRelative, sh * record_1_RatingStarsSizeHeightRelative), ListOfRankingStarsTextures[NumberOfStars]);
		
		// lap time 
		GUI.DrawTexture(new Rect(sw * 0.26f, sh * record_2_HeightRelative, sw * 0.4f, sh * record_SizeHeightRelative), TextureRaceTime);
		
		// Digits 0–9 index their own textures and index 10 is the separator, so
		// ListOfNumberTextures needs 11 entries.
		GUI.DrawTexture(new Rect(sw * 0.55f, sh * number_HeightRelative, sw * number_WidthRelative, sh * number_SizeHeightRelative), ListOfNumberTextures[Minutes]);
		// Positions step by 0.019 of the width from 0.55, in the order minute, separator, tens,
		// ones, separator, tenths.
		GUI.DrawTexture(new Rect(sw * 0.569f, sh * number_HeightRelative, sw * number_WidthRelative, sh * number_SizeHeightRelative), ListOfNumberTextures[10]);
		GUI.DrawTexture(new Rect(sw * 0.588f, sh * number_HeightRelative, sw * number_WidthRelative, sh * number_SizeHeightRelative), ListOfNumberTextures[TensOfSeconds]);
		GUI.DrawTexture(new Rect(sw * 0.607f, sh * number_HeightRelative, sw * number_WidthRelative, sh * number_SizeHeightRelative), ListOfNumberTextures[OnesOfSeconds]);
		GUI.DrawTexture(new Rect(sw * 0.626f, sh * number_HeightRelative, sw * number_WidthRelative, sh * number_SizeHeightRelative), ListOfNumberTextures[10]);
		GUI.DrawTexture(new Rect(sw * 0.645f, sh * number_HeightRelative, sw * number_WidthRelative, sh * number_SizeHeightRelative), ListOfNumberTextures[OneTenthOfSeconds]);
		
		// delivery result
		GUI.DrawTexture(new Rect(sw * 0.26f, sh * record_3_HeightRelative, sw * 0.4f, sh * record_SizeHeightRelative), TextureDeliveryResult);
		GUI.DrawTexture(new Rect(sw * 0.546f, sh * 0.42f, sw * 0.4f, sh * 0.08f), ListOfResultTextures[ResultIndex]);
		
		// play again button
        float buttonWidthRelative = 0.15f;
		float buttonHeightRelative = 0.13f;
		
        if (GUI.Button(new Rect(sw * (0.22f), sh * (0.66f), sw * buttonWidthRelative, sh * buttonHeightRelative), string.Empty, StyleButtonAgain))
        {
			if ( PlayerPrefs.GetInt("SFX", 1) != 0 && (!ClickSoundAudioSource.isPlaying) ) 
				ClickSoundAudioSource.Play();
			
            // Only the replay path turns on the loading overlay.
            LoadingScreenOn = true;
			
			// Scene names match track numbers, so track 3 reloads the scene named "3";
			// SelectLevelScript loads levels the same way.
			Application.LoadLevel(ChosenTrackNumber.ToString());
		}
		
		// back button
		if (GUI.Button(new Rect(sw * (0.62f), sh * (0.66f), sw * buttonWidthRelative, sh * buttonHeightRelative), string.Empty, StyleButtonBack))
        {
			if ( PlayerPrefs.GetInt("SFX", 1) != 0 && (!ClickSoundAudioSource.isPlaying) ) 
				ClickSoundAudioSource.Play();
			
			AdMobAndroid.hideBanner(false);
			
			Application.LoadLevel("SelectLevel");
		}
		
		// loading screen
		if (LoadingScreenOn)
        {
            // Drawn after the buttons and centred at the texture's own pixel size, not scaled to
            // the screen.
            GUI.depth = -10;
            GUI.Box(new Rect((Screen.width - TextureLoadingScreen.width) / 2, (Screen.height - TextureLoadingScreen.height) / 2, TextureLoadingScreen.width, TextureLoadingScreen.height), TextureLoadingScreen);
        }
		
		// Cleared on any pass where no load is running, so the overlay shows only during a load.
		if (!Application.isLoadingLevel)
			LoadingScreenOn = false;
	}
	
	
    // Use this for initialization
    void Awake () {
		
		AdMobAndroid.hideBanner(false);

        // Fades in menu music that is already playing below its maximum, or starts stopped music
        // at volume 0 and fades it in.
        if ((PlayerPrefs.GetInt("MusicOn", 1) != 0) && (JukeboxScript.instance != null) )
        {
            if (JukeboxScript.instance.AudioSourceMenuBackgroundMusic.isPlaying == true)
            {
                float currentMaxBackgroundMusicVolume = JukeboxScript.instance.MaxBackgroundMusicVolume;

                if (JukeboxScript.instance.AudioSourceMenuBackgroundMusic.volume < currentMaxBackgroundMusicVolume)
                    StartCoroutine(JukeboxScript.instance.FadeMenuBackgroundMusicIn());
            }

            if (!JukeboxScript.instance.AudioSourceMenuBackgroundMusic.isPlaying)
            {
                JukeboxScript.instance.Play();
                JukeboxScript.instance.AudioSourceMenuBackgroundMusic.volume = 0;
                StartCoroutine(JukeboxScript.instance.FadeMenuBackgroundMusicIn());
            }
        }
		
		// Applause plays once on entering the screen when SFX is not 0.
		if (PlayerPrefs.GetInt("SFX", 1) != 0)
			ApplauseSoundAudioSource.Play();
		
		// setting best time for current level
		ChosenTrackNumber = PlayerPrefs.GetInt("ChosenTrack",0);
				
		// Target time in seconds for the star rating; tracks 0 to 16 each have their own value,
		// any other track number falls back to 30, and ChosenTrack defaults to 0.
		if (ChosenTrackNumber == 0)
			FixedBestTimeForLevel = 12; 
		else if (ChosenTrackNumber == 1)
			FixedBestTimeForLevel = 22;
		else if (ChosenTrackNumber == 2)
			FixedBestTimeForLevel = 12; 
		else if (ChosenTrackNumber == 3)
			FixedBestTimeForLevel = 12; 
		else if (ChosenTrackNumber == 4)
			FixedBestTimeForLevel = 40; 
		else if (ChosenTrackNumber == 5)
			FixedBestTimeForLevel = 22; 
		else if (ChosenTrackNumber == 6)
			FixedBestTimeForLevel = 30; 
		else if (ChosenTrackNumber == 7)
			FixedBestTimeForLevel = 20; 
		else if (ChosenTrackNumber == 8)
			FixedBestTimeForLevel = 28; 
		else if (ChosenTrackNumber == 9)
			FixedBestTimeForLevel = 25; 
		else if (ChosenTrackNumber == 10)
			FixedBestTimeForLevel = 35; 
		else if (ChosenTrackNumber == 11)
			FixedBestTimeForLevel = 22; 
		else if (ChosenTrackNumber == 12)
			FixedBestTimeForLevel = 35; 
		else if (ChosenTrackNumber == 13)
			FixedBestTimeForLevel = 25; 
		else if (ChosenTrackNumber == 14)
			FixedBestTimeForLevel = 40; 
		else if (ChosenTrackNumber == 15)
			FixedBestTimeForLevel = 50; 
		else if (ChosenTrackNumber == 16)
			FixedBestTimeForLevel = 55; 
		else 
			FixedBestTimeForLevel = 30; 
		
		MaxMoneyFromRace = 1500;
		
		RaceTimeFloat = LapTimeManagerScript.ResultsRaceTime;
		
		// Worked example for 83.47 s: Minutes is 1 and Seconds 23, so TensOfSeconds is 2 and
		// OnesOfSeconds 3; (int)834.7 = 834 gives a tenths digit of 4, shown as 1:23.4.
		Minutes = (int) (RaceTimeFloat / 60);
		Seconds = (int) (RaceTimeFloat % 60);
		TensOfSeconds = Seconds / 10;
		OnesOfSeconds = Seconds % 10;
		// Tenths come from the whole time multiplied by ten, keeping only the last digit.
		OneTenthOfSeconds = (int) (RaceTimeFloat * 10);
		OneTenthOfSeconds = OneTenthOfSeconds % 10;
		// There is one minute digit, so ten minutes or more shows as 9:59.9.
		if (Minutes > 9)
		{
			Minutes = 9;
			TensOfSeconds = 5;
			OnesOfSeconds = 9;
			OneTenthOfSeconds = 9;
		}
		
		// An incomplete race gets no stars and result 0 and saves nothing, since 0 stars never
		// beats a stored count.
		if (!LapTimeManagerScript.LevelCompleted)
		{
			NumberOfStars = 0;
			ResultIndex = 0;
		}
		// rating
		else if (RaceTimeFloat <= FixedBestTimeForLevel) // 3 stars
		{
			// Example for track 1, whose target is 22 s: 20 s gives 3 stars, 30 s gives 2 because
			// it is within 33 s, and 34 s gives 1.
			NumberOfStars = 3;
			ResultIndex = 1;
			
			// Any completed run, whatever its rating, raises HighestLevelPassed to this track if
			// the track number is higher; -1 means no track has been passed. The level select
			// screen opens tracks up to one past this value.
			int HighestLevelPassed = PlayerPrefs.GetInt("HighestLevelPassed",-1);
			
			if (ChosenTrackNumber > HighestLevelPassed) 
				PlayerPrefs.SetInt("HighestLevelPassed", ChosenTrackNumber);
		}
		else if (RaceTimeFloat <= (FixedBestTimeForLevel * 1.5f)) // 2 stars
		{
			NumberOfStars = 2;
			ResultIndex = 1;
			int HighestLevelPassed = PlayerPrefs.GetInt("HighestLevelPassed",-1);
			
			if (ChosenTrackNumber > HighestLevelPassed) 
				PlayerPrefs.SetInt("HighestLevelPassed", ChosenTrackNumber);
		}
		else if (RaceTimeFloat > (FixedBestTimeForLevel * 1.5f)) // 1 star
		{
			// Catches every completed time slower than 1.5 times the target.
			NumberOfStars = 1;
			ResultIndex = 1;
			int HighestLevelPassed = PlayerPrefs.GetInt("HighestLevelPassed",-1);
			
			if (ChosenTrackNumber > HighestLevelPassed) 
				PlayerPrefs.SetInt("HighestLevelPassed", ChosenTrackNumber);
		}
		
		// Stored stars only go up, so a slower replay keeps the best rating earned.
		int NumberOfStarsAtCurrentLevel = PlayerPrefs.GetInt("NumberOfStarsAtLevel" + ChosenTrackNumber,0);
		
		if(NumberOfStars > NumberOfStarsAtCurrentLevel)
		{
			PlayerPrefs.SetInt("NumberOfStarsAtLevel" + ChosenTrackNumber, NumberOfStars);
		}
		
		RaceMode = PlayerPrefs.GetInt("RaceMode", 0);
	}
}
