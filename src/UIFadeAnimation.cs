/*
 * Fades a set of UI elements by evaluating an alpha curve over aminationTime seconds, driven by
 * the base class update loop.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFadeAnimation : UIAnimation
{
  public UIElement[] fadeElements;
  public Transform rootTransform;

  public AnimationCurve fadeAnimationCurve;

  public float aminationTime = 1.0f;
  private float timer;

  protected override void OnStart()
  {
    // The timer counts down from aminationTime, so progress runs from 0 up to 1.
    timer = aminationTime;
    SetAlpha(fadeAnimationCurve.Evaluate(0.0f));
  }

  protected override void OnUpdate(float deltaTime)
  {
    timer -= deltaTime;
    // With aminationTime 1 and timer 0.25, progress is 0.75; clamping makes it exactly 1 once the
    // timer reaches zero, which lets the equality check below end the animation.
    float progress = Mathf.Clamp01(1.0f - (timer / aminationTime));

    SetAlpha(fadeAnimationCurve.Evaluate(progress));

    if (progress == 1.0f)
    {
      Finish();
    }
  }

  [ContextMenu("Get Elements")]
  private void GetElements()
  {
    List<UIElement> elementsList = new List<UIElement>();

    elementsList.AddRange(rootTransform.GetComponentsInChildren<UIView>());
    elementsList.AddRange(rootTransform.GetComponentsInChildren<UIText>());
    elementsList.AddRange(rootTransform.GetComponentsInChildren<UIProgressBar>());

    fadeElements = elementsList.ToArray();
  }

  private void SetAlpha(float value)
  {
    for (int i = 0; i < fadeElements.Length; i++)
    {
      fadeElements[i].SetAlphaParam(value);
    }
  }
}
