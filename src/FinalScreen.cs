/*
 * Shows the end-of-battle screen, either with a VICTORY or DEFEAT header in completeColor at size
 * 50, or with any message text in messageColor at size 40. Each call updates the message before
 * showing the screen.
 */
using UnityEngine;

public class FinalScreen : UIScreen 
{
    private const string VICTORY = "VICTORY";
    private const string DEFEAT = "DEFEAT";

    private const float HEADER_FONT_SIZE = 50;
    private const float MESSAGE_FONT_SIZE = 40;

    public UIDynamicMessage message;
    public Color completeColor = Color.yellow;
    public Color messageColor = Color.white;

    public void ShowComplete(bool victory)
    {
        message.Show(victory ? VICTORY : DEFEAT, completeColor, HEADER_FONT_SIZE);
        Show();
    }

    public void ShowMessage(string text)
    {
        message.Show(text, messageColor, MESSAGE_FONT_SIZE);
        Show();
    }
}
