/*
 * Holds one string and copies it to a UI Text, a TextMesh, or both whenever it changes. Every
 * change goes through the write-only SetTextToDisplay property, which stores the value and
 * refreshes the assigned outputs. The DisplayText overloads format values read from a
 * CounterModule, a RandomizeNumbers or a TimerModul.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValueDisplayer : MonoBehaviour
{
    private string currentDisplayedText;
    [SerializeField] private Text displayText2D; // Used for 2D
    [SerializeField] private TextMesh displayText3D; // Used for 3D

    public string GetCurrentDisplayedText { get { return currentDisplayedText; } }

    public string SetTextToDisplay { set { currentDisplayedText = value; DisplayCurrentTextValue(); } }

    public void DisplayText(CounterModule counterModule)
    {
        SetTextToDisplay = counterModule.GetCurrentValue.ToString();
    }
    public void DisplayText(string newText)
    {
        SetTextToDisplay = newText;
    }

    public void DisplayText(RandomizeNumbers randomizeNumbers)
    {
        SetTextToDisplay = randomizeNumbers.GetRandomizedNumber.ToString();
    }

    public void DisplayText(TimerModul timerModule)
    {
        // Only the step timer updates GetCurrentTime, and float ToString uses the current culture,
        // so 2.5 may show as 2,5.
        SetTextToDisplay = timerModule.GetCurrentTime.ToString();
    }

    public void AppendTextToStart(string appendText)
    {
        // Concatenation treats a null current text as empty, so appending after RemoveExistigText
        // gives just the new text.
        SetTextToDisplay = appendText + GetCurrentDisplayedText;
    }
    public void AppendTextToEnd(string appendText)
    {
        SetTextToDisplay = GetCurrentDisplayedText + appendText;
    }

    public void RemoveExistigText()
    {
        SetTextToDisplay = null; 
    }

    public void DisplayCurrentTextValue()
    {
        // Either output may be unassigned, and each is updated only when set.
        if (displayText2D != null)
        {
            displayText2D.text = GetCurrentDisplayedText;
        }
        if (displayText3D != null)
        {
            displayText3D.text = GetCurrentDisplayedText;
        }
    }
}
