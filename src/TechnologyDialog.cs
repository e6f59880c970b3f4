/*
 * Dialog presenting a newly reached technology: callers set title and description and render into
 * icon, and the done button closes it.
 */
using UnityEngine;

public class TechnologyDialog : UIDialog
{
    private const int DEFAULT_BUFFER = 16;

    public UIView iconView;

    public UIText titleText;
    public UIText infoText;

    public UIButton doneButton;

    private RenderTexture renderTexture;

    public int iconSize = 200;

    /// <summary>
    /// Created on first access as a square texture of iconSize with a 16-bit depth buffer, then
    /// bound to iconView; changing iconSize afterwards has no effect.
    /// </summary>
    public RenderTexture icon
    {
        get
        {
            if(renderTexture == null)
            {
                renderTexture = new RenderTexture(iconSize, iconSize, DEFAULT_BUFFER);
                iconView.texture = renderTexture;
            }

            return renderTexture;
        }
    }

    public string title { set { titleText.text = value; } }

    public string description { set { infoText.text = value; } }

    private void Start()
    {
        doneButton.onClicked += (a) => Close();
    }
}
