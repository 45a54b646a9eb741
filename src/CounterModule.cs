using UnityEngine;

/// <summary>
/// Counts calls to Count; ValueDisplayer shows the current value.
/// </summary>
public class CounterModule : MonoBehaviour
{
    public int GetCurrentValue { get; private set; }

    public void Count()
    {
        GetCurrentValue++;
    }
}
