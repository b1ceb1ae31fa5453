using UnityEngine;

public class EF_LookAtCameraoffset : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public Quaternion LookAtCam(Vector3 basePos)
	{
		GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
		return Quaternion.FromToRotation(Vector3.forward,cam.transform.position - basePos);
	}
}
