/*
 * Turns off the GameObject held in currentGAmeObject when DisableGameCurrentObject is called.
 */
using UnityEngine;

public class AnimEvents : MonoBehaviour
{
    public GameObject currentGAmeObject;

    public void DisableGameCurrentObject()
    {
        currentGAmeObject.SetActive(false);

    }
}
