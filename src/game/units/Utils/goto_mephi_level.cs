/*
 * Draws a button on each GUI pass; a click loads the scene named level_1.
 */
using UnityEngine;

public class goto_mephi_level : MonoBehaviour {
    public void OnGUI()
    {
        if (GUILayout.Button("go to test data"))
        {
            Application.LoadLevel("level_1");
        }
    }
}
