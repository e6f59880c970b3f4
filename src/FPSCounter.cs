/*
 * Shows frames per second in a text label, averaging per-frame rates over about one second of
 * unscaled time.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
  public UIText textLabel;

  private int framesCount;
  private float fpsSum, timer;

  private void Start()
  {
    textLabel.text = string.Format("FPS : {0}", Mathf.RoundToInt(1.0f / Time.unscaledDeltaTime));
  }

  private void LateUpdate()
  {
    float deltaTime = Time.unscaledDeltaTime;

    if (timer >= 1.0f)
    {
      // Mean of instantaneous rates: frames of 0.02 s and 0.025 s give (50 + 40) / 2 = 45.
      textLabel.text = string.Format("FPS : {0}", Mathf.RoundToInt(fpsSum / framesCount));

      timer -= (1.0f - deltaTime);
      fpsSum = 1.0f / Time.unscaledDeltaTime;
      framesCount = 1;
    }
    else
    {
      fpsSum += 1.0f / deltaTime;
      timer += deltaTime;
      framesCount++;
    }
  }
}
