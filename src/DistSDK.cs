using UnityEngine;

public class DistSDK : MonoBehaviour {
	// Use this for initialization
	void Start () {
		GreeServiceTracker.ServiceTracker.SetUserId (SystemInfo.deviceUniqueIdentifier);
	}
}
