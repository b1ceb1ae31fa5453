using UnityEngine;

public class DistSDK : MonoBehaviour {
	// Use this for initialization
	void Start () {
		string osUIID = SystemInfo.deviceUniqueIdentifier;
		
		GreeServiceTracker.ServiceTracker.SetUserId (osUIID);
	}
}
