using UnityEngine;

public class Billboard : MonoBehaviour
{
    private Camera mainCamera;

    private void Start() {
        mainCamera = Camera.main;
    }

    private void LateUpdate() {
        Vector3 targetPos = mainCamera.transform.position;
        Vector3 startPos = transform.position;
        // Copying the billboard's own y into the camera position keeps the look direction level,
        // so the object turns only around its vertical axis.
        targetPos.y = startPos.y;

        transform.LookAt(targetPos);
    }
}
