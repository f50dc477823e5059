/*
 * Drives the race's touch controls: OnGUI draws pause and back buttons and a rotated
 * steering-wheel image, while Update turns Android touches into pedal flags and a steering value.
 * Awake must run first; it loads textures, finds the scene's GUITextures, scales them to the
 * screen, reads the steering mode from PlayerPrefs and caches wheel sizes and positions in pixels.
 * Update writes TextureWheelRotAngle and OnGUI reads it to draw the wheel. TurningRatio, the pedal
 * flags and WheelTouched are public so other components can read them.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TouchInputScript : MonoBehaviour
{
	public LapTimeManagerScript LapTimeManager;
	
	/// <summary>
	/// Screen width and height, refreshed at the start of each OnGUI call so that buttons follow
	/// resolution changes.
	/// </summary>
	private float sw;
	private float sh;
	
	public GUITexture GUITextureButtonBrake;
	public GUITexture GUITextureButtonGas;
	
	public Texture2D TextureTextGamePaused;
	public Texture2D TextureButtonPause;
	public Texture2D TextureButtonBack;
	
	/// <summary>
	/// True only while the pause button has set Time.timeScale to 0; the back button checks it to
	/// decide whether to undo the pause first.
	/// </summary>
	private bool GamePaused;
	
	public GUIStyle StyleButtonPause;
	private float ButtonPauseWidth;
	private float ButtonPauseHeight;
	
	public GUIStyle StyleButtonBack;
	private float ButtonBackWidth;
	private float ButtonBackHeight;
	
	public Texture2D TextureWheel;
	
	public GUITexture GUITextureWheel;
	public GUITexture GUITextureWheelHelper;
	
	public float GUITextureWheelWidthInPixels;
	public float GUITextureWheelHeightInPixels;
	
	public float GUITextureWheelWidthHalfInPixels;
	public float GUITextureWheelHeightHalfInPixels;
	
	public float GUITextureWheelPosXInPixels;
	public float GUITextureWheelPosYInPixels;
	
	/// <summary>
	/// Set by Update in wheel mode and applied by OnGUI as the wheel image's rotation in degrees.
	/// </summary>
	private float TextureWheelRotAngle;
	
	private Vector2 pivotPoint;
	
	public bool BrakePedalTouched;
	public bool GasPedalTouched;
	public bool WheelTouched;
	
	/// <summary>
	/// The time scale captured in Awake; resuming and leaving the scene restore this value instead
	/// of assuming 1.
	/// </summary>
	private float DefaultTimeScale;
	
	public int SteeringMode;
	public int SteeringWheelType;
	
	/// <summary>
	/// Steering output from -1 to 1. The half wheel takes it from where the touch sits
	/// horizontally; the full wheel derives it from RotationAngleInDegrees.
	/// </summary>
	public float TurningRatio;
	public float NewRotationAngleInDegrees;
	public float RotationAngleInDegrees;
	public float PreviousRotationAngleInDegrees;
	
	public float MaximumAngle;
	public float RevertSpeed;
	
	public GUIText GUITextHelper; 
	
	private float posX;
	private float posY;
	
	public void OnGUI()
	{
		sw = Screen.width;
		sh = Screen.height;
		
		if(GamePaused == true)
			GUI.DrawTexture(new Rect(sw*0.25f,sh*0.35f,sw*0.5f,sh*0.18f), TextureTextGamePaused, ScaleMode.ScaleToFit);
		
		ButtonPauseWidth = 0.08f;
		ButtonPauseHeight = 0.15f;
		// The pause button is a toggle. A time scale of 0 means paused, so a press resumes;
		// otherwise it pauses, unless the results scene is already loading.
		if(GUI.Button(new Rect(sw*0.91f,sh*0.01f,sw*ButtonPauseWidth,sh*ButtonPauseHeight), TextureButtonPause, StyleButtonPause))
			if(Time.timeScale == 0)
			{
				Time.timeScale = DefaultTimeScale;
				GamePaused = false;
				
				// Audio is paused or resumed only when music or SFX is enabled; both PlayerPrefs
				// keys default to 1 (on).
				if(PlayerPrefs.GetInt("MusicOn", 1) != 0 || PlayerPrefs.GetInt("SFX", 1) != 0)
					AudioListener.pause = false;
			}
			else if(LapTimeManagerScript.LoadResultsSceneCalled == false)
			{
				Time.timeScale = 0;
				GamePaused = true;
				
				if(PlayerPrefs.GetInt("MusicOn", 1) != 0 || PlayerPrefs.GetInt("SFX", 1) != 0)
					AudioListener.pause = true;
			}
		
		ButtonBackWidth = 0.08f;
		ButtonBackHeight = 0.15f;
		// Time.timeScale is global and survives a scene load, so the paused branch restores it and
		// unpauses audio before loading SelectLevel.
		if(GUI.Button(new Rect(sw*0.825f,sh*0.01f,sw*ButtonBackWidth,sh*ButtonBackHeight), TextureButtonBack, StyleButtonBack))
			if(GamePaused == true)
			{
				Time.timeScale = DefaultTimeScale;
				AudioListener.pause = false;
				Application.LoadLevel("SelectLevel");
			}
			else if(GamePaused == false)
				Application.LoadLevel("SelectLevel");
		
		if(SteeringMode == SteeringModeType.Wheel)
		{
			// GUI coordinates put y = 0 at the top, while the cached wheel position counts from
			// the bottom, so y is flipped. Example: sh = 480, posY = -12, wheel height 200 gives
			// pivot y = 480 + 12 - 100 = 392.
			pivotPoint = new Vector2(GUITextureWheelPosXInPixels+GUITextureWheelWidthHalfInPixels, Screen.height-GUITextureWheelPosYInPixels-GUITextureWheelHeightHalfInPixels);
			// RotateAroundPivot changes GUI.matrix for everything drawn after it in this call.
			// Drawing the wheel last keeps the pause and back buttons unrotated.
			GUIUtility.RotateAroundPivot(TextureWheelRotAngle, pivotPoint);
			
			GUI.DrawTexture(new Rect(
				GUITextureWheelPosXInPixels,
				sh-GUITextureWheelPosYInPixels-GUITextureWheelHeightInPixels,
				GUITextureWheelWidthInPixels,
				GUITextureWheelHeightInPixels
			), TextureWheel, ScaleMode.ScaleToFit);
		}
	}
	
	public void Awake()
	{
		// Awake relies on this order: textures and GUITextures must exist before scaling, and the
		// scaled pixelInset values are read further down.
		LapTimeManager = (LapTimeManagerScript)GameObject.Find("LapTimeManager").GetComponent(typeof(LapTimeManagerScript));
		
		DefaultTimeScale = Time.timeScale;
		
		LoadTextures();
		InitializeGUITextures();
		ScaleGUITextures();
		
		// Wheel steering is used when no "Steering" preference has been saved.
		SteeringMode = PlayerPrefs.GetInt("Steering", SteeringModeType.Wheel);
		
		// Brake button positions are viewport fractions (0 to 1 of the screen), and each steering
		// mode places it differently.
		if(SteeringMode == SteeringModeType.Tilt)
		{
			Vector3 brakePosition = GUITextureButtonBrake.transform.position;
			brakePosition.x = 0.03f;
			brakePosition.y = 0.01f;
			brakePosition.z = 0;
			GUITextureButtonBrake.transform.position = brakePosition;
		}
		else if(SteeringMode == SteeringModeType.Wheel)
		{
			// Wheel mode sets the wheel type to Full here. MaximumAngle then becomes 360 for Full
			// or 90 for Half.
			SteeringWheelType = ClassSteeringWheelTypes.Full;
			RevertSpeed = 5;
			
			if(SteeringWheelType == ClassSteeringWheelTypes.Full)
			{
				MaximumAngle = 360;
				
				Vector3 wheelPosition = GUITextureWheel.transform.position;
				wheelPosition.y = -0.025f;
				GUITextureWheel.transform.position = wheelPosition;
				
				Vector3 wheelHelperPosition = GUITextureWheelHelper.transform.position;
				wheelHelperPosition.y = -0.025f;
				GUITextureWheelHelper.transform.position = wheelHelperPosition;
			}
			else if(SteeringWheelType == ClassSteeringWheelTypes.Half)
			{
				MaximumAngle = 90;
				
				Vector3 wheelPosition = GUITextureWheel.transform.position;
				wheelPosition.y = -0.25f;
				GUITextureWheel.transform.position = wheelPosition;
				
				Vector3 wheelHelperPosition = GUITextureWheelHelper.transform.position;
				wheelHelperPosition.y = -0.25f;
				GUITextureWheelHelper.transform.position = wheelHelperPosition;
			}
			
			Vector3 brakePosition = GUITextureButtonBrake.transform.position;
			brakePosition.x = 0.72f;
			brakePosition.y = 0.01f;
			brakePosition.z = 0;
			GUITextureButtonBrake.transform.position = brakePosition;
		}
		
		// These reads come after ScaleGUITextures, so they hold pixel sizes already scaled to the
		// screen.
		GUITextureWheelWidthInPixels = GUITextureWheel.guiTexture.pixelInset.width;
		GUITextureWheelHeightInPixels = GUITextureWheel.guiTexture.pixelInset.height;
				
		GUITextureWheelWidthHalfInPixels = GUITextureWheelWidthInPixels/2;
		GUITextureWheelHeightHalfInPixels = GUITextureWheelHeightInPixels/2;
		
		// Converts the viewport fraction to pixels. Example: x = 0.05 on an 800 px wide screen
		// gives 40 px.
		GUITextureWheelPosXInPixels = GUITextureWheel.transform.position.x*Screen.width;
		GUITextureWheelPosYInPixels = GUITextureWheel.transform.position.y*Screen.height;
		
		// Centres the helper on the wheel by moving it left and down by half the size difference,
		// in viewport units. Example: helper 300 px, wheel 200 px, width 800 gives dx = 50 / 800 =
		// 0.0625.
		var dx = (GUITextureWheelHelper.guiTexture.pixelInset.width-GUITextureWheel.guiTexture.pixelInset.width)/2/Screen.width;
		Vector3 helperPosition = GUITextureWheelHelper.transform.position;
		helperPosition.x = GUITextureWheel.transform.position.x-dx;
		GUITextureWheelHelper.transform.position = helperPosition;
		
		var dy = (GUITextureWheelHelper.guiTexture.pixelInset.height-GUITextureWheel.guiTexture.pixelInset.height)/2/Screen.height;
		helperPosition = GUITextureWheelHelper.transform.position;
		helperPosition.y = GUITextureWheel.transform.position.y-dy;
		GUITextureWheelHelper.transform.position = helperPosition;
	}
	
	public void Update()
	{
		// Touches are read only on Android; on other platforms the flags and steering values stay
		// unchanged.
		if (Application.platform == RuntimePlatform.Android)
		{
			// Last frame's WheelTouched value, used below to tell a new touch from a continued
			// drag.
			bool WheelWasTouched = WheelTouched;
			WheelTouched = false;
			
			// The flags are cleared every frame and set again from the current touches. Once any
			// touch hits a button, later touches cannot clear its flag.
			BrakePedalTouched = false;
			GasPedalTouched = false;
			
			if(SteeringMode == SteeringModeType.Tilt)
			{
				for(int i=0; i<Input.touches.Length; ++i)
				{
					if(BrakePedalTouched == false)
						BrakePedalTouched = GUITextureButtonBrake.HitTest(Input.touches[i].position);
					if(GasPedalTouched == false)
						GasPedalTouched = GUITextureButtonGas.HitTest(Input.touches[i].position);
				}
			}
			else if(SteeringMode == SteeringModeType.Wheel)
			{
				for(int i2=0; i2<Input.touches.Length; ++i2)
				{
					if(SteeringWheelType == ClassSteeringWheelTypes.Full)
					{
						if(GUITextureWheelHelper.guiTexture.HitTest(Input.touches[i2].position))
						{
							WheelTouched = true;
							
							// Offset of the touch from the helper's centre in pixels; touch
							// positions also count y up from the bottom.
							posX = Input.touches[i2].position.x - GUITextureWheelHelper.guiTexture.pixelInset.width/2-GUITextureWheelHelper.transform.position.x*Screen.width;
							posY = Input.touches[i2].position.y - GUITextureWheelHelper.guiTexture.pixelInset.height/2-GUITextureWheelHelper.transform.position.y*Screen.height;
							
							// Vector3.Angle gives an unsigned 0 to 180 degrees from straight up,
							// so the sign of posX sets the direction. Example: a drag from the top
							// to the right side adds 90; a drag from the top to the left side
							// subtracts 90.
							NewRotationAngleInDegrees = Vector3.Angle(new Vector3(0,1,0),new Vector3(posX,posY,0));
							// A fresh touch starts from its own angle, so the wheel does not jump.
							if(WheelWasTouched == false)
								PreviousRotationAngleInDegrees = NewRotationAngleInDegrees;
				
							if(posX > 0)
								RotationAngleInDegrees = RotationAngleInDegrees + (NewRotationAngleInDegrees-PreviousRotationAngleInDegrees);
							else
								RotationAngleInDegrees = RotationAngleInDegrees - (NewRotationAngleInDegrees-PreviousRotationAngleInDegrees);
				
							// Keeps the accumulated turn within ±MaximumAngle, which is ±360 for
							// the full wheel.
							if(RotationAngleInDegrees > MaximumAngle)
								RotationAngleInDegrees = MaximumAngle;
							else if(RotationAngleInDegrees < -MaximumAngle)
								RotationAngleInDegrees = -MaximumAngle;
							
							// The delta is taken against the last touched frame's angle.
							PreviousRotationAngleInDegrees = NewRotationAngleInDegrees;
						}
					}
					else if(SteeringWheelType == ClassSteeringWheelTypes.Half)
					{
						if(GUITextureWheelHelper.guiTexture.HitTest(Input.touches[i2].position))
						{
							WheelTouched = true;
							
							posX = Input.touches[i2].position.x - GUITextureWheelHelper.guiTexture.pixelInset.width/2-GUITextureWheelHelper.transform.position.x*Screen.width;
							// Horizontal offset divided by half the wheel's width. Example: a 200
							// px wheel with posX = 150 gives 1.5, clamped to 1.
							TurningRatio = posX/(GUITextureWheel.guiTexture.pixelInset.width/2);
							
							if(TurningRatio < -1)
								TurningRatio = -1;
							else if(TurningRatio > 1)
								TurningRatio = 1;
						}
					}
					
					// Pedals are hit-tested with every touch, whether or not it hit the wheel, so
					// one finger can steer while another presses a pedal.
					if(BrakePedalTouched == false)
						BrakePedalTouched = GUITextureButtonBrake.HitTest(Input.touches[i2].position);
					if(GasPedalTouched == false)
						GasPedalTouched = GUITextureButtonGas.HitTest(Input.touches[i2].position);
				}
				
				if(WheelTouched == true)
				{
					if(SteeringWheelType == ClassSteeringWheelTypes.Full)
						TextureWheelRotAngle = RotationAngleInDegrees;
					if(SteeringWheelType == ClassSteeringWheelTypes.Half)
						TextureWheelRotAngle = TurningRatio*MaximumAngle;
				}	
				
				if(WheelTouched == false)
				{
					if(SteeringWheelType == ClassSteeringWheelTypes.Full)
					{
						// Eases the wheel back toward centre. Example: RevertSpeed 5 and a 0.02 s
						// frame give t = 0.1, so 100° becomes 90°.
						RotationAngleInDegrees = Mathf.Lerp(RotationAngleInDegrees, 0, RevertSpeed*Time.deltaTime);
						PreviousRotationAngleInDegrees = RotationAngleInDegrees;
						TextureWheelRotAngle = RotationAngleInDegrees;
					}
					if(SteeringWheelType == ClassSteeringWheelTypes.Half)
					{
						TurningRatio = Mathf.Lerp(TurningRatio, 0, RevertSpeed*Time.deltaTime);
						TextureWheelRotAngle = TurningRatio*MaximumAngle;
					}
				}
				
				// In frames with no touches at all, this applies one more Lerp step to the half
				// wheel.
				if(Input.touchCount == 0 && SteeringWheelType == ClassSteeringWheelTypes.Half)
				{
					TurningRatio = Mathf.Lerp(TurningRatio, 0, RevertSpeed*Time.deltaTime);
					TextureWheelRotAngle = TurningRatio*MaximumAngle;
				}
				
				if(SteeringWheelType == ClassSteeringWheelTypes.Full)
				{
					// For the full wheel the ratio follows the angle. Example: 180° out of 360
					// gives 0.5, and the clamp keeps it within ±1.
					TurningRatio = RotationAngleInDegrees/MaximumAngle;
				}
			}
		}
	}
	
	/// <summary>
	/// Scales all four insets by screen width over an 800 px reference width, with width and height
	/// multiplied alike so the aspect ratio is kept. Example: a 1280 px screen gives a ratio of
	/// 1.6, so 100 px becomes 160 px.
	/// </summary>
	public void ScaleGUITextures()
	{
		float orgWidth = 800.0f;
		float ratio = Screen.width/orgWidth;
		
		Rect wheelInset = GUITextureWheel.pixelInset;
		wheelInset.width = wheelInset.width*ratio;
		wheelInset.height = wheelInset.height*ratio;
		GUITextureWheel.pixelInset = wheelInset;
		
		Rect wheelHelperInset = GUITextureWheelHelper.pixelInset;
		wheelHelperInset.width = wheelHelperInset.width*ratio;
		wheelHelperInset.height = wheelHelperInset.height*ratio;
		GUITextureWheelHelper.pixelInset = wheelHelperInset;
		
		Rect brakeInset = GUITextureButtonBrake.pixelInset;
		brakeInset.width = brakeInset.width*ratio;
		brakeInset.height = brakeInset.height*ratio;
		GUITextureButtonBrake.pixelInset = brakeInset;
		
		Rect gasInset = GUITextureButtonGas.pixelInset;
		gasInset.width = gasInset.width*ratio;
		gasInset.height = gasInset.height*ratio;
		GUITextureButtonGas.pixelInset = gasInset;
	}
	
	public void LoadTextures()
	{
		// Loads by name from a Resources folder; an asset that is not found leaves that field
		// null.
		TextureTextGamePaused = (Texture2D)Resources.Load("GamePaused", typeof(Texture2D));
		TextureButtonPause = (Texture2D)Resources.Load("ButtonPause", typeof(Texture2D));
		TextureButtonBack = (Texture2D)Resources.Load("ButtonBack", typeof(Texture2D));
		
		TextureWheel = (Texture2D)Resources.Load("Wheel512x512", typeof(Texture2D));
	}
	
	public void InitializeGUITextures()
	{
		// Each GameObject named here must exist in the scene with a GUITexture, or GetComponent is
		// called on a null result.
		GUITextureButtonBrake = (GUITexture)GameObject.Find("ButtonBrake").GetComponent(typeof(GUITexture));
		GUITextureButtonGas = (GUITexture)GameObject.Find("ButtonGas").GetComponent(typeof(GUITexture));
		
		GUITextureWheel = (GUITexture)GameObject.Find("GUITextureWheel").GetComponent(typeof(GUITexture));
		GUITextureWheelHelper = (GUITexture)GameObject.Find("GUITextureWheelHelper").GetComponent(typeof(GUITexture));
	}
}
