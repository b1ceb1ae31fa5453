/*
 * Turns the object by quarter turns about world axes, each easing over 0.15 seconds, and can
 * recentre and relayer its children. A Turn made during a running turn only adds to goalRotation.
 * The coroutine already running then heads for the combined goal, and no second one starts.
 */
using UnityEngine;
using System.Collections;

public class RotationObject : MonoBehaviour {
	private Quaternion goalRotation;
	private bool turning;

	private readonly float turnTime = 0.15f;

	#region PublicMethod
	public void MoveChildrenToCenter() {
		Vector3 center = Vector3.zero;
		for(int i = 0; i < transform.childCount; i++)
			center += transform.GetChild(i).localPosition / transform.childCount;
		for(int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).localPosition -= center;
	}

	public void ChangeLayerToDefault() {
		gameObject.layer = LayerMask.NameToLayer("Default");
		for(int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Default");
	}

	// A quarter turn about a world axis; the turn multiplies from the left.
	public void Turn(Vector3 axis) {
		// Only a fresh turn starts from the current rotation; two quick flicks the same way end
		// 180 degrees from the start.
		if(!turning)
			goalRotation = transform.rotation;
		goalRotation = Quaternion.AngleAxis(90, axis) * goalRotation;
		if(!turning)
			StartCoroutine(TurnIE());
	}
	#endregion

	#region Coroutine
	private IEnumerator TurnIE() {
		turning = true;
		Quaternion fromRotation = transform.rotation;
		for(float t = 0; t < turnTime; t += Time.deltaTime) {
			transform.rotation = Quaternion.Slerp(fromRotation, goalRotation, t / turnTime);
			yield return null;
		}
		transform.rotation = goalRotation;
		turning = false;
	}
	#endregion
}
