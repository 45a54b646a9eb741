/*
 * Draws a line between point0 and point1 every frame. When txt is set, it also places a label
 * showing their distance once and then clears txt. The label sits at the midpoint, moved 0.06 back
 * along z, and turned about its z axis by the line's angle from the x axis.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class lineUpdate : MonoBehaviour
{
    public static lineUpdate instance;

    public GameObject point0;
    public GameObject point1;
    public GameObject point2;
    public GameObject txt3D;

    public LineRenderer line;

    Vector3 start1;
    Vector3 start2;

    Vector3 end1;
    Vector3 end2;

    public bool txt;
    void Start()
    {
        instance = this;
        start1 = point0.transform.position;
        start2 = point1.transform.position;
    }

    void Update()
    {
        line.SetPosition(0, point0.transform.position);
        line.SetPosition(1, point1.transform.position);

        if (txt)
        {
            Debug.LogError(1);
            if (!txt3D.activeInHierarchy)
            {
                txt3D.SetActive(true);
            }
            float deltaX = point1.transform.position.x - point0.transform.position.x;
            // Acos only yields 0 to 180 degrees, so the z test below supplies the sign. For
            // example, point0 (0,0,0) and point1 (1,0,1) give 1/1.414 = 0.707, which is 45 degrees
            // and stays positive, and the label reads 1.41.
            float cos = deltaX / Vector3.Distance(point0.transform.position, point1.transform.position);
            float angle = Mathf.Acos(cos);

            txt3D.transform.position = (point0.transform.position + point1.transform.position) / 2;
            if (point0.transform.position.z > point1.transform.position.z)
            {
                angle = angle * -1;
            }

            txt3D.transform.eulerAngles = new Vector3(txt3D.transform.eulerAngles.x, txt3D.transform.eulerAngles.y, angle * Mathf.Rad2Deg);
            txt3D.transform.position -= new Vector3(0, 0, 0.06f);

            string lengthText = Vector3.Distance(point0.transform.position, point1.transform.position).ToString("0.00######", CultureInfo.InvariantCulture);
            // Keeps two decimals by cutting the text, not rounding: "1.23456" gives "1.23" and 1
            // gives "1.00".
            txt3D.GetComponent<TextMesh>().text = lengthText.Remove(lengthText.IndexOf(".") + 3);
            txt = false;
        }
    }
}
