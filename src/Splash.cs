/*
 * Shows each splash sprite alone for three seconds in array order, then asynchronously loads the
 * "Loading" scene.
 */
using UnityEngine;
using System.Collections;

public class Splash : MonoBehaviour {

    public static string levelToLoad = string.Empty;

    public tk2dSprite[] splashScreens;

    void Start() {
        StartCoroutine(SplashDisplay());
    }

    IEnumerator SplashDisplay() {

        int currentSplash = 0;

        while (true) {
            foreach (var splashScreen in splashScreens) {
                splashScreen.renderer.enabled = false;
            }

            // Needs at least one sprite; with three sprites the loop shows indices 0, 1 and 2,
            // then exits after nine seconds.
            splashScreens[currentSplash].renderer.enabled = true;

            yield return new WaitForSeconds(3.0f);

            currentSplash++;

            if (currentSplash == splashScreens.Length) {
                break;
            }
        }

        StartCoroutine(LoadStage("Loading"));
    }

    IEnumerator LoadStage(string levelName) {
        AsyncOperation syncOp = Application.LoadLevelAsync(levelName);

        levelToLoad = string.Empty;

        while (!syncOp.isDone) {
            yield return null;
        }
    }
}
