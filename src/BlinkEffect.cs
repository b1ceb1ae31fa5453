/*
 * Shows its renderer for the first half of each one-second period, and only while the BlinkFlag
 * pref is 1.
 */
using UnityEngine;

public class BlinkEffect : MonoBehaviour {
	private readonly float period = 1.0f;

	#region PublicMethod
	public void StopBlink() {
		renderer.enabled = false;
	}

	public void StartBlink() {
		renderer.enabled = PlayerPrefs.GetInt("BlinkFlag") == 1 && Time.time % period < period / 2;
	}
	#endregion
}
