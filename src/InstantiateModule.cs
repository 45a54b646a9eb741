/*
 * Clones a given template GameObject, keeps the clone and raises OnObjectInstantiated; both
 * getters return the transform of the latest clone.
 */
using UnityEngine.Events;
using UnityEngine;

public class InstantiateModule : MonoBehaviour
{
    public UnityEvent OnObjectInstantiated;
    private GameObject instantiatedObject;
    public void InstantiateObject(GameObject templateObject) {
        // The previous clone stays in the scene; only the stored reference moves to the new one.
        instantiatedObject = GameObject.Instantiate(templateObject);
        OnObjectInstantiated.Invoke();
    }
    public Transform GetCreatedObjectTransform { get {
            return instantiatedObject.transform;
        }
    }

    public Transform GetCreatedGameObject { get { return instantiatedObject.transform; } }
}
