/*
 * Reloads the currently loaded scene by name whenever F5 is pressed.
 */
using UnityEngine;

public class ReloadLevel : MonoBehaviour {
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            Application.LoadLevel(Application.loadedLevelName);
        }
    }
}
