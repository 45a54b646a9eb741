/*
 * Lets a single tap on this object switch it between rotating and dragging, working with
 * ARController and ObjectRotation. Entering rotate mode hides ARController's selection marker,
 * enables ObjectRotation and points it at this object, and turns off QuickDrag. It also lifts the
 * object and shows each child tagged planerot. The next tap undoes these steps, except for the
 * marker and the item reference.
 */
using UnityEngine;

public class ObjClick : MonoBehaviour
{
    public bool clickTed;
    public bool clikeForUP;
    public static ObjClick instance;
    // Start is called before the first frame update
    public void Start()
    {
        instance = this;
    }

    private void OnMouseDown()
    {
        Touch touch = new Touch();
        // A mouse click comes with no touch, and then counts as no single tap.
        if (Input.touchCount > 0)
        {
            touch = Input.GetTouch(0);
        }
        // A press that is not a single tap, or one that comes while selectItemButton is set, only
        // clears that flag.
        if (touch.tapCount == 1 && !ARController.Instance.selectItemButton)
        {
            if (clickTed == false)
            {
                ARController.Instance.itemselected.SetActive(false);
                Debug.Log("click is false setting to true");
                ObjectRotation.instance.can.GetComponent<ObjectRotation>().enabled = true;
                gameObject.GetComponent<ObjClick>().enabled = true;
                gameObject.GetComponent<HedgehogTeam.EasyTouch.QuickDrag>().enabled = false;
                ObjectRotation.instance.item = gameObject;
                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    if (gameObject.transform.GetChild(i).transform.tag == "planerot")
                    {
                        // The lift is applied once per tagged child: two planerot children raise
                        // the object by 0.16 in total, and the other branch lowers it by the same
                        // amount.
                        gameObject.transform.localPosition += new Vector3(0, 0.08f, 0);
                        gameObject.transform.GetChild(i).gameObject.SetActive(true);
                    }
                }
                clickTed = true;
            }
            else
            {
                Debug.Log("click is true setting to false");
                // Disabling ObjectRotation stops its Update, so rotation ends even though its item
                // still refers to this object.
                ObjectRotation.instance.can.GetComponent<ObjectRotation>().enabled = false;
                gameObject.GetComponent<HedgehogTeam.EasyTouch.QuickDrag>().enabled = true;
                clickTed = false;
                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    if (gameObject.transform.GetChild(i).transform.tag == "planerot")
                    {
                        gameObject.transform.localPosition -= new Vector3(0, 0.08f, 0);
                        gameObject.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {

            ARController.Instance.selectItemButton = false;
        }
    }
}
