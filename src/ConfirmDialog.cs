/*
 * Two-button confirmation dialog that forwards cancel and confirm clicks as events without closing
 * itself, and treats a full Escape press made while shown as cancel.
 */
using UnityEngine;
using System;

public class ConfirmDialog : UIDialog
{
    public UIButton cancelButton;
    public UIButton confirmButton;

    public event Action<ConfirmDialog> onCancelClicked;
    public event Action<ConfirmDialog> onConfirmClicked;

    void Start()
    {
        cancelButton.onClicked += (button) => {
            if ( onCancelClicked != null )
                onCancelClicked( this );
        };

        confirmButton.onClicked += (button) => {
            if ( onConfirmClicked != null )
                onConfirmClicked( this );
        };
    }

    void Update()
    {
        if ( showed == true )
        {
            // Both key-down and key-up must happen while shown, so an Escape held from before the
            // dialog opened does not cancel it on release.
            if ( Input.GetKeyDown( KeyCode.Escape ) )
            {
                isFocused = true;
            }
            if ( isFocused == true && Input.GetKeyUp( KeyCode.Escape ) )
            {
                isFocused = false;

                if ( onCancelClicked != null )
                    onCancelClicked( this );
            }
        }
    }
}
