/*
 * Lists corporations with their scenario progress and reports the clicked one by its index in the
 * button list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CorporationsScreen : UIScreen
{
    public UIButton closeButton;
    public List<UIText> progressLabels;
    public List<UIButton> corporationsButtons;

    public event Action<CorporationsScreen, int> onCorporationSelected;

    //-------------------------------------------------------------------------------------------------
    void Start()
    {
        closeButton.onClicked += ( button ) => { Close(); };

        for( int i = 0; i < corporationsButtons.Count; i++ )
        {
            corporationsButtons[i].onClicked += OnCorporationButtonClicked;
        }
    }
    //-------------------------------------------------------------------------------------------------
    void OnCorporationButtonClicked( UIButton button )
    {
        // Only buttons from this list are subscribed, so the reported index is never -1.
        if ( onCorporationSelected != null )
            onCorporationSelected( this, corporationsButtons.IndexOf(button) );
    }

    public override void ViewDidAppear()
    {
        for( int i = 0; i < progressLabels.Count; i++ )
        {
            // Label i shows the progress of scenario i as a rounded percentage, so 0.456 becomes
            // "46%". The labels refresh each time the screen appears.
            progressLabels[i].text = string.Format( "{0}%", Mathf.RoundToInt( DominationScenario.GetScenarioProgress(i) * 100 ) );
        }
    }
}
