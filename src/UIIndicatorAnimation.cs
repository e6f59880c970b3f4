/*
 * Steps a UIIndicator through its states on a fixed delay while playing and while the indicator is
 * shown; Reset returns it to state 0.
 */
using UnityEngine;

public class UIIndicatorAnimation : MonoBehaviour
{
  public UIIndicator indicator;

  public float animationDelay = 0.25f;
  public int stateCount = 4;
  public bool playAtStart = true;

  private float timer;
  private int state;

  public bool isPlaying { get; private set; }

  private void Start()
  {
    if (playAtStart)
    {
      Play();
    }
  }

  private void Update()
  {
    if (isPlaying && indicator.show)
    {
      if ((timer += Time.unscaledDeltaTime) > animationDelay)
      {
        timer = 0.0f;
        // Modulo wraps the counter: with stateCount 4, states go 0, 1, 2, 3, 0.
        indicator.SetState((state++) % stateCount);
      }
    }
  }

  public void Play()
  {
    isPlaying = true;
  }

  public void Stop()
  {
    isPlaying = false;
  }

  public void Reset()
  {
    state = 0;
    indicator.SetState(state);
    timer = 0.0f;
  }
}
