using UnityEngine;

public class Spadowa : MonoBehaviour {
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            Application.LoadLevel(Application.loadedLevelName);
        }
    }
}
