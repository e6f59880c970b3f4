/*
 * Full-screen counterpart of the confirmation dialog: cancel and confirm clicks become events, and
 * closing is left to the listeners.
 */
using System;
using UnityEngine;

public class ConfirmScreen : UIScreen
{
    public UIButton cancelButton;
    public UIButton confirmButton;

    public event Action<ConfirmScreen> onCancelClicked;
    public event Action<ConfirmScreen> onConfirmClicked;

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
            // Escape cancels only when pressed and released while the screen is shown; isFocused
            // remembers the press across frames until the release arrives.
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
