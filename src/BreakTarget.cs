/*
 * A gate's trigger that reacts once per arming. When a collider on the Target layer enters while
 * armed, it disarms and calls CheckClear. BreakIt hides the gate's Glass(Clone) child, and
 * FailEffect tints it red.
 */
using UnityEngine;
using System;

public class BreakTarget : MonoBehaviour {
	public Action CheckClear;

	private bool armed;

	private readonly Color failColor = new Color(1, 0, 0, 0.5f);

	#region EngineMethods
	void OnTriggerEnter(Collider other) {
		if(armed && other.gameObject.layer == LayerMask.NameToLayer("Target")) {
			armed = false;
			CheckClear();
		}
	}
	#endregion

	#region PublicMethod
	public void Reset() {
		armed = true;
	}

	public void BreakIt() {
		Glass().renderer.enabled = false;
		GameObject.Find("SoundManager").GetComponent<SoundManager>().PlaySuccess();
	}

	public void FailEffect() {
		Renderer glass = Glass().renderer;
		// The tint goes onto a new copy of the material, so the material object the glass was
		// using keeps its colour.
		glass.material = new Material(glass.material);
		glass.material.color = failColor;
	}
	#endregion

	private Transform Glass() {
		return transform.Find("Glass(Clone)");
	}
}
