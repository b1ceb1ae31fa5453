/*
 * Just before each render, moves the object camOffset units along the line toward the
 * main-camera-tagged object. It restores the saved position after rendering, so only the drawn
 * position shifts.
 */
using UnityEngine;

[AddComponentMenu("Sunrise/Effect/EF_CameraZoffset")]
public class EF_CameraZoffset : MonoBehaviour {

    public float camOffset;

    private GameObject setCamera;
    private Vector3 oldPos;

    void Start() {
        setCamera = GameObject.FindGameObjectWithTag("MainCamera");
    }

    void OnWillRenderObject() {
        oldPos = transform.position;
        Vector3 direction = Vector3.Normalize(setCamera.transform.position - transform.position);

        transform.position = transform.position + direction * camOffset;
    }

    void OnRenderObject() {
        transform.position = oldPos;
    }

}
