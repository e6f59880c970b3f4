/*
 * Element whose child elements are visible only while it is shown and has at least one connection.
 */
using UnityEngine;

public class UIJoint : UIElement
{
    public UIElement[] elements;

    private int connections;

    public void AddConnection()
    {
        connections++;
        // Reassigning show reapplies visibility, so the children appear once the first connection
        // is added.
        show = show;
    }

    public override bool show
    {
        get
        {
            return base.show;
        }
        set
        {
            base.show = value;

            for(int i=0;i<elements.Length;i++)
            {
                elements[i].show = value && (connections > 0);
            }
        }
    }
}
