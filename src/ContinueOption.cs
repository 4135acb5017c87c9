using UnityEngine;

/// <summary>
/// One way to keep playing on the continue prompt: the button to show and the label under it,
/// with the label's text.
/// </summary>
public class ContinueOption
{
    public string Text { get; private set; }
    public GameObject Button { get; private set; }
    public GameObject Label { get; private set; }

    public ContinueOption(string text, GameObject button, GameObject label)
    {
        Text = text;
        Button = button;
        Label = label;
    }
}
