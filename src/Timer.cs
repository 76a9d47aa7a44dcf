/*
 * Counts playTime down once per second after StartTimer, with a tenths digit that ticks every 0.1
 * seconds, and calls MissionFailed on this object's GameManager when it reaches zero. StopTimer
 * pauses the countdown, and ShowTimer only refreshes the text.
 */
using UnityEngine;

public class Timer : MonoBehaviour {

    public int minutes;
    public int seconds;
    public int fraction;
    public int playTime = 60;
    public int millieSecond = 10;
    public float startTime;
    public float lastTime;
    public float millieLastTime;
    private bool go;

    private string DisplayTime;
    public tk2dTextMesh timeDisplay;
    
    GameManager gameManager;

    // Use this for initialization
    void Awake() {
        gameManager = this.gameObject.GetComponent<GameManager>();
    }

    void Start() {
        lastTime = Time.time;
    }


    // Update is called once per frame
    void Update() {
        if (go) {

            // Each whole second decrements playTime and resets the tenths counter to 10, which the
            // next 0.1-second tick turns into 9.
            if (Time.time - lastTime > 1) {
                playTime--;
                timeDisplay.text = playTime.ToString() + ".0";
                timeDisplay.Commit();
                lastTime = Time.time;
                millieSecond = 10;
            }

            if (Time.time - millieLastTime > 0.1f) {
                millieSecond--;
                timeDisplay.text = playTime.ToString() + "." + (Mathf.Abs(millieSecond)).ToString();
                timeDisplay.Commit();
                millieLastTime = Time.time;
            }

            // Stopping first keeps MissionFailed from firing again on later frames.
            if (playTime <= 0) {
                StopTimer();
                if (gameManager) {
                    gameManager.MissionFailed();
                }
            }
        }
    }

    public void ShowTimer() {
        timeDisplay.text = playTime.ToString() + ".0";
        timeDisplay.Commit();
    }

    public void StartTimer() {
        lastTime = Time.time;
        go = true;
    }

    public void StopTimer() {
        go = false;
    }
}
