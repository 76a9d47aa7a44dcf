/*
 * Quits the application whenever Escape is pressed.
 */
using UnityEngine;

public class ExitGame : MonoBehaviour {
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }
}
