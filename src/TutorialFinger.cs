/*
 * Shows and hides the tutorial hand and marker objects for the stage-select, rotate, speed-up and
 * first-stage steps. Start hides the Tap and Flick hands, sets their animations to ping-pong, and
 * caches the GUIManager and the UI camera. Each step method then turns on a hand and places it at
 * a fixed local pose, and the matching Stop method turns it off. StopSpeedUp also hides the two
 * blinking markers placed by BlinkGoalTarget and BlinkTarget.
 */
using UnityEngine;

public class TutorialFinger : MonoBehaviour {
    public GameObject Tap;
    public GameObject Flick;
    public GameObject GoalTarget;
    public GameObject Target;

    private GUIManager guiManager;
    private Camera uiCamera;

    public readonly Vector3 selectMapPosition = new Vector3(-0.95f, -2.25f, 10);
    public readonly Vector3 selectConstellationPosition = new Vector3(1.3f, 3.4f, 10);

    public readonly Vector3 rotateRightPosition = new Vector3(-3.5f, -8.3f, 22.6f);
    public readonly Vector3 rotateRightRotation = new Vector3(0, 0, 180);

    public readonly Vector3 rotateUpPosition = new Vector3(0, -3, 22);
    public readonly Vector3 rotateUpRotation = new Vector3(0, 0, 90);

    public readonly Vector3 slideUpPosition = new Vector3(0, 0, 4);
    public readonly Vector3 slideDownPosition = new Vector3(0, 0, 4);

    public readonly Vector3 speedUpPosition = new Vector3(0, -4, 10);
    public readonly Vector3 goalTargetPosition = new Vector3(0, 0.01f ,0);
    public readonly Vector3 goalTargetRotation = new Vector3(0, 90, 0);
    public readonly Vector3 goalTargetScale = new Vector3(0.6f, 0.58f, 0);
    public readonly Vector3 targetPosition = new Vector3(0, -1.5f, 31.5f);
    public readonly Vector3 targetRotation = new Vector3(0, 0, 270);
    public readonly Vector3 targetScale = new Vector3(0.4f, 0.345f, 0);



    // Use this for initialization
    void Start () {
        Tap.SetActive(false);
        // PingPong makes the tap and flick animations play back and forth instead of stopping at
        // the end.
        Tap.animation["tap"].wrapMode = WrapMode.PingPong;
        Flick.SetActive(false);
        Flick.animation["flick"].wrapMode = WrapMode.PingPong;

        guiManager = GetComponent<GUIManager>();
        // Needs a GameObject named UICamera that has a camera; SelectConstellation depends on it.
        uiCamera = GameObject.Find("UICamera").camera;
    }
	
    /***********STAGE SELECT***********/
    public void SelectMap() {
        Tap.SetActive(true);
        Tap.transform.localPosition = selectMapPosition;
    }

    public void StopSelectMap() {
        Tap.SetActive(false);
    }

    public void SelectConstellation() {
        Tap.SetActive(true);
        // Turns the GUIManager's screen point into a point 10 units in front of the UI camera, the
        // same z as the fixed tap positions, and assigns it as the local position.
        Tap.transform.localPosition = uiCamera.ScreenToWorldPoint(new Vector3(guiManager.GetTapTutorialPosition().x, guiManager.GetTapTutorialPosition().y, 10));
    }

    public void StopSelectConstellation() {
        Tap.SetActive(false);
    }


    /***********ROTATE***********/
    public void RotateRight() {
        Flick.SetActive(true);
        // The right flick is the hand rotated 180 degrees about z; RotateUp uses 90.
        Flick.transform.localPosition = rotateRightPosition;
        Flick.transform.localEulerAngles = rotateRightRotation;
    }

    public void StopRotateRight() {
        Flick.SetActive(false);
    }

    public void RotateUp() {
        Flick.SetActive(true);
        Flick.transform.localPosition = rotateUpPosition;
        Flick.transform.localEulerAngles = rotateUpRotation;
    }

    public void StopRotateUp() {
        Flick.SetActive(false);
    }

    public void RotateDown() {

    }

    public void StopRotateDown() {
    }

    /**************SPEED UP**************/
    public void SpeedUp() {
        Tap.SetActive(true);
        Tap.transform.localPosition = speedUpPosition;
    }

    public void StopSpeedUp() {
        Tap.SetActive(false);
        // Also hides the stage-1 markers, so ending the speed-up step clears them.
        GoalTarget.SetActive(false);
        Target.SetActive(false);
    }

    /**************SLIDE**************/
    public void SlideUp() {
    }

    public void StopSlideUp() {
    }

    public void SlideDown() {
    }

    public void StopSlideDown() {
    }

    public void BlinkGoalTarget() {//stage1専用
        // Parented to the goal box only so that the local pose below is relative to it; this path
        // must exist under runway1.
        GoalTarget.transform.parent = GameObject.Find("runway1").transform.Find("GoalTargetBox1/Object00(Clone)");
        GoalTarget.transform.localPosition = goalTargetPosition;
        GoalTarget.transform.localEulerAngles = goalTargetRotation;
        GoalTarget.transform.localScale = goalTargetScale;
        // Unparenting keeps the world pose, so the marker stays in place but no longer follows the
        // box.
        GoalTarget.transform.parent = null;
        GoalTarget.SetActive(true);
        GoalTarget.animation.Play("Blink");
    }

    public void BlinkTarget() {//stage1専用
        // Stays parented to the main camera's child named Camera, so the marker moves with the
        // view.
        Target.transform.parent = Camera.main.transform.Find("Camera");
        Target.transform.localPosition = targetPosition;
        Target.transform.localEulerAngles = targetRotation;
        Target.transform.localScale = targetScale;
        Target.SetActive(true);
        Target.animation.Play("Blink");
    }
}
