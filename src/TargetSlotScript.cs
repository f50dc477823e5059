/*
 * Detects when the car is parked in a target slot. Trigger callbacks track which of the four wheel
 * colliders, told apart by tag, are inside. FixedUpdate ends the race once all four are in and the
 * car has nearly stopped. The finish sets LapTimeManagerScript's static flags, which the results
 * screen reads as a completed level.
 */
using UnityEngine;

public class TargetSlotScript : MonoBehaviour {
	
	public LapTimeManagerScript LapTimeManager;
	public GameObject CarGameObject;
	
	public bool LeftFrontIsInTheTargetSlot;
	public bool LeftRearIsInTheTargetSlot;
	public bool RightFrontIsInTheTargetSlot;
	public bool RightRearIsInTheTargetSlot;
	
	public AudioSource HornSoundAudioSource;
	
	// Use this for initialization
	void Awake () {
		// Looked up by object name, so the scene needs objects named LapTimeManager and Car0.
		LapTimeManager = (LapTimeManagerScript) GameObject.Find("LapTimeManager").GetComponent(typeof(LapTimeManagerScript));
		CarGameObject = GameObject.Find("Car0");
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "ColliderLeftFront")
			LeftFrontIsInTheTargetSlot = true;
		else if (other.tag == "ColliderLeftRear")
			LeftRearIsInTheTargetSlot = true;
		else if (other.tag == "ColliderRightFront")
			RightFrontIsInTheTargetSlot = true;
		else if (other.tag == "ColliderRightRear")
			RightRearIsInTheTargetSlot = true;
	}
	
	void OnTriggerExit (Collider other)
	{
		if (other.tag == "ColliderLeftFront")
			LeftFrontIsInTheTargetSlot = false;
		else if (other.tag == "ColliderLeftRear")
			LeftRearIsInTheTargetSlot = false;
		else if (other.tag == "ColliderRightFront")
			RightFrontIsInTheTargetSlot = false;
		else if (other.tag == "ColliderRightRear")
			RightRearIsInTheTargetSlot = false;
	}
	
	void FixedUpdate(){
		
		if (LeftFrontIsInTheTargetSlot && LeftRearIsInTheTargetSlot && RightFrontIsInTheTargetSlot && RightRearIsInTheTargetSlot)
		if	(CarGameObject.rigidbody.velocity.sqrMagnitude < 0.05f && !LapTimeManagerScript.RaceFinishedForPlayer)
		{
			if ( PlayerPrefs.GetInt("SFX", 1) != 0 && (!HornSoundAudioSource.isPlaying) ) 
				HornSoundAudioSource.Play();
				
			LapTimeManagerScript.RaceFinishedForPlayer = true;
			LapTimeManagerScript.LevelCompleted = true;
		}
	}
}
