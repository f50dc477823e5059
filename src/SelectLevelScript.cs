/*
 * Draws a level grid with Unity's immediate-mode GUI and starts the level the player picks. Each
 * cell shows a level image with its saved star count beneath it. A click stores ChosenTrack and
 * loads that level's scene, but only for level 0 or for levels up to one past HighestLevelPassed,
 * the values the results screen writes. Awake counts visits in PlayerPrefs and reads each level's
 * stars. OnGUI uses that count to pop up a rating window every RatePoppingFrequency visits until
 * the player presses Rate.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectLevelScript : MonoBehaviour 
{
	private float sw;
    private float sh;
	
	public Texture TextureBackgroundImage;
    public Texture TextureSelectLevelImage;
	public GUIStyle MenuButtonLevelStyle;
	public GUIStyle MenuButtonBackStyle;
	 
	/// <summary>
	/// A grid of 4 rows by 5 columns, so one slide holds 20 levels.
	/// </summary>
	int Rows = 4;
	int Cols = 5;
	int HowManyLevelImagesInOneSlide;
	int HowManySlides;
	/// <summary>
	/// Shifts level numbers by whole slides of HowManyLevelImagesInOneSlide; Awake sets it to 0.
	/// </summary>
	int SlideNumberShown = 0;
	int AmountOfLevels;
	
	public AudioSource ClickSoundAudioSource;
	bool LoadingScreenOn;
    public Texture TextureLoadingScreen;
	
	public List<Texture> ListOfLevelImages =  new List<Texture>();
	public List<Texture> ListOfRatingStarsTextures =  new List<Texture>();
	public int NumberOfStars;
	public List<int> ListOfNumberOfRatingStarsForLevel = new List<int>();
	
	public bool RateNotNowButtonIsPressed = false;
	public Rect RateWindowRect;
	public GUISkin SkinRateWindow;
	
	public GUIStyle StyleButtonRateInPopUpMenu;
	public GUIStyle StyleButtonNotNowInPopUpMenu;
	
	void OnGUI () {
		
		sw = Screen.width;
        sh = Screen.height;
		
	// background
		GUI.DrawTexture(new Rect(0, 0, sw, sh), TextureBackgroundImage);
        GUI.DrawTexture(new Rect(sw * (0.325f), sh * (0), sw * 0.36f, sh * 0.17f), TextureSelectLevelImage);
		
		for(int i = 0; i < Rows; i++)
		{
			for(int j = 0; j < Cols; j++)
			{
				// Example: row 2, column 1 on slide 0 gives 2*5+1 = 11. With 17 levels the last
				// row stops at level 17, so it shows only levels 15 and 16.
				int levelNumber = i * Cols + j + SlideNumberShown*HowManyLevelImagesInOneSlide;
				
				// Break leaves only the column loop; the row loop still runs, and any later row
				// stops at once.
				if(levelNumber >= AmountOfLevels)
					break;
				
				 // level button
				float buttonWidthRelative = 0.08f;
				float buttonHeightRelative = 0.13f;
				float buttonOffsetValueHorizontal = 0.11f;
				float buttonOffsetValueVertical = 0.15f;
				float firstRowButtonsOffsetYRelative = 0.2f;
				float levelButtonsSpaceRelative = (firstRowButtonsOffsetYRelative + 0.09f);
				
				// The default of -1 means no level has been passed yet.
				int HighestLevelPassed = PlayerPrefs.GetInt("HighestLevelPassed", -1);
				
				Rect LevelButtonRect = new Rect(sw * (0.24f) + sw * buttonOffsetValueHorizontal * j, sh * firstRowButtonsOffsetYRelative + sh * buttonOffsetValueVertical * i, sw * buttonWidthRelative, sh * buttonHeightRelative);
				GUI.DrawTexture(LevelButtonRect, ListOfLevelImages[levelNumber]);
				
				
				Rect RatingStarsRect = new Rect(sw * 0.235f + sw * buttonOffsetValueHorizontal * j, sh * levelButtonsSpaceRelative + sh * buttonOffsetValueVertical * i, sw * 0.09f, sh * 0.05f);
				// The stored star count (0 to 3) picks the texture, so ListOfRatingStarsTextures
				// needs four entries.
				GUI.DrawTexture(RatingStarsRect, ListOfRatingStarsTextures[ListOfNumberOfRatingStarsForLevel[levelNumber]]);

				// The button reuses the image rect, so clicks land on the drawn level image.
				if (GUI.Button(LevelButtonRect, string.Empty, MenuButtonLevelStyle))
				{
					// Locked levels ignore clicks. With no level passed only level 0 opens; with
					// HighestLevelPassed at 4, levels 0 to 5 open.
					if (HighestLevelPassed == -1)
					{
						if (levelNumber == 0)
						{
							PlayerPrefs.SetInt("ChosenTrack",levelNumber);
							LoadingScreenOn = true;
							// Scene names are level numbers; F0 on an int gives plain digits, for
							// example "3".
							Application.LoadLevel(levelNumber.ToString("F0"));
						}
						
					}
					else if (levelNumber <= (HighestLevelPassed + 1))
					{
						PlayerPrefs.SetInt("ChosenTrack",levelNumber);
						LoadingScreenOn = true;
						Application.LoadLevel(levelNumber.ToString("F0"));
					}
				}
			}
		}
			
		// back button
		float backButtonwidthRelative = 0.16f;
		float backButtonheightRelative = 0.14f;
		float backButtonOffsetHorizontal = 0.82f;
		float backButtonOffsetVertical = 0.7f;
		
		if (GUI.Button(new Rect(sw * backButtonOffsetHorizontal, sh * backButtonOffsetVertical, sw * backButtonwidthRelative, sh * backButtonheightRelative), string.Empty, MenuButtonBackStyle))
        {
			LoadingScreenOn = true;
			Application.LoadLevel("PreSelectLevel");
		}
		
		
		// The window needs AskToRate, no Not Now press on this visit, Rate never pressed, and a
		// visit count that is a multiple of RatePoppingFrequency; with a frequency of 3 it shows
		// on visits 3, 6 and 9.
		if (MainScript.AskToRate && !RateNotNowButtonIsPressed && (PlayerPrefs.GetInt("RateButtonIsPressed", 0) == 0) && ((PlayerPrefs.GetInt("RateMenuShownCounter", 0) % MainScript.RatePoppingFrequency) == 0))
		{
			// A count of 0 is a multiple of any frequency, so it is excluded here.
			if (PlayerPrefs.GetInt("RateMenuShownCounter", 0) == 0 )
			{
				// never
			}
			else
			{
				// Rebuilt on every pass, 0.4 of the screen wide and starting 0.21 of the width
				// left of centre; on an 800 px wide screen it spans 232 to 552.
				RateWindowRect = new Rect(sw/2 - sw*0.21f, sh/2-sh*0.3f, sw*0.4f, sh*0.58f);
				RateWindowRect = GUI.Window(0, RateWindowRect, windowId => DrawRateWindow(), string.Empty, SkinRateWindow.window);	
			}
		}
		
		// loading screen
		if (LoadingScreenOn)
        {
            GUI.depth = -10;
            GUI.Box(new Rect((Screen.width - TextureLoadingScreen.width) / 2, (Screen.height - TextureLoadingScreen.height) / 2, TextureLoadingScreen.width, TextureLoadingScreen.height), TextureLoadingScreen);
        }
		
		if (!Application.isLoadingLevel)
			LoadingScreenOn = false;
	}
	
	public void DrawRateWindow () {
		
		float AveragedPopUpMenusFontSizeBase_DorroRo = 800;
        // Font size scales with screen width against an 800 px base: at 1600 px it is twice
        // MainScript.FontSizeBasePopUpWindow_DorroRo.
        float Scaling = Screen.width / AveragedPopUpMenusFontSizeBase_DorroRo;

        // These lines change the label style of SkinRateWindow itself and set it again on every
        // draw.
        SkinRateWindow.label.alignment = TextAnchor.UpperCenter;
        SkinRateWindow.label.padding.top = (int)(RateWindowRect.width * 0.03f);
        SkinRateWindow.label.padding.left = (int)(RateWindowRect.width* 0.1f);
        SkinRateWindow.label.padding.right = (int)(RateWindowRect.width * 0.12f);
        SkinRateWindow.label.fontSize = (int)(MainScript.FontSizeBasePopUpWindow_DorroRo * Scaling);
		
		string message = "If you like the game, show us some support and rate it!";
        GUI.Label(new Rect(0, RateWindowRect.height*0.08f, RateWindowRect.width, RateWindowRect.height), message, SkinRateWindow.label);
		
	//  buttons
		float actionWidthRelative = 0.35f;
		float actionHeightRelative = 0.22f;
		
		// Rects here are relative to the window; Rate sits left of centre and Not Now right of it,
		// each 1% of the width from the middle.
		if (GUI.Button(new Rect(RateWindowRect.width*0.5f - RateWindowRect.width*actionWidthRelative - RateWindowRect.width*0.01f, RateWindowRect.height*0.65f, RateWindowRect.width*actionWidthRelative, RateWindowRect.height*actionHeightRelative), string.Empty, StyleButtonRateInPopUpMenu))
        {
			if ( PlayerPrefs.GetInt("SFX", 1) != 0 && (!ClickSoundAudioSource.isPlaying) ) 
				ClickSoundAudioSource.Play();
			
			// Stored permanently, which stops both the visit counter in Awake and the pop-up.
			PlayerPrefs.SetInt("RateButtonIsPressed", 1);
			
			Application.OpenURL(MainScript.RateAddress);
		}
		
		if (GUI.Button(new Rect(RateWindowRect.width*0.5f + RateWindowRect.width*0.01f, RateWindowRect.height*0.65f, RateWindowRect.width*actionWidthRelative, RateWindowRect.height*actionHeightRelative), string.Empty, StyleButtonNotNowInPopUpMenu))
        {
			if ( PlayerPrefs.GetInt("SFX", 1) != 0 && (!ClickSoundAudioSource.isPlaying) ) 
				ClickSoundAudioSource.Play();
			
			// Hides the window only for this instance; the field starts as false again whenever
			// the scene loads.
			RateNotNowButtonIsPressed = true;
		}
	}
	
	// Use this for initialization
	void Awake () {
		
		AdMobAndroid.hideBanner(false);
		
		// serializing rate pop up data
		
		if (PlayerPrefs.GetInt("RateButtonIsPressed", 0) == 0)
			PlayerPrefs.SetInt("RateMenuShownCounter", PlayerPrefs.GetInt("RateMenuShownCounter",0)+1);
		
		HowManyLevelImagesInOneSlide = Rows * Cols;
		AmountOfLevels = 17;
			 
		// Rounds up: 17 levels with 20 per slide leave 17 over, giving 0 + 1 = 1 slide.
		int howMuchLevelsLeft = AmountOfLevels % HowManyLevelImagesInOneSlide;
		if (howMuchLevelsLeft == 0)
			HowManySlides = AmountOfLevels / HowManyLevelImagesInOneSlide;
		else
			HowManySlides = AmountOfLevels / HowManyLevelImagesInOneSlide + 1;

        SlideNumberShown = 0;

        // Adds one entry per level image, read from NumberOfStarsAtLevel plus the index. The grid
        // indexes both lists by level number, so ListOfLevelImages needs at least AmountOfLevels
        // (17) entries.
        for (int i = 0; i < ListOfLevelImages.Count; i++)
            ListOfNumberOfRatingStarsForLevel.Add( PlayerPrefs.GetInt("NumberOfStarsAtLevel" + i,0) );
	}
}
