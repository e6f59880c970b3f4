/*
 * Base for UI animations: Play sets isPlaying and calls OnStart, Update then feeds unscaled time
 * to OnUpdate each frame, and Finish stops updates before raising onFinished.
 */
using UnityEngine;

public class UIAnimation : MonoBehaviour
{
  public event System.Action<UIAnimation> onFinished;

  public bool isPlaying { get; private set; }

  public void Play()
  {
    isPlaying = true;
    OnStart();
  }

  public void Finish()
  {
    isPlaying = false;
    OnFinished();

    if (onFinished != null)
    {
      onFinished(this);
    }
  }

  private void Update()
  {
    if (isPlaying)
    {
      OnUpdate(Time.unscaledDeltaTime);
    }
  }

  protected virtual void OnStart() { }
  protected virtual void OnUpdate(float deltaTime) { }
  protected virtual void OnFinished() { }
}
