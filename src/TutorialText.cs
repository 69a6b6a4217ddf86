/*
 * One tutorial step: the text to show and a UnityEvent of actions tied to it.
 */
using UnityEngine.Events;

[System.Serializable]
public class TutorialText
{
    public string text;
    public UnityEvent function;
}
