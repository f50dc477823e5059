/*
 * Drives a fresh run of the host the way a player would, through Host.Command's text commands. It
 * then checks what was printed, what the last frame drew, which scene loaded, which prefs were
 * saved and what script fields hold. The constructor restarts the run before each test, and
 * because the engine's state is static the tests run one at a time. Taps use GUI coordinates, y
 * down, on the 800 by 480 screen. Some tests skip play by calling Engine.Load or by setting static
 * fields directly.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new run of the example's host and drives it as a player would.
/// </summary>
public class GameTests
{
	public GameTests()
	{
		// Host.Start resets the engine but not MainScript's statics, which outlive a test, and the
		// first menu is expected to show the interstitial.
		MainScript.InterstitialShownAfterPlayIsPressed = false;
		Host.Start();
	}

	static void Do(params string[] commands)
	{
		foreach (string command in commands)
			Host.Command(command);
	}

	static bool Said(string text) { return Host.Printed.Contains(text); }

	static Drawing[] Drawn(string what) { return Engine.Drawn.Where(d => d.What == what).ToArray(); }

	static T Find<T>(string name) { return (T)(object)GameObject.Find(name).GetComponent(typeof(T)); }

	/// <summary>
	/// A value of -1 marks a key that was never set, as the unfinished-level test checks.
	/// </summary>
	static int Pref(string key) { return PlayerPrefs.GetInt(key, -1); }

	/// <summary>
	/// Level buttons sit in five columns 88 px apart from x 224, and in rows 72 px apart from y
	/// 127. Level 7 is column 2, row 1, which gives "tap 400 199".
	/// </summary>
	static string TapLevel(int level) { return "tap " + (224 + 88 * (level % 5)) + " " + (127 + 72 * (level / 5)); }

	/// <summary>
	/// Skips playing a level: it sets the statics a finished level leaves behind, then loads
	/// Results directly.
	/// </summary>
	static void Results(float time, bool completed)
	{
		LapTimeManagerScript.ResultsRaceTime = time;
		LapTimeManagerScript.LevelCompleted = completed;
		Engine.Load("Results");
	}

	[Fact]
	public void StartMenuButtonsClickAndLoadTheirScenes()
	{
		Do("tap 520 180");
		Assert.True(Said("sound: ClickSoundAudioSource"));
		Assert.Single(Drawn("TextureLoadingScreen"));
		Assert.Equal("SelectLevel", Application.loadedLevelName);

		Engine.Load("PreSelectLevel");
		Do("tap 520 240");
		Assert.Equal("Options", Application.loadedLevelName);

		Engine.Load("PreSelectLevel");
		PlayerPrefs.SetInt("SFX", 0);
		Host.Printed.Clear();
		Do("tap 520 300");
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.False(Said("sound: ClickSoundAudioSource"));
	}

	[Fact]
	public void BannerChangesWrapsJigglesAndOpensTheShownGame()
	{
		var menu = Find<PreSelectLevelScript>("PreSelectLevel");
		Do("wait 0.02");
		int first = menu.MyAdIndex;
		Assert.InRange(first, 0, 2);
		Assert.Single(Drawn("Ad" + first));

		// Sixty frames sample 1.2 s of the jiggle. Distinct keeps first-seen order, so the angle
		// must start at 0 and reach 1.7 before -1.7.
		var angles = Enumerable.Range(0, 60).Select(i => { Do("wait 0.02"); return Drawn("Ad" + first)[0].Angle; }).ToList();
		Assert.Equal(new[] { 0, 1.7f, -1.7f }, angles.Distinct());

		for (int change = 1; change <= 3; change++)
		{
			Do(change == 1 ? "wait 3" : "wait 4");
			// The third change wraps round to the first ad again, which is why the tap below
			// expects that ad's drawing.
			Assert.Equal((first + change) % 3, menu.MyAdIndex);
		}
		Do("tap 648 170");
		Assert.Single(Drawn("Ad" + first));
		Assert.True(Said("open: " + menu.ListOfMyGameAddresses[first]));
	}

	[Fact]
	public void MenusShowTheInterstitialOnceAndStartAndFadeInTheMusic()
	{
		var music = JukeboxScript.instance.AudioSourceMenuBackgroundMusic;
		Assert.True(Said("ad: displayInterstital"));
		Assert.True(music.isPlaying);
		Assert.Equal(0, music.volume);
		Do("wait 1");
		// The fade adds 0.6 × 0.02 / 2 = 0.006 per frame, so 50 frames bring the volume from 0 to
		// about 0.3. With 2.5 s in all it would pass 0.6, so it is capped there.
		Assert.InRange(music.volume, 0.25f, 0.35f);
		Do("wait 1.5");
		Assert.Equal(0.6f, music.volume);

		Host.Printed.Clear();
		Do("tap 520 180", "tap 720 370");
		Assert.Equal("PreSelectLevel", Application.loadedLevelName);
		Assert.False(Said("ad: displayInterstital"));

		music.volume = 0.1f;
		Results(10, true);
		Do("wait 2");
		Assert.Equal(0.6f, music.volume);

		PlayerPrefs.SetInt("MusicOn", 0);
		music.volume = 0.1f;
		Engine.Load("PreSelectLevel");
		Do("wait 2");
		Assert.Equal(0.1f, music.volume);
	}

	[Fact]
	public void LevelListShowsSavedStarsAndStartsTheFirstLevel()
	{
		PlayerPrefs.SetInt("NumberOfStarsAtLevel3", 2);
		Do("tap 520 180", "wait 0.02");
		Assert.True(Said("ad: hideBanner(false)"));
		// All 17 level images are drawn; every level but level 3 shows Stars0, and level 3 shows
		// its 2 saved stars.
		Assert.Equal(17, Engine.Drawn.Count(d => d.What.StartsWith("Level")));
		Assert.Equal(16, Drawn("Stars0").Length);
		Assert.Single(Drawn("Stars2"));

		Do(TapLevel(0));
		Assert.Equal(0, Pref("ChosenTrack"));
		Assert.Equal("0", Application.loadedLevelName);
	}

	[Fact]
	public void LockedLevelsDoNothingAndTheOneAfterTheHighestPassedStarts()
	{
		Engine.Load("SelectLevel");
		Do(TapLevel(1));
		Assert.Equal("SelectLevel", Application.loadedLevelName);

		PlayerPrefs.SetInt("HighestLevelPassed", 3);
		Do(TapLevel(5));
		Assert.Equal("SelectLevel", Application.loadedLevelName);
		Do(TapLevel(4));
		Assert.Equal("4", Application.loadedLevelName);
		Assert.Equal(4, Pref("ChosenTrack"));

		Engine.Load("SelectLevel");
		Do("tap 720 370");
		Assert.Equal("PreSelectLevel", Application.loadedLevelName);
	}

	[Fact]
	public void RatePromptShowsEveryThirdVisitNotNowHidesItAndRateEndsIt()
	{
		Func<bool> shown = () => { Do("wait 0.02"); return Engine.Drawn.Any(d => d.Kind == "Window"); };
		for (int visit = 1; visit <= 6; visit++)
		{
			Engine.Load("SelectLevel");
			// The prompt is expected on visits 3 and 6 only; at visit 3, tapping "not now" hides
			// it for that visit.
			Assert.Equal(visit % 3 == 0, shown());
			if (visit == 3)
			{
				Do("tap 444 300");
				Assert.False(shown());
			}
		}
		// Visit 6's prompt is still showing, and this taps its rate button; after that the counter
		// is expected to stay at 6.
		Do("tap 356 290");
		Assert.True(Said("open: " + MainScript.RateAddress));
		Assert.Equal(1, Pref("RateButtonIsPressed"));

		Engine.Load("SelectLevel");
		Assert.False(shown());
		Assert.Equal(6, Pref("RateMenuShownCounter"));
	}

	[Fact]
	public void ParkingAllFourWheelsWithTheCarStoppedCompletesTheLevel()
	{
		Engine.Load("0");
		Do("wait 2", "enter ColliderLeftFront", "enter ColliderLeftRear", "enter ColliderRightFront", "enter ColliderRightRear");
		Assert.True(Said("sound: HornSoundAudioSource"));
		Assert.True(LapTimeManagerScript.LevelCompleted);
		Assert.Equal("Results", Application.loadedLevelName);
		// Waiting 2 s steps 100 frames and each enter steps one more. The range 2.05 to 2.07
		// admits only 103 frames' worth, 2.06 s.
		Assert.InRange(LapTimeManagerScript.ResultsRaceTime, 2.05f, 2.07f);
	}

	[Fact]
	public void ThreeWheelsAMovingCarOrAWheelThatLeftDoNotFinish()
	{
		Engine.Load("0");
		Do("enter ColliderLeftFront", "enter ColliderLeftRear", "enter ColliderRightFront", "wait 0.5");
		Assert.False(LapTimeManagerScript.RaceFinishedForPlayer);
		Do("speed 1", "enter ColliderRightRear", "wait 0.5");
		Assert.False(LapTimeManagerScript.RaceFinishedForPlayer);
		Do("exit ColliderLeftFront", "speed 0", "wait 0.5");
		Assert.False(LapTimeManagerScript.RaceFinishedForPlayer);
		Do("enter ColliderLeftFront");
		Assert.True(LapTimeManagerScript.RaceFinishedForPlayer);
	}

	[Fact]
	public void ResultsShowTheTimeStarsAndProgressAndOfferReplayAndBack()
	{
		PlayerPrefs.SetInt("ChosenTrack", 2);
		Results(83.47f, true);
		Do("wait 0.02");
		// 83.47 s is 1 min 23.47 s; the digits expected are 1, 2, 3 and 4, with Number10 between
		// the groups.
		Assert.Equal(new[] { "Number1", "Number10", "Number2", "Number3", "Number10", "Number4" }, Engine.Drawn.Where(d => d.What.StartsWith("Number")).Select(d => d.What));
		Assert.Single(Drawn("Stars1"));
		Assert.Equal(2, Pref("HighestLevelPassed"));
		Assert.Equal(1, Pref("NumberOfStarsAtLevel2"));
		Assert.True(Said("sound: ApplauseSoundAudioSource"));

		Do("tap 236 348");
		Assert.Equal("2", Application.loadedLevelName);
		Engine.Load("Results");
		Do("tap 556 348");
		Assert.Equal("SelectLevel", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(12f, 3)]
	[InlineData(12.1f, 2)]
	[InlineData(18f, 2)]
	[InlineData(18.1f, 1)]
	public void ResultsGradeAgainstTheTargetTimeAndOneAndAHalfTimesIt(float time, int stars)
	{
		Results(time, true);
		// Per the data, up to 12 s gives 3 stars, up to 18 s (one and a half times 12) gives 2,
		// and anything beyond gives 1.
		Assert.Equal(stars, Find<ResultsScript>("Results").NumberOfStars);
		Assert.Equal(0, Pref("HighestLevelPassed"));
	}

	[Fact]
	public void UnfinishedLevelsScoreNothingAndSavedStarsNeverDrop()
	{
		PlayerPrefs.SetInt("NumberOfStarsAtLevel0", 2);
		Results(5, false);
		Assert.Equal(0, Find<ResultsScript>("Results").NumberOfStars);
		Assert.Equal(-1, Pref("HighestLevelPassed"));
		Results(30, true);
		// 30 s earns fewer stars than the saved 2, which are expected to stay; 5 s then raises
		// them to 3.
		Assert.Equal(2, Pref("NumberOfStarsAtLevel0"));
		Results(5, true);
		Assert.Equal(3, Pref("NumberOfStarsAtLevel0"));
	}

	[Fact]
	public void PauseStopsTimeAndSoundResumeRestoresThemAndBackLeaves()
	{
		// Set before the level loads, so resuming is expected to restore 0.5 rather than 1. While
		// paused, Step's deltaTime is seconds × 0, so RaceTime stands still.
		Time.timeScale = 0.5f;
		Engine.Load("0");
		var lapTime = Find<LapTimeManagerScript>("LapTimeManager");
		Do("tap 760 40", "wait 1");
		Assert.Equal(0, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.Single(Drawn("GamePaused"));
		float pausedAt = lapTime.RaceTime;
		Do("wait 1");
		Assert.Equal(pausedAt, lapTime.RaceTime);

		Do("tap 760 40");
		Assert.Equal(0.5f, Time.timeScale);
		Assert.False(AudioListener.pause);

		Do("tap 760 40", "tap 690 40");
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Equal("SelectLevel", Application.loadedLevelName);

		Engine.Load("0");
		LapTimeManagerScript.LoadResultsSceneCalled = true;
		Do("tap 760 40");
		Assert.Equal(0.5f, Time.timeScale);
		Do("tap 690 40");
		Assert.Equal("SelectLevel", Application.loadedLevelName);
	}

	[Fact]
	public void SteeringWheelFollowsTheFingerStopsAtAFullTurnAndSpringsBack()
	{
		// Round the wheel's centre (124, 88) clockwise, 45 degrees apart, none straight above or below it.
		string[] round = { "touch 162 180", "touch 216 126", "touch 216 50", "touch 162 -4", "touch 86 -4", "touch 32 50", "touch 32 126", "touch 86 180" };
		Engine.Load("0");
		var input = Find<TouchInputScript>("TouchInput");
		Do(round[0], round[1], round[2]);
		float turned = input.RotationAngleInDegrees;
		// Three touches make two 45-degree steps clockwise, 90 degrees in all, and TurningRatio is
		// the angle over 360.
		Assert.Equal(90, turned, 2);
		Assert.Equal(turned / 360, input.TurningRatio, 5);
		Do("wait 0.02");
		Assert.Equal(turned, Drawn("Wheel512x512")[0].Angle);

		for (int i = 3; i < 19; i++)
			Do(round[i % 8]);
		// Sixteen more steps would add 720 degrees, but the turn is expected to stop at 360.
		Assert.Equal(360, input.RotationAngleInDegrees);
		Do("release", "wait 2");
		Assert.InRange(input.RotationAngleInDegrees, 0, 0.1f);

		for (int i = 23; i > 0; i--)
			Do(round[i % 8]);
		Assert.Equal(-360, input.RotationAngleInDegrees);

		// A fresh touch off the top starts from where it lands.
		Do("release", "wait 2", "touch 224 88");
		Assert.InRange(input.RotationAngleInDegrees, -0.1f, 0.1f);
	}

	[Fact]
	public void PedalsAreTouchedTiltMovesTheBrakeAndControlsScaleWithTheScreen()
	{
		Engine.Load("0");
		var input = Find<TouchInputScript>("TouchInput");
		Do("touch 626 55 738 55");
		// (626, 55) lies in the brake's area, x 576 to 676 and y 4.8 to 104.8, and (738, 55) lies
		// in the gas pedal's area, which starts at x 688.
		Assert.True(input.BrakePedalTouched && input.GasPedalTouched);
		Do("release");
		Assert.False(input.BrakePedalTouched || input.GasPedalTouched);

		PlayerPrefs.SetInt("Steering", SteeringModeType.Tilt);
		Screen.width = 1600;
		Engine.Load("0");
		Assert.Equal(0.03f, GameObject.Find("ButtonBrake").transform.position.x);
		// At twice the 800-pixel width, the wheel's 200-pixel inset is expected to double, and the
		// brake is expected to sit 48 px from the left.
		Assert.Equal(400, GameObject.Find("GUITextureWheel").guiTexture.pixelInset.width);
		Do("touch 50 20");
		Assert.True(Find<TouchInputScript>("TouchInput").BrakePedalTouched);
	}

	[Fact]
	public void VisibleWheelsSitOnTheGroundOrHangAndSpinAndSteerWithTheirColliders()
	{
		Engine.Load("0");
		Do("wheels 30 30", "wait 0.5");
		var wheel = GameObject.Find("WheelLeftFront").transform;
		Assert.Equal(0.35f, wheel.position.y, 3);
		// 30 rpm is half a turn a second, so 0.5 s spins the wheel 90 degrees. The wheel is
		// expected to sit its 0.35 radius above the ground, with its forward axis turned straight
		// down and its up axis leaning sin 30° = 0.5 from the steering.
		Assert.Equal(90, Find<WheelAlignmentScript>("WheelLeftFront").RotationValue, 2);
		Assert.Equal(-1, (wheel.rotation * new Vector3(0, 0, 1)).y, 3);
		Assert.Equal(0.5f, wheel.up.x, 3);

		GameObject.Find("ColliderLeftFront").transform.position = new Vector3(-0.8f, 2, 1.3f);
		Do("wait 0.02");
		// Raised to y 2, the collider is expected to let its wheel hang 0.2 lower, the suspension
		// distance.
		Assert.Equal(1.8f, wheel.position.y, 3);
	}
}
