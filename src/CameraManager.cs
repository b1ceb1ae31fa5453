/*
 * Moves the camera with coroutines. MoveTo eases position and rotation linearly over a given time.
 * MoveFor drifts at the current speed, which SpeedUp and SetNormalSpeed switch between 8 and 30
 * units a second. Awake stores initPosition and the starting rotation as home, and SetHomeY
 * changes only its height. After every move, LateUpdate puts target at a fixed offset in front of
 * the camera, so the cube travels and turns with it.
 */
using UnityEngine;
using System;
using System.Collections;

public class CameraManager : MonoBehaviour {
	public Vector3 initPosition;
	public GameObject target;
	public float rotateTimeToPictures;
	public Action afterRotateToGUI;

	private Vector3 homePosition;
	private Quaternion homeRotation;
	private float speed;

	private readonly float normalSpeed = 8.0f;
	private readonly float fastSpeed = 30.0f;
	private readonly Vector3 targetOffset = new Vector3(0, -1.5f, 31.5f);
	private readonly Quaternion picturesRotation = Quaternion.Euler(-60, 0, 0);

	#region EngineMethods
	void Awake () {
		homePosition = initPosition;
		homeRotation = transform.rotation;
		speed = normalSpeed;
	}

	void LateUpdate () {
		// The offset turns with the camera; unrotated, the target sits 31.5 ahead of the camera
		// and 1.5 below it.
		if(target != null)
			target.transform.position = transform.position + transform.rotation * targetOffset;
	}
	#endregion

	#region Coroutine
	public IEnumerator MoveToHome(float time) {
		return MoveTo(homePosition, homeRotation, time);
	}

	public IEnumerator MoveTo(Vector3 position, Quaternion rotation, float time) {
		Vector3 fromPosition = transform.position;
		Quaternion fromRotation = transform.rotation;
		// Inside the loop t / time stays below 1, so the two lines after it snap to the exact
		// goal; a time of 0 or less skips straight to the snap.
		for(float t = 0; t < time; t += Time.deltaTime) {
			transform.position = Vector3.Lerp(fromPosition, position, t / time);
			transform.rotation = Quaternion.Slerp(fromRotation, rotation, t / time);
			yield return null;
		}
		transform.position = position;
		transform.rotation = rotation;
	}

	public IEnumerator MoveFor(Vector3 direction) {
		// This never ends by itself; the camera keeps drifting until the coroutine is stopped.
		while(true) {
			transform.position += direction * speed * Time.deltaTime;
			yield return null;
		}
	}

	private IEnumerator RotateToGUIIE() {
		yield return StartCoroutine(MoveTo(transform.position, picturesRotation, rotateTimeToPictures));
		// This runs only after the one-second tilt to -60 degrees of pitch has finished.
		afterRotateToGUI();
	}
	#endregion

	#region PublicMethod
	public void SetHomeY(float y) {
		homePosition.y = y;
	}

	public Vector3 GetHomePosition() {
		return homePosition;
	}

	public void SpeedUp() {
		speed = fastSpeed;
	}

	public void SetNormalSpeed() {
		speed = normalSpeed;
	}

	public void RotateToGUI() {
		StartCoroutine(RotateToGUIIE());
	}

	public void RotateToInit() {
		StartCoroutine(MoveTo(transform.position, homeRotation, rotateTimeToPictures));
	}
	#endregion
}
