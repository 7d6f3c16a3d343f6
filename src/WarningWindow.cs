using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The editor's warning popup: a message, and the answer buttons (such as discarding unsaved
/// changes) shown only when the warning asks for a choice.
/// </summary>
public class WarningWindow : MonoBehaviour
{
    public Text message;
    public GameObject answerButtons;

    public void SetWindow(string text, bool showAnswers)
    {
        message.text = text;
        answerButtons.SetActive(showAnswers);
    }
}
