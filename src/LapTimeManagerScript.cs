using UnityEngine;

/// <summary>
/// Times the level from its start and loads the results once the car is parked in the target slot.
/// </summary>
public class LapTimeManagerScript : MonoBehaviour {
	
	public static bool RaceFinishedForPlayer;
	public static bool LevelCompleted;
	public static bool LoadResultsSceneCalled;
	public static float ResultsRaceTime;
	
	public float RaceTime;
	
	// Use this for initialization
	void Awake () {
		RaceFinishedForPlayer = false;
		LevelCompleted = false;
		LoadResultsSceneCalled = false;
		ResultsRaceTime = 0;
	}
	
	void Update () {
		if (!RaceFinishedForPlayer)
			RaceTime += Time.deltaTime;
		else if (!LoadResultsSceneCalled)
		{
			ResultsRaceTime = RaceTime;
			LoadResultsSceneCalled = true;
			Application.LoadLevel("Results");
		}
	}
}
