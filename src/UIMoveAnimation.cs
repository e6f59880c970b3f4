/*
 * Moves and fades several UI elements together: each Element lerps its root's local position
 * between two points and fades its UI components by a curve, all sharing one progress value
 * derived from time. Selecting the object in the editor draws the start and end points as gizmos.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIMoveAnimation : UIAnimation
{
  [System.Serializable]
  public class Element
  {
    [HideInInspector]
    public string name;

    public Transform rootTransform;

    public Vector3 startPosition;
    public Vector3 endPosition;

    public UIElement[] fadeElements;

    public AnimationCurve fadeAnimationCurve;

    public bool moving = true;
    public bool fade = true;

    public void DrawGizmos()
    {
      if (rootTransform != null)
      {
        // The positions are in the parent's space.
        Transform parent = rootTransform.parent;
        // Converting through the parent places gizmos in world space; without a parent the stored
        // points are used as they are.
        Vector3 start = parent != null ? parent.TransformPoint(startPosition) : startPosition;
        Vector3 end = parent != null ? parent.TransformPoint(endPosition) : endPosition;

        Gizmos.color = Color.yellow;
        Gizmos.DrawCube(start, Vector3.one * 5.0f);

        Gizmos.color = Color.cyan;
        Gizmos.DrawCube(end, Vector3.one * 5.0f);

        Gizmos.DrawLine(start, end);
      }
    }

    public Vector3 TransformPoint(Vector3 point)
    {
      // Maps a point from the root's local space into world space, or returns it unchanged when no
      // root is set.
      return rootTransform != null ? rootTransform.TransformPoint(point) : point;
    }

    public void SetProgress(float progress)
    {
      if (moving)
      {
        // Positions are local, so they are relative to the root's parent; progress 0.5 gives the
        // midpoint.
        rootTransform.localPosition = Vector3.Lerp(startPosition, endPosition, progress);
      }

      if (fade)
      {
        SetAlpha(fadeAnimationCurve.Evaluate(progress));
      }
    }

    public void GetViewElements()
    {
      List<UIElement> elementsList = new List<UIElement>();

      elementsList.AddRange(rootTransform.GetComponentsInChildren<UIView>());
      elementsList.AddRange(rootTransform.GetComponentsInChildren<UIText>());
      elementsList.AddRange(rootTransform.GetComponentsInChildren<UIProgressBar>());

      fadeElements = elementsList.ToArray();
    }

    private void SetAlpha(float alpha)
    {
      for (int i = 0; i < fadeElements.Length; i++)
      {
        fadeElements[i].SetAlphaParam(alpha);
      }
    }
  }

  public Element[] elements;
  public float time;
  private float timer;

  protected override void OnStart()
  {
    timer = time;

    for (int i = 0; i < elements.Length; i++)
    {
      elements[i].SetProgress(0.0f);
    }
  }

  protected override void OnUpdate(float deltaTime)
  {
    timer -= deltaTime;
    // Same countdown as the other animations: with time 2 and timer 0.5, progress is 0.75, and
    // every element gets that value.
    float progress = Mathf.Clamp01(1.0f - (timer / time));

    for (int i = 0; i < elements.Length; i++)
    {
      elements[i].SetProgress(progress);
    }

    if (progress == 1.0f)
    {
      Finish();
    }
  }

  [ContextMenu("Get Views Elements")]
  private void GetViewsElements()
  {
    for (int i = 0; i < elements.Length; i++)
    {
      elements[i].GetViewElements();
    }
  }

  private void OnDrawGizmosSelected()
  {
    if (elements != null)
    {
      for (int i = 0; i < elements.Length; i++)
      {
        var element = elements[i];

        // Keeps each element's name matching its root transform, or "None" when unset.
        element.name = element.rootTransform != null ? element.rootTransform.name : "None";
        element.DrawGizmos();
      }
    }
  }
}
