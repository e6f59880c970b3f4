/*
 * Dialog whose single done button simply closes it.
 */
using UnityEngine;

public class CongratulationDialog : UIDialog
{
    public UIButton doneButton;

    void Start()
    {
        doneButton.onClicked += ( button ) => { Close(); };
    }
}
