/*
 * Shows the waiting screen after one second, the corporations screen after two, and the waiting
 * screen again a hundredth of a second later.
 */
using UnityEngine;

public class DemoTest : MonoBehaviour
{
    public WaitingScreen waitingScreen;
    public CorporationsScreen corpatarionScreen;

    void Start()
    {
        Invoke("ShowWaitingScreen", 1);
        Invoke("ShowCorporationsScreen", 2);
        Invoke("ShowWaitingScreen", 2.01f);
    }


    public void ShowWaitingScreen()
    {
        waitingScreen.Show();
    }

    public void ShowCorporationsScreen()
    {
        corpatarionScreen.Show();
    }
}
