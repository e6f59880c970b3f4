/*
 * On start, copies the inspector debugMode flag into Game.debugMode, then loads the scene named by
 * sceneName.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Boot : MonoBehaviour
{
    public string sceneName;
    public bool debugMode;

    void Start()
    {
        Game.debugMode = debugMode;
        LoadScene(sceneName);
    }

    public void LoadScene(string name)
    {
        SceneManager.LoadScene(name);
    }
}
