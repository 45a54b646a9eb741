/*
 * Invokes one UnityEvent chosen at random from a serialized array; a null or empty array does
 * nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class RandomizeEventsModule : MonoBehaviour
{
    [SerializeField] private UnityEvent[] EventsToBeRandomlyInvoked;

    public void Randomize()
    {
        if(EventsToBeRandomlyInvoked != null && EventsToBeRandomlyInvoked.Length > 0)
        {
            EventsToBeRandomlyInvoked[Random.Range(0, EventsToBeRandomlyInvoked.Length)].Invoke();
        }
    }
}
