/*
 * Picks a random int from a serialized array, which can be filled once from an inclusive range. It
 * stores the pick in GetRandomizedNumber and raises OnRandomDone. With repeats off, a pick equal
 * to the previous result is redrawn from the remaining entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using System;

/// <summary>
/// Inclusive bounds used to fill the array when range mode is on.
/// </summary>
[System.Serializable]
public class RandomNumbersRange
{
    public int startRandomFrom;
    public int startRandomTo;
}

public class RandomizeNumbers : MonoBehaviour
{
    [SerializeField] private RandomNumbersRange randomNumbersRange;
    public bool useNumbersRangeForRandimizing;
    public bool allowRepeating;

    public UnityEvent OnRandomDone;

    /// <summary>
    /// Starts at 0, so with repeats off a first pick of 0 is also redrawn.
    /// </summary>
    private int prevRandomNumber;
    [SerializeField] private int[] numbersToBeRandomized;

    /// <summary>
    /// Set once the range has filled the array; later changes to the range are not applied again.
    /// </summary>
    private bool arrayWasOverridedWithNumbersRange;
    public int GetRandomizedNumber { get; private set; }
    public void RandomizeBetweenNumbers()
    {
        if(useNumbersRangeForRandimizing == true && randomNumbersRange != null)
        {
            if (arrayWasOverridedWithNumbersRange == false)
            {
                OverrideArrayContentWithNumbersRange();
            }
        }
        // Any non-empty array gives a pick; an empty one picks nothing and fires no event.
        if (numbersToBeRandomized != null && numbersToBeRandomized.Length > 0)
        {
            // Random.Range with int bounds excludes the upper one, so the index always falls
            // inside the array.
            int randIndex = UnityEngine.Random.Range(0, numbersToBeRandomized.Length);
            GetRandomizedNumber = numbersToBeRandomized[randIndex];
            // Without repeats, the same value is not picked twice in a row where another exists.
            if (allowRepeating == false && numbersToBeRandomized.Length > 1)
            {
                if (GetRandomizedNumber == prevRandomNumber)
                {
                    // The drawn slot is removed from a copy, so the second draw cannot hit that
                    // slot again and needs no loop; the array itself is unchanged.
                    List<int> filterListToPreventInfiniteLooping = numbersToBeRandomized.ToList();
                    filterListToPreventInfiniteLooping.RemoveAt(randIndex);
                    randIndex = UnityEngine.Random.Range(0, filterListToPreventInfiniteLooping.Count);
                    GetRandomizedNumber = filterListToPreventInfiniteLooping[randIndex];
                }
            }
            prevRandomNumber = GetRandomizedNumber;
            if(OnRandomDone != null)
            {
                OnRandomDone.Invoke();
            }
        }
    }

    void OverrideArrayContentWithNumbersRange()
    {
        // The array holds every value from start to end. For example, from 2 to 5 gives [2, 3, 4, 5].
        numbersToBeRandomized = new int[Mathf.Abs(randomNumbersRange.startRandomTo - randomNumbersRange.startRandomFrom) + 1];
        for (int i = randomNumbersRange.startRandomFrom; i <= randomNumbersRange.startRandomTo; i++)
        {
            // Subtracting the start maps the first value to slot 0.
            numbersToBeRandomized[i - randomNumbersRange.startRandomFrom] = i;
        }
        arrayWasOverridedWithNumbersRange = true;
    }
}
