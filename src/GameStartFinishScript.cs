/*
 * Drives the countdown and the end-of-run panels on SandingMainMesh, which is taken from the same
 * object. StartCountdown shows the start panel and arms Update, which adds frame time only while
 * the status is READY and cancels the countdown on SETUP. When the count passes zero, Update sets
 * PLAYING and records startTime. The Show methods write the finish or game-over panel text.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// The 3-2-1 countdown before a run, and the finish and game-over panels after it.
/// </summary>
public class GameStartFinishScript : MonoBehaviour
{
    [SerializeField] TMP_Text countText;
    [SerializeField] TMP_Text gameoverText;

    SandingMainMesh smm;
    float countTime;    // 0 でカウント開始、負の値は待ち時間
    bool isCounting;

    void Awake()
    {
        // The same object must carry SandingMainMesh, or every later use of smm fails.
        smm = GetComponent<SandingMainMesh>();
    }

    public void StartCountdown(float delay)
    {
        countTime = delay;
        isCounting = true;
        countText.text = "";
        smm.gameStartPanel.SetActive(true);
    }

    void Update()
    {
        if (!isCounting) return;
        // Back in the set-up (Return in training), the countdown stops and its panel hides.
        if (smm.gameStatus == CommonConst.GlovalGameStatus.GameStatus.SETUP)
        {
            isCounting = false;
            smm.gameStartPanel.SetActive(false);
            return;
        }
        // Counts only from READY: paused, it waits for the panel to close.
        if (smm.gameStatus != CommonConst.GlovalGameStatus.GameStatus.READY) return;

        countTime += Time.deltaTime;
        if (countTime < 0f) return;

        // Each count lasts one second: countTime 0 to 0.99 shows 3, 1 to 1.99 shows 2, and 2 to
        // 2.99 shows 1. At 3 the run starts. A delay of −0.5 makes "3" appear half a second later.
        int count = 3 - Mathf.FloorToInt(countTime);
        if (count > 0)
        {
            countText.text = count.ToString();
            return;
        }
        // ゲーム開始
        isCounting = false;
        smm.gameStatus = CommonConst.GlovalGameStatus.GameStatus.PLAYING;
        // Time.time is the run's start for timing.
        smm.startTime = Time.time;
        smm.gameStartPanel.SetActive(false);
    }

    public void ShowScore(int thick, int differ, int time, int guide, int total, bool targetClear)
    {
        smm.finishPanel.SetActive(true);
        smm.finishText.text = "THICKNESS : " + thick
            + "\nDIFFERENCE : " + differ
            + "\nTIME : " + time
            + "\nGUIDE : " + guide
            + "\nTOTAL : " + total
            + (targetClear ? "\nTARGET CLEAR" : "\nTARGET FAILED");
    }

    public void ShowTime(float time, bool targetClear)
    {
        int totalSeconds = Mathf.FloorToInt(time);
        int minutes = totalSeconds / 60;
        int seconds = totalSeconds % 60;
        // Centiseconds are truncated: 75.456 s shows 01:15.45.
        int centiseconds = (int)((time - totalSeconds) * 100);
        smm.finishPanel.SetActive(true);
        smm.finishText.text = "TIME : " + minutes.ToString("D2") + ":" + seconds.ToString("D2") + "." + centiseconds.ToString("D2")
            + (targetClear ? "\nNEW RECORD" : "");
    }

    public void ShowGameOver(int score)
    {
        smm.gameoverPanel.SetActive(true);
        gameoverText.text = "GAME OVER\nSCORE : " + score;
    }
}
