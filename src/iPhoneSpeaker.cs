/*
 * Provides a static ForceToSpeaker method whose body is empty, so calls do nothing.
 */
using UnityEngine;

public class iPhoneSpeaker : MonoBehaviour
{
    public static void ForceToSpeaker()
    {
    }
}
