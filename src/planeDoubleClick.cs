/*
 * Logs an error-level message whenever this object receives a mouse down.
 */
using UnityEngine;

public class planeDoubleClick : MonoBehaviour
{
    public void OnMouseDown() {
            Debug.LogError("click");
        
    }
}
