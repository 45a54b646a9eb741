/*
 * Spins item around its local Y axis from horizontal mouse movement while the primary button is
 * held; ObjClick sets item and toggles this component.
 */
using UnityEngine;

public class ObjectRotation : MonoBehaviour
{
    private float rotSpeed = 115f;
    public GameObject item;
    public GameObject can;

    public static ObjectRotation instance;
    // Start is called before the first frame update
    public void Start()
    {
        instance = this;
    }

    Vector3 tr;

    // Update is called once per frame
    public void Update()
    {
        if (item != null)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    tr = Input.mousePosition;
                }

            }
            if (Input.GetMouseButton(0) && tr != Input.mousePosition)
            {
                // 115 times Deg2Rad is about 2.01, so a Mouse X of 1 lowers the Y angle by about 2
                // degrees.
                float rotX = Input.GetAxis("Mouse X") * rotSpeed * Mathf.Deg2Rad;

                item.transform.localEulerAngles += new Vector3(0, -rotX, 0);
            }
        }
    }
}
