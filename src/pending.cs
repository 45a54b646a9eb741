using UnityEngine;

public class pending : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Turns 5 degrees about -z every frame, so the speed depends on frame rate.
        gameObject.transform.Rotate(5 * Vector3.back);
    }
}
