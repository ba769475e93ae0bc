/*
 * Draws a button on each GUI pass; a click loads the scene named test 2.
 */
using UnityEngine;

public class gotoTestData : MonoBehaviour
{
    public void OnGUI()
    {
        if (GUILayout.Button("go to test data"))
        {
            Application.LoadLevel("test 2");
        }
    }
}
