/*
 * Asynchronously loads the scene named by static levelToLoad, or "Main Menu" when it is empty.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour {
    public static string levelToLoad = string.Empty;

    void Start() {

        if (levelToLoad == string.Empty)
            StartCoroutine(LoadStage("Main Menu"));
        else
            StartCoroutine(LoadStage(levelToLoad));
    }

    IEnumerator LoadStage(string levelName) {
        AsyncOperation syncOp = Application.LoadLevelAsync(levelName);

        // Reset so that the next use defaults to the menu.
        levelToLoad = string.Empty;

        while (!syncOp.isDone) {
            yield return null;
        }
    }
}
