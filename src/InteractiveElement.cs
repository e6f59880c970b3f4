/*
 * Base for scene objects that register themselves with InteractiveElementController. Subclasses
 * call RegisterElement and UnregisterElement, and registration is skipped when no controller is
 * found. pivot and bound describe a sphere, drawn as a gizmo when the object is selected.
 */
using UnityEngine;


public class InteractiveElement : AObject
{
    public bool disable;
    public bool movable;
    public int  priority;

    public float bound = 1f;

    /// <summary>
    /// Defaults to the object's position; subclasses can override it, and the gizmo follows the
    /// override.
    /// </summary>
    public virtual Vector3 pivot
    {
        get
        {
            return position;
        }
    }


    protected void RegisterElement()
    {
        InteractiveElementController controller = InteractiveElementController.Find();

        if (controller != null)
        {
            controller.AddElement(this);
        }
    }

    protected void UnregisterElement()
    {
        InteractiveElementController controller = InteractiveElementController.Find();

        if (controller != null)
        {
            controller.RemoveElement(this);
        }
    }

    /// <summary>
    /// Does nothing here; subclasses override it to react to selection.
    /// </summary>
    public virtual void SetSelect(bool value)
    {
    }


    // Debug

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(pivot, bound);
    }
}
