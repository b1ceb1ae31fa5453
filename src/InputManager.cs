using UnityEngine;
using System.Collections;

public class InputManager : MonoBehaviour {
	private Vector3 pressPosition;

	private readonly float tapDistance = 10.0f;

	#region Coroutine
	private IEnumerator OnSelectMapTutorial() {
		while(TappedStage() != 0)
			yield return null;
		ChooseStage(0);
	}

	private IEnumerator OnStartMapInput() {
		while(true) {
			int stage = TappedStage();
			if(stage >= 0)
				ChooseStage(stage);
			yield return null;
		}
	}

	private IEnumerator OnStartRotationInput() {
		while(true) {
			Act(Gesture(), null, GetComponent<CameraManager>().target);
			yield return null;
		}
	}

	private IEnumerator OnRotateUpTutorial() {
		return Tutorial("up");
	}

	private IEnumerator OnRotateRightTutorial() {
		return Tutorial("right");
	}

	private IEnumerator OnSpeedUpTutorial() {
		return Tutorial("tap");
	}

	// Waits for the wanted gesture on the cube of this stage; after a game over that cube is gone and the wait does nothing.
	private IEnumerator Tutorial(string wanted) {
		GameObject cube = GetComponent<CameraManager>().target;
		while(!Act(Gesture(), wanted, cube))
			yield return null;
	}
	#endregion

	#region Method
	// The gesture that ends in this frame: "tap", "up", "down", "left", "right", or null (also for a touch that a GUI button holds).
	private string Gesture() {
		if(Input.GetMouseButtonDown(0))
			pressPosition = Input.mousePosition;
		if(!Input.GetMouseButtonUp(0) || GUIUtility.hotControl != 0 || GetComponent<GUIManager>().IsPose())
			return null;
		Vector3 move = Input.mousePosition - pressPosition;
		if(Mathf.Abs(move.x) < tapDistance && Mathf.Abs(move.y) < tapDistance)
			return "tap";
		if(Mathf.Abs(move.x) > Mathf.Abs(move.y))
			return move.x > 0 ? "right" : "left";
		return move.y > 0 ? "up" : "down";
	}

	// Does the gesture on the cube's stage when it is the wanted one (any one when wanted is null), and tells whether it did.
	private bool Act(string gesture, string wanted, GameObject cube) {
		if(gesture == null || cube == null || (wanted != null && gesture != wanted))
			return false;
		if(gesture == "tap") {
			GetComponent<CameraManager>().SpeedUp();
			GameObject.Find("SoundManager").GetComponent<SoundManager>().PlaySpeedUp();
		} else {
			Vector3 axis = gesture == "up" ? -Vector3.right : gesture == "down" ? Vector3.right : gesture == "right" ? -Vector3.up : Vector3.up;
			cube.GetComponent<RotationObject>().Turn(GetComponent<MapManager>().StartRotation() * axis);
		}
		return true;
	}

	// The 0-based stage of the unlocked runway tapped in this frame, or -1.
	private int TappedStage() {
		RaycastHit hit;
		if(Gesture() != "tap" || !Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
			return -1;
		for(Transform t = hit.collider.transform; t != null; t = t.parent) {
			if(t.name.StartsWith("runway"))
				return int.Parse(t.name.Substring("runway".Length)) - 1;
		}
		return -1;
	}

	private void ChooseStage(int stage) {
		GetComponent<MapManager>().SetStage(stage);
		GetComponent<GameManager>().StartCoroutine("OnStageStart");
	}
	#endregion
}
