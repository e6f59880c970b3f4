/*
 * Scales the root transform uniformly and fades its UI elements together, each from its own curve
 * sampled at the same progress over aminationTime seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFadeScaleAnimation : UIAnimation
{
  public UIElement[] fadeElements;
  public Transform rootTransform;

  public AnimationCurve scaleAnimationCurve;
  public AnimationCurve fadeAnimationCurve;

  public float aminationTime = 1.0f;
  private float timer;

  protected override void OnStart()
  {
    timer = aminationTime;

    // The scale curve value is applied to all three axes.
    rootTransform.localScale = Vector3.one * scaleAnimationCurve.Evaluate(0.0f);
    SetAlpha(fadeAnimationCurve.Evaluate(0.0f));
  }

  protected override void OnUpdate(float deltaTime)
  {
    timer -= deltaTime;
    // Clamped to 0..1, so progress hits exactly 1 when the timer runs out and the check below
    // calls Finish.
    float progress = Mathf.Clamp01(1.0f - (timer / aminationTime));

    rootTransform.localScale = Vector3.one * scaleAnimationCurve.Evaluate(progress);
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
