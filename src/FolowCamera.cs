/*
 * Turns this object toward the camera every frame and drops the pitch so it stays upright.
 */
using UnityEngine;

public class FolowCamera : MonoBehaviour
{
    public GameObject cam;
    Transform angels;
    // Update is called once per frame
    void Update()
    {
        transform.LookAt(cam.transform);
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
    }
}
