using System;
using System.Linq;

/// <summary>
/// Shows an alert with up to two action buttons and a cancel button, and reports which action
/// button was tapped.
/// </summary>
public static class AlertHelper
{
    /// <summary>
    /// The titles go on action1 and action2 in order, and an action button calls callback with its
    /// title and index. Cancel only closes the alert, so "Cancel" beside "Buy" buys nothing. With no
    /// button titles the cancel button is the only button and calls callback(cancelTitle, 0), which
    /// is how "Try Again" retries.
    /// </summary>
    public static void ShowAlert(AlertPanel panel, string title, string message, string[] buttonTitles, Action<string, int> callback, string cancelTitle)
    {
        if (buttonTitles.Length == 0)
        {
            panel.ShowAlert(title, message, null, null, cancelTitle, null, null, () => callback(cancelTitle, 0));
            return;
        }

        // A missing second title is null, which hides that button.
        string action1Title = buttonTitles[0];
        string action2Title = buttonTitles.ElementAtOrDefault(1);
        panel.ShowAlert(title, message, action1Title, action2Title, cancelTitle, () => callback(action1Title, 0), () => callback(action2Title, 1), null);
    }
}
