/*
 * Runs the game's flow from the stage map through playing a stage to clearing or failing it, and
 * saves progress in PlayerPrefs. Start loads the saved stage, sets gravity and the camera's home
 * height, and hooks up the callbacks from the GUI and the clear checker. The OnGameStart,
 * OnStageStart, OnStageClear and OnGameOver coroutines each stop the input, camera and score
 * coroutines left by the previous phase and start those of the next. The sibling components on
 * this object share the rotate target, goal target and glass objects it creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
	public GameObject goalTargetBoxPrefab;
	public GameObject glassPrefab;
	public GameObject blinkEffect;
	public GameObject GooglePlayGames;
	
	private GameObject goalTarget;
	private GameObject rotateTarget;
	private GameObject soundManager;
	private GameObject flame;

	private TutorialFinger finger;

	private int nextStage;
	
	private List<GameObject> glasses = new List<GameObject>();
	/// <summary>
	/// Base position of the flame; each block of four unlocked stages lifts it by flameHeight, to
	/// at most ten blocks.
	/// </summary>
	private readonly Vector3 flameInitPosition = new Vector3(0, 150, -150);
	private readonly float flameHeight = 300.0f;
	private readonly float gravity = 100.0f;

	/// <summary>
	/// Stage count; unlocked progress ("nextStage") is never advanced beyond this value.
	/// </summary>
	private readonly int maxStage = 47;
	
	#region EngineMethods
	/// <summary>
	/// Reads the stage before the first-run check, but GetInt returns 0 for a missing key, so
	/// nextStage is 0 either way on a first launch.
	/// </summary>
	void Start () {
		nextStage = PlayerPrefs.GetInt ("nextStage");
		finger = GetComponent<TutorialFinger> ();
		soundManager = GameObject.Find ("SoundManager");

		soundManager.SendMessage ("PlayOpening");

		GetComponent<MapManager>().CreateMap();
		GetComponent<StageClearEffect>().OnStart();
		
		// On first launch, seeds the unlocked stage and a zero score for each of the maxStage
		// stages.
		if(!PlayerPrefs.HasKey("nextStage")) {
			PlayerPrefs.SetInt("nextStage", 0);
			nextStage = 0;
			PlayerPrefs.Save();
			for(int i = 0; i < maxStage; i++) {
				PlayerPrefs.SetInt("scoreInStage"+i, 0);
				PlayerPrefs.Save();
			}
		}

		// Gravity points straight down at 100 units/s².
		Physics.gravity = -Vector3.up * gravity;
		
		// OnGameStart is handed over as a delegate rather than started here; the GUI decides when
		// the game begins.
		GetComponent<GUIManager>().OnGameStart = OnGameStart;
		GetComponent<CheckClear>().OnGameOver = () => OnGameOver();

		// Home height grows by 300 for every four unlocked stages, capped at ten steps. For
		// example, nextStage 13 gives floor(3.25) = 3, so 900 is added; from stage 40 on it stays
		// at 3000.
		GetComponent<CameraManager>().SetHomeY(GetComponent<CameraManager>().initPosition.y + flameHeight*Mathf.Min(Mathf.Floor(PlayerPrefs.GetInt("nextStage") / 4.0f), 10));

		flame = GameObject.Find("Flame");
		// Uses the same tier formula as the camera home, so the flame and the camera start at
		// matching heights.
		flame.transform.position = flameInitPosition + new Vector3(0, flameHeight*Mathf.Min(Mathf.Floor(PlayerPrefs.GetInt("nextStage") / 4.0f), 10), 0);

		// If the map tutorial is already done, the next stage is lit at once; otherwise this
		// happens when that tutorial ends.
		if(PlayerPrefs.GetInt("SelectMapTutorial") == 1) {
			GetComponent<StageClearEffect>().StartCoroutine("LightingNextStage");
		}

		// Pins the blink effect near the top-right corner (90% of width, 95% of height), 10 units
		// in front of the UI camera.
		blinkEffect.transform.position = GameObject.Find("UICamera").camera.ScreenToWorldPoint (new Vector3(Screen.width*0.9f, Screen.height*0.95f, 10));		
	}	
	#endregion

	#region Coroutine
	/// <summary>
	/// Waits for the camera to reach home before enabling social buttons and the map, so no input
	/// arrives mid-move.
	/// </summary>
	private IEnumerator OnGameStart () {
		soundManager.SendMessage ("PlayBGM");
		soundManager.SendMessage ("PlayBGMRhythm");
		soundManager.SendMessage ("PlayButton");

		yield return GetComponent<CameraManager>().StartCoroutine("MoveToHome", 1f);
		GetComponent<GUIManager>().snsReadyFlag = true;
		GetComponent<StageClearEffect>().StartCoroutine(GetComponent<StageClearEffect>().ChangeWallMaterial());
		GetComponent<StageClearEffect>().StartCoroutine(GetComponent<StageClearEffect>().ChangeFlameMaterial());
		GetComponent<StageClearEffect>().StartCoroutine(GetComponent<StageClearEffect>().ChangeOtherRunwayMaterial());
		if(PlayerPrefs.GetInt("SelectMapTutorial") == 0) {
			finger.SendMessage("SelectMap");
			// Blocks until the player finishes the map-selection tutorial, then marks it done for
			// later runs.
			yield return GetComponent<InputManager>().StartCoroutine("OnSelectMapTutorial");
			finger.SendMessage("StopSelectMap");
			PlayerPrefs.SetInt("SelectMapTutorial", 1);
			PlayerPrefs.Save();
			GetComponent<StageClearEffect>().StartCoroutine(GetComponent<StageClearEffect>().LightingNextStage());
		}else{
			// Started by name so that OnStageStart and the other phases can stop it with
			// StopCoroutine by name.
			GetComponent<InputManager>().StartCoroutine("OnStartMapInput");
			GetComponent<GUIManager>().mapFlag = true;
		}
	}

	/// <summary>
	/// Glass is created before the camera move, and CheckClear is reset before the goal target is
	/// built, because the goal orientation comes from the reset checker.
	/// </summary>
	private IEnumerator OnStageStart() {
		CreateGlass ();
		
		GetComponent<InputManager>().StopCoroutine("OnStartMapInput");
		GetComponent<GUIManager>().mapFlag = false;
		
		soundManager.SendMessage ("VolumeUpBGMRhythm");
		
		yield return GetComponent<CameraManager>().StartCoroutine(GetComponent<CameraManager>().MoveTo(GetComponent<MapManager>().StartPosition(), GetComponent<MapManager>().StartCameraRotation(), 2.0f));

		GetComponent<GUIManager>().stageFlag = true;
		
		CreateRotateTarget ();
		// Passes the new rotate target to any component on this object that has a SetRotateTarget
		// method.
		SendMessage ("SetRotateTarget", rotateTarget);
		
		GetComponent<CheckClear>().Reset();
		CreateGoalTarget(GetComponent<CheckClear>().GetClearRotation ());
		GetComponent<CameraManager>().StartCoroutine("MoveFor", GetComponent<MapManager>().StartRotation() * Vector3.forward);
		
		// Assigned after the first goal exists, so every target clear moves on to the next goal
		// through OnTargetClear.
		GetComponent<CheckClear> ().OnTargetClear = OnTargetClear;

		GetComponent<ScoreManager>().StartStage();
		GetComponent<ScoreManager>().StartCoroutine("KeepScore");
		
		// On the first play, walks through the rotate-up, rotate-right and speed-up lessons in
		// that order, each waiting for its input coroutine to finish.
		if(PlayerPrefs.GetInt("RotateTutorial") == 0) {
			yield return StartCoroutine("SignalGoalTargets");
			finger.SendMessage("RotateUp");
			yield return GetComponent<InputManager>().StartCoroutine("OnRotateUpTutorial");
			finger.SendMessage("StopRotateUp");
			
			yield return new WaitForSeconds(0.5f);
			finger.SendMessage("RotateRight");
			yield return GetComponent<InputManager>().StartCoroutine("OnRotateRightTutorial");
			finger.SendMessage("StopRotateRight");
			yield return null;
			
			yield return StartCoroutine("SignalTargets");
			finger.SendMessage("SpeedUp");
			yield return GetComponent<InputManager>().StartCoroutine("OnSpeedUpTutorial");
			finger.SendMessage("StopSpeedUp");
			PlayerPrefs.SetInt ("RotateTutorial", 1);
			yield return null;
		}
		// Normal rotation input starts only after the tutorial, so it cannot run alongside the
		// tutorial input.
		GetComponent<InputManager>().StartCoroutine("OnStartRotationInput");
	}
	
	/// <summary>
	/// Stops the score timer first so the score used for the clear effect and the saved result is
	/// final.
	/// </summary>
	private IEnumerator OnStageClear() {
		GetComponent<GUIManager>().stageFlag = false;
		
		GetComponent<ScoreManager>().StopCoroutine("KeepScore");
		GetComponent<ScoreManager>().EndStage();

		GetComponent<InputManager>().StopCoroutine("OnStartRotationInput");
		GetComponent<CameraManager>().StopCoroutine("MoveFor");
 
		soundManager.SendMessage ("VolumeDownBGMRhythm");
		
		yield return GetComponent<CameraManager>().StartCoroutine(GetComponent<CameraManager>().MoveTo(GetComponent<MapManager>().EndPosition(), transform.rotation, 1f));
		// The map is reset between the two camera moves, after the end view and before returning
		// home.
		GetComponent<MapManager>().Reset ();
		yield return GetComponent<CameraManager>().StartCoroutine(GetComponent<CameraManager>().MoveToHome (2.0f));

		DestroyObject(rotateTarget);

		DestroyGlass();

		yield return GetComponent<StageClearEffect>().StartCoroutine(GetComponent<StageClearEffect>().StartEffect(GetComponent<ScoreManager>().GetScore(), GetComponent<MapManager>().GetWalls()));

		PlayerPrefs.SetInt("scoreInStage"+GetComponent<MapManager>().GetStage(), GetComponent<ScoreManager>().GetScore());
		PlayerPrefs.Save();

		// Unlocks a stage only when the cleared stage is the furthest one and the cap is not
		// reached. With nextStage 5, clearing stage 5 sets it to 6; clearing stage 3 leaves it at
		// 5.
		if(PlayerPrefs.GetInt("nextStage") < GetComponent<MapManager>().GetStage() + 1 && PlayerPrefs.GetInt("nextStage") < maxStage) {
			PlayerPrefs.SetInt("nextStage", GetComponent<MapManager>().GetStage() + 1);
			nextStage = GetComponent<MapManager>().GetStage() + 1;
			PlayerPrefs.Save();
			yield return GetComponent<StageClearEffect>().StartCoroutine(GetComponent<StageClearEffect>().ShowNextStage());
		}
		GetComponent<StageClearEffect>().StartCoroutine(GetComponent<StageClearEffect>().LightingNextStage());
		
		// Every fourth unlocked stage may raise the camera and flame by one tier, at most once per
		// tier, tracked by the "UpIn" key.
		if(PlayerPrefs.GetInt("nextStage") % 4 == 0) {
			if(PlayerPrefs.GetInt("UpIn"+PlayerPrefs.GetInt("nextStage")) == 0) //"UpIn"+?が1ならすでに上げたことがある 0なら一回も
			{
				// Raises only when this object is more than 5 units below the height that tier
				// calls for.
				if(transform.position.y < GetComponent<CameraManager>().initPosition.y + flameHeight*Mathf.Min(Mathf.Floor(PlayerPrefs.GetInt("nextStage") / 4.0f), 10)-5) {
					PlayerPrefs.SetInt("UpIn"+PlayerPrefs.GetInt("nextStage"), 1);
					PlayerPrefs.Save();

					// Achievement number is the tier; nextStage 8 sends 2.
					GooglePlayGames.SendMessage("Achievement",(int)Mathf.Floor(PlayerPrefs.GetInt("nextStage") / 4.0f));

					GameObject.Find("SoundManager").SendMessage("PlayRotate");
					iTween.MoveTo(gameObject, iTween.Hash("y", transform.position.y+flameHeight, "space", "World", "time", 1.0f, "delay", 0.05f));
					iTween.MoveTo(GameObject.Find("Flame"), iTween.Hash("y", GameObject.Find("Flame").transform.position.y+flameHeight, "space", "World", "easeType", "easeInOutBack", "time", 1.0f, "delay", 0.05f));
					GetComponent<CameraManager>().SetHomeY(transform.position.y + flameHeight);
					// Waits slightly longer than the 1 s tween plus 0.05 s delay so the move
					// finishes before map input returns.
					yield return new WaitForSeconds(1.2f);

					PlayerPrefs.SetInt("BlinkFlag",1);
				}
			}
		}

		if (PlayerPrefs.GetInt ("nextStage") == maxStage) {
			GooglePlayGames.SendMessage("Achievement", 12);

			PlayerPrefs.SetInt("BlinkFlag",1);
			PlayerPrefs.Save();
		}

		GetComponent<InputManager>().StartCoroutine("OnStartMapInput");
		
		GetComponent<GUIManager>().mapFlag = true;

		GetComponent<ScoreManager>().Reset();
	}
	
	/// <summary>
	/// The default true adds the fail effect and hit sound; the CheckClear callback relies on it.
	/// </summary>
	private IEnumerator OnGameOver (bool backOnlyFlag = true) {
		GetComponent<GUIManager>().stageFlag = false;
		
		GetComponent<ScoreManager>().StopCoroutine("KeepScore");
		GetComponent<CameraManager> ().SetNormalSpeed ();
		
		if (backOnlyFlag) {
			goalTarget.transform.parent.gameObject.GetComponent<BreakTarget>().FailEffect();
			soundManager.SendMessage ("PlayHit");
		}
		
		rotateTarget.SendMessage ("ChangeLayerToDefault");
		GetComponent<MapManager>().Reset ();
		GetComponent<CheckClear>().Reset();

		GetComponent<InputManager>().StopCoroutine("OnStartRotationInput");
		GetComponent<CameraManager>().StopCoroutine("MoveFor");
		
		soundManager.SendMessage ("VolumeDownBGMRhythm");
		
		// Returns the camera to the stage start and then home before map input is turned back on.
		yield return GetComponent<CameraManager>().StartCoroutine(GetComponent<CameraManager>().MoveTo(GetComponent<MapManager>().StartPosition(), GetComponent<MapManager>().StartRotation(), 1.0f));
		yield return GetComponent<CameraManager>().StartCoroutine(GetComponent<CameraManager>().MoveToHome(1.0f));
		GetComponent<InputManager>().StartCoroutine("OnStartMapInput");
		
		GetComponent<GUIManager>().mapFlag = true;

		// The targets and glass are destroyed only after the camera has left the stage.
		DestroyObject(goalTarget);
		DestroyObject(rotateTarget);
		DestroyGlass();

		GetComponent<ScoreManager>().Reset();
	}
	
	private IEnumerator SignalTargets() {
		finger.SendMessage ("BlinkTarget");
		yield return null;
	}
	
	private IEnumerator SignalGoalTargets() {
		finger.SendMessage("BlinkGoalTarget");
		yield return null;
	}
	#endregion
	
	#region Method
	/// <summary>
	/// The rotate target is the goal prefab scaled to 0.6 with a frozen, gravity-free rigidbody. It
	/// uses continuous collision detection and a sphere collider of radius 4, on the "Target"
	/// layer.
	/// </summary>
	private void CreateRotateTarget() {
		rotateTarget = Instantiate(GetComponent<MapManager>().GetGoalPrefab(), Vector3.zero, Quaternion.identity) as GameObject;
		rotateTarget.transform.localScale = new Vector3 (0.6f, 0.6f, 0.6f);
		rotateTarget.AddComponent<Rigidbody>();
		rotateTarget.rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
		rotateTarget.rigidbody.useGravity = false;
		rotateTarget.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		
		rotateTarget.AddComponent<SphereCollider>();
		rotateTarget.GetComponent<SphereCollider>().radius = 4f;
		rotateTarget.layer = LayerMask.NameToLayer("Target");

		// Child objects are moved to the "Target" layer as well, so layer-based checks see the
		// whole model.
		for (int i = 0; i < rotateTarget.transform.childCount; i++)
			rotateTarget.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Target");
		
		rotateTarget.AddComponent<RotationObject>();
		rotateTarget.SendMessage("MoveChildrenToCenter");
		
		GetComponent<CameraManager>().target = rotateTarget;
	}
	
	/// <summary>
	/// Builds a 3x-scale copy of the goal in the given orientation. It is parented to the current
	/// target's box on the current runway; the names are one-based, so target index 0 maps to
	/// "GoalTargetBox1".
	/// </summary>
	private void CreateGoalTarget(Vector3 rotation) {
		goalTarget = Instantiate(GetComponent<MapManager>().GetGoalPrefab(), Vector3.zero, Quaternion.identity) as GameObject;
		goalTarget.AddComponent<ClearEffect>();
		goalTarget.AddComponent<RotationObject>();
		goalTarget.SendMessage("MoveChildrenToCenter");
		goalTarget.transform.eulerAngles = rotation;
		goalTarget.transform.parent = GameObject.Find("runway" + (GetComponent<MapManager>().GetStage()+1)).transform.FindChild ("GoalTargetBox" + (GetComponent<MapManager>().GetTargetIndex()+1));
		goalTarget.transform.localPosition = new Vector3(0f, 8f, -20f);
		goalTarget.transform.localScale = new Vector3 (3, 3, 3);

		// The box's break logic reports back through CheckClear.Check, which may then fire
		// OnTargetClear.
		goalTarget.transform.parent.GetComponent<BreakTarget> ().CheckClear = () => {GetComponent<CheckClear>().Check();};
		goalTarget.transform.parent.GetComponent<BreakTarget> ().Reset ();
	}
	
	/// <summary>
	/// Places one glass in each of boxes 1 to 5 of the current runway and keeps them so
	/// DestroyGlass can remove them.
	/// </summary>
	private void CreateGlass() {
		for(int i = 0; i < 5; i++)
		{
			GameObject glass = Instantiate (glassPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			glass.transform.parent = GameObject.Find("runway"+(GetComponent<MapManager>().GetStage()+1)).transform.FindChild ("GoalTargetBox"+(i+1));
			glass.transform.localPosition = Vector3.zero;
			glass.transform.localEulerAngles = Vector3.zero;
			glass.transform.localScale = new Vector3(2.0f, 2.1f, 83.3334f);
			glasses.Add(glass);
		}
	}
	
	private void DestroyGlass() {
		for(int i = 0; i < glasses.Count; i++)
		{
			DestroyObject(glasses[i]);
		}
		// Clearing the list stops the next CreateGlass from tracking objects that were already
		// destroyed.
		glasses.Clear();
	}

	private void OnTargetClear() {
		// The index is advanced before a new goal is created, so that goal goes into the next box.
		GetComponent<MapManager>().IncrementTargetIndex();
		goalTarget.SendMessage ("StartEffect");
		goalTarget.transform.parent.gameObject.GetComponent<BreakTarget>().BreakIt();
		// Either starts the clear sequence or builds the next goal from the checker's next
		// rotation.
		if (GetComponent<CheckClear>().IsStageClear()) {
			StartCoroutine (OnStageClear());
		} else {
			CreateGoalTarget(GetComponent<CheckClear>().GetClearRotation ());
		}
		GetComponent<CameraManager>().SetNormalSpeed();
	}

	/// <summary>
	/// Flips every child renderer's visibility, so calling it twice restores the original state.
	/// </summary>
	private void ToggleRotateTargets() {
		for (int i = 0; i < rotateTarget.transform.childCount; i++)
			rotateTarget.transform.GetChild(i).renderer.enabled = !rotateTarget.transform.GetChild(i).renderer.enabled;
	}
	
	private void ToggleGoalTargets() {
		for (int i = 0; i < goalTarget.transform.childCount; i++)
			goalTarget.transform.GetChild(i).renderer.enabled = !goalTarget.transform.GetChild(i).renderer.enabled;
		
	}
	#endregion

	#region PublicMethod
	/// <summary>
	/// Returns the cached value, kept in step with "nextStage" in Start and OnStageClear.
	/// </summary>
	public int GetNextStage() {
		return nextStage;
	}
	
	public void StopBlink () {
		blinkEffect.SendMessage ("StopBlink");
	}
	
	public void StartBlink () {
		blinkEffect.SendMessage ("StartBlink");
	}
	
	public void StartConstellation () {
		finger.SendMessage ("SelectConstellation");
	}
	
	public void StopConstellation () {
		finger.SendMessage ("StopSelectConstellation");
	}
	#endregion
}
