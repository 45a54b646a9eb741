/*
 * Turns on the device gyroscope at Start and exposes itself through a static Instance set in
 * Awake, along with a settable Origin rotation.
 */
using UnityEngine;

public class GyroControll : MonoBehaviour
{
    public Quaternion planeRotation;
    private float Y_angle;
    private static GyroControll instance;
    private Quaternion origin;

    public static GyroControll Instance
    {
        get
        {
            return instance;
        }
    }
    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Input.gyro.enabled = true;
        Y_angle = transform.eulerAngles.y;
    }

    public Quaternion Origin
    {
        get
        {
            return origin;
        }
        set
        {
            origin = value;
        }
    }

    /// <summary>
    /// A quaternion and its negation describe one rotation, so negating z and w gives the same
    /// rotation as (-x, -y, z, w).
    /// </summary>
    static Quaternion ConvertRotation(Quaternion q)
    {
        return new Quaternion(q.x, q.y, -q.z, -q.w);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
