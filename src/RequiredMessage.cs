/*
 * Panel listing the names of required items under a header, resizing its nine-slice background to
 * fit them. AddElements fills the labels and Hide clears the list. Both end in UpdateList, which
 * lays out and shows the panel only when it is shown and has at least one entry.
 */
using UnityEngine;

public class RequiredMessage : UIContainer
{
    public UIContainer headerView;
    public UIView backgroundView;
    public PlaneNineEditor backgroundEditor;
    public float headerHeight;
    public float borderOffset;
    public float elementOffset;

    public UIText[] elementLabels;

    private int activeElements = 1;
    bool hidden { get { return activeElements == 0; } }
    //-------------------------------------------------------------------------------------------------
    public override bool show
    {
        get
        {
            return base.show;
        }
        set
        {
            gameObject.layer = value ? 30 : 31;

            // Header, background and the first activeElements labels follow the value, but they
            // appear only while the list is non-empty.
            var showList = value && activeElements > 0;
            headerView.show = showList;

            backgroundView.show = showList;

            for( int i = 0; i < elementLabels.Length; i++ )
            {
                elementLabels[i].show = showList && (i < activeElements);
            }
        }
    }

    //-------------------------------------------------------------------------------------------------
    public void AddElements( params string[] elements )
    {
        activeElements = elements.Length;
        // Labels past the number of elements are hidden; elements beyond the label count get no
        // label.
        for( int i = 0; i < elementLabels.Length; i++ )
        {
            if ( i < activeElements )
            {
                elementLabels[i].text = elements[i];
            }
            else
            {
                elementLabels[i].show = false;
            }
        }
        UpdateList();
    }
    //-------------------------------------------------------------------------------------------------
    public void Hide()
    {
        activeElements = 0;
        UpdateList();
    }
    //-------------------------------------------------------------------------------------------------
    private void UpdateList()
    {
        var showList = (show && activeElements > 0);

        headerView.show = showList;
        backgroundView.show = showList;

        Vector3 offset = Vector3.zero;

        if ( showList )
        {
            var size = backgroundEditor.size;
            // Height is the header plus a border on each side plus one row per element: with
            // header 1, border 0.5, row 0.8 and two elements it is 3.6.
            size.y = headerHeight + borderOffset * 2 + elementOffset * activeElements;
            // The header sits one border plus its own height below the top edge, 0.3 above centre
            // in that example. Each label goes one row further down, at -0.5 and -1.3.
            var headerOffset = Vector3.up * (size.y / 2 - (borderOffset + headerHeight));
            headerView.localPosition = headerOffset;
            offset = headerOffset;
            backgroundEditor.size = size;
        }

        for( int i = 0; i < elementLabels.Length; i++ )
        {
            if ( showList )
            {
                elementLabels[i].show = (i < activeElements);
                elementLabels[i].localPosition = offset + Vector3.down * ((i + 1) * elementOffset);
            }
            else
            {
                elementLabels[i].show = false;
            }
        }
    }    
}
