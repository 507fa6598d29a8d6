/*
 * Runs the menu where the player picks a game mode, a metal and a shape, then passes those choices
 * to the sanding game scene. Metal records are read from a JSON resource in Awake, and the save
 * data is sized to the metal and shape counts before anything reads it. MetalSelect is the central
 * refresh: it turns metalId into labels, stats, the goal for the next metal and a slide target for
 * the cube row. Through CheckUnlock and OnShapeButton(-1) it also recolors the shape buttons and
 * clears the shape choice. Start first folds the last game result into saved scores through
 * CheckHighScore. StartGame then hooks GameSceneSettings to sceneLoaded, so the choices reach the
 * game scene's SandingMainMesh after it loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;
using EasyTransition;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.EventSystems;


public class MenuSceneScript : MonoBehaviour
{
    //settings
    [SerializeField] GameObject gameSettingsPanel = null;
    //mode
    [SerializeField]
    TMP_Text gameModeText;
    //metal
    [SerializeField]
    TMP_Text materialText;
    [SerializeField]
    TMP_Text metalDataText;
    public Button metalPrevButton;
    public Button metalNextButton;
    public TMP_Text missionText;
    //shape
    public Button[] shapeButtons;
    public Button startButton;
    public GameObject cubeArray;

    public TMP_Text highScoreText;

    public GameObject UnlockInfoPanel;
    public TMP_Text UnlockInfoText;

    [SerializeField] TMP_Text totalPointText;

    /// <summary>
    /// Length of the cube-row slide in seconds; Update divides deltaTime by it, so metalT drops
    /// from 1 to 0 over this time.
    /// </summary>
    static float animSec = 0.2f;

    /// <summary>
    /// One record per metal, addressed by its position in MetalInfos, which is what metalId
    /// indexes. UnlockScore and UnlockTimes on entry n are the goals checked while metal n-1 is
    /// selected.
    /// </summary>
    [System.Serializable]
    public class MetalInfo
    {
        public int Id;
        public string Name;
        public string NameEN;
        public float Softness;//割れにくさ
        public int Guide;
        public int Guard;
        public int Score;
        public int FailScore;
        public string Description;
        public string DescriptionEN;
        public int HV;

        public int UnlockId;
        public int UnlockScore;
        public int UnlockTimes;
    }

    /// <summary>
    /// Wrapper whose MetalInfos field JsonUtility fills from the top-level JSON object.
    /// </summary>
    [System.Serializable]
    public class MetalData
    {
        public MetalInfo[] MetalInfos;
    }


    public CommonConst.GlovalGameMode.GameMode gameMode;
    EasyTransition.TransitionManager transitionManager;
    public TransitionSettings transition;
    public float loadDelay;
    GameObject gameController;

    //Fps表示
    [SerializeField] GameObject fpsText;

    public bool returnFromGame;


    //get component
    [SerializeField] SaveDataScript saveDataScript;
    [SerializeField] GameSettingsScript gss;
    [SerializeField] TitleTransitionScript titleTransition;
    [SerializeField] DescriptionAnimateScript descriptionAnimate;
    [SerializeField] UiSoundScript uiSound;

    /// <summary>
    /// One flag per metal, loaded from save data. Index 0 is expected to be unlocked, since
    /// navigation and the Start search both treat the run of unlocked metals as starting at 0.
    /// </summary>
    bool[] metalUnlocked;
    [SerializeField]
    int metalId;
    [SerializeField]
    int shapeId;
    /// <summary>
    /// One flag per shape: whether the current metal's high score on that shape reaches the next
    /// metal's UnlockScore. CheckUnlock recomputes it; ShapeSelect uses it for button colors.
    /// </summary>
    bool[] shapeCleared;

    float targetHeght;
    static float[] solidHeights = new float[] { 0.01f, 0.012820513f, 0.015686275f, 0.019607844f, 0.03561888f, 0.013888889f, 0.036363635f , 0.022497188f };//金属の厚さ
    float solidHeight;
    /// <summary>
    /// Set to ten times the selected shape's solid height and passed to the game as metalRoughness.
    /// </summary>
    float rustHeight;
    float targetDiffer;
    float metalSoftness;
    int metalScore;
    int metalFailScore;
    int guideNum;
    int guardNum;
    SaveDataScript.HighScoreResult highScoreResult; //現在選択しているハイスコア

    /// <summary>
    /// Slide progress: 1 places the cube row at cStart, 0 at cFinish; Update counts it down while
    /// above zero.
    /// </summary>
    float metalT = 0;
    /// <summary>
    /// True while metalId points at the first locked metal, which the player may preview but not
    /// play.
    /// </summary>
    bool metalLocked;

    Vector3 cStart, cFinish;

    //タイムアタックランキング更新　アニメーション用
    int timeAttackRankIndex;
    int timeAttackRankMetalId;

    //合計ポイント
    int totalPoint;

    Locale locale;

    MetalData metalDatas;
    public SaveDataScript.HighScoreResult gameResultScore;
    void Awake()
    {
        //メニュー画面からゲーム画面へ遷移する際に渡す値を設定
        returnFromGame = false;

        shapeId = -1;
        targetHeght = 0.5f;
        // Matches shape 0 until a shape is chosen.
        solidHeight = solidHeights[0];
        rustHeight = 0.1f;
        targetDiffer = 0.005f;

        metalId = 0;
        metalLocked = false;

        LoadMetalData();

        locale = LocalizationSettings.SelectedLocale;
        // Any locale whose name contains "Eng" gets the English texts; every other locale gets the
        // Japanese ones. The same test repeats throughout.
        if (locale.name.Contains("Eng"))
        {
            materialText.text = metalDatas.MetalInfos[metalId].NameEN;
        }
        else
        {
            materialText.text = metalDatas.MetalInfos[metalId].Name;
        }
        metalSoftness = metalDatas.MetalInfos[metalId].Softness;
        metalScore = metalDatas.MetalInfos[metalId].Score;
        metalFailScore = metalDatas.MetalInfos[metalId].FailScore;
        guideNum = metalDatas.MetalInfos[metalId].Guide;
        guardNum = metalDatas.MetalInfos[metalId].Guard;

        // Sized by the shape buttons, so shape indices, shapeCleared and the save slots all share
        // one count.
        shapeCleared = new bool[shapeButtons.Length];
        for (int i = 0; i < shapeCleared.Length; i++)
        {
            shapeCleared[i] = false;
        }
        timeAttackRankIndex = -1;
        timeAttackRankMetalId = -1;




        // Must run before GetMetalUnlocked and every later high-score or ranking read, so the save
        // arrays have one slot per metal and per shape.
        saveDataScript.SaveDataInit(metalDatas.MetalInfos.Length, shapeButtons.Length);
        metalUnlocked = saveDataScript.GetMetalUnlocked();

        highScoreResult = new SaveDataScript.HighScoreResult();
        gameResultScore = new SaveDataScript.HighScoreResult();
        // -1 marks "no result to apply", so CheckHighScore skips all score handling until a real
        // shape id is stored here.
        gameResultScore.shape_id = shapeId;
    }

    void Start()
    {
        gss.onChangePrefs.AddListener(ReadPrefs);
        gss.LoadPrefs();
        ReadPrefs();
        // LoadPrefs selects the saved language, so the locale read in Awake is read again.
        locale = LocalizationSettings.SelectedLocale;

        // Back from a game, the menu shows the metal that was played.
        if (returnFromGame) metalId = gameResultScore.metal_id;
        // Runs before the metal search below, so a returning game result is saved first. The inner
        // MetalSelect can already show an unlock popup for the played metal.
        CheckHighScore();
        totalPoint = saveDataScript.saveData.TotalPoint;
        totalPointText.text = "POINT : " + totalPoint.ToString();

        transitionManager = TransitionManager.Instance();

        if (!returnFromGame)
        {
            //コンプ済み→未コンプ
            metalId = metalDatas.MetalInfos.Length - 1;  // すべて開放済みなら最後の素材
            for (int i = 0; i < metalDatas.MetalInfos.Length; i++)
            {
                if (!metalUnlocked[i])
                {
                    metalId = i - 1;
                    break;
                }
            }
        }

        titleTransition.ActiveNoTransition(!returnFromGame);

        // Redraws for the final metalId. Its OnShapeButton(-1) clears any shape CheckHighScore
        // reselected, so the menu opens with no shape chosen and Start disabled.
        MetalSelect(false);
    }

    private void Update()
    {
        //カラクリ
        if (metalT > 0)
        {
            // Example: at 60 fps, deltaTime 0.0167 / 0.2 ≈ 0.083 per frame, so a full slide from 1
            // takes about 12 frames. A start value of 0.01 ends on the first frame.
            metalT -= Time.deltaTime / animSec;
            if (metalT < 0)
            {
                metalT = 0;
            }
            // Slerp goes from cFinish at 0 to cStart at 1, so as metalT falls the row leaves its
            // old spot and lands on the target. The clamp above makes the last frame exactly
            // cFinish.
            cubeArray.transform.position = Vector3.Slerp(cFinish, cStart, metalT);
        }

        //oncliek PointerenterEvent アニメーションが入らなくなるため
        if (!descriptionAnimate.isDescriptionAppeared && !descriptionAnimate.isTextAnim)
        {
            // Restarts the description animation whenever it is neither shown nor playing.
            descriptionAnimate.AnimStart();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles the settings panel the same way the button does.
            OnSettingButton();
        }
    }


    public void OnGameModeSelectButton(int mode)
    {
        switch (mode)
        {
            case 0://ミッション
                gameMode = CommonConst.GlovalGameMode.GameMode.MISSION;
                gameModeText.text = "MISSION";
                // Mission and time attack each set their own allowed difference; practice keeps
                // whatever the last chosen mode set.
                targetDiffer = 0.005f;
                highScoreText.text = "HIGH SCORE:----";
                break;
            case 1://タイムアタック
                gameMode = CommonConst.GlovalGameMode.GameMode.TIMEATTACK;
                gameModeText.text = "TIME ATTACK";
                targetDiffer = 0.001f;
                //ランキング
                List<float> rankTime = saveDataScript.GetTimeAttackResult(metalId);
                string rankingText = "RANKING\n";
                // Reads five slots, so the saved ranking is expected to hold at least five times.
                // Values above 9999 are treated as empty and shown as "----".
                for (int i = 0; i < 5; i++)
                {
                    float time = rankTime[i];
                    if (time > 9999)
                    {
                        rankingText += "<" + (i + 1) + "> " + "----" + "\n";
                    }
                    else
                    {
                        int totalSeconds = Mathf.FloorToInt(time);
                        int minutes = totalSeconds / 60;
                        int seconds = totalSeconds % 60;
                        // Example: 75.456 s gives totalSeconds 75, minutes 1, seconds 15 and
                        // centiseconds 45, printed as "<1>01:15.45".
                        int centiseconds = (int)((time - Mathf.FloorToInt(time)) * 100);
                        rankingText += "<" + (i + 1) + ">" + minutes.ToString("D2") + ":" + seconds.ToString("D2") + "." + centiseconds.ToString("D2");
                        if (i == timeAttackRankIndex)
                        {
                            rankingText = "<color=red>" + rankingText + "</color>";
                        }
                        rankingText += "\n";
                    }
                }
                highScoreText.text = rankingText;
                break;
            case 2://フリー
                gameMode = CommonConst.GlovalGameMode.GameMode.FREE;
                gameModeText.text = "PRACTICE";
                break;
        }
        // With gameResultScore.shape_id already reset to -1, this only redraws the metal and shape
        // views for the new mode.
        CheckHighScore();

        uiSound.PlaySound(2);
        titleTransition.ActiveTransition(false);
    }

    public void ShowTitlePanel()
    {

        // Leaving the mode panel never keeps a locked preview: it steps back to the last unlocked
        // metal.
        if (!metalUnlocked[metalId])
        {
            metalId--;
            metalLocked = false;
        }
        MetalSelect(false);

        uiSound.PlaySound(1);

        titleTransition.ActiveTransition(true);
    }


    public void OnShapeButton(int sid)
    {
        shapeId = sid;
        // A click sound plays for every real shape, index 0 too. The -1 reset from MetalSelect
        // stays silent.
        if (shapeId > -1)
        {
            uiSound.PlaySound(0);
        }
        ShapeSelect(sid);
    }
    void ShapeSelect(int sid)
    {
        shapeId = sid;
        // A negative id means no shape: Start is disabled, and only the button colors are
        // refreshed.
        if (shapeId >= 0)
        {

            solidHeight = solidHeights[shapeId];
            rustHeight = solidHeight * 10;

            //highScore
            if (gameMode == CommonConst.GlovalGameMode.GameMode.MISSION)
            {
                highScoreResult = saveDataScript.GetHighScoreResult(metalId, shapeId);
                // A saved score below -99999 counts as "no score yet".
                if (highScoreResult.score < -99999)
                {
                    highScoreText.text = "HIGH SCORE:" + "----";
                }
                else
                {
                    highScoreText.text = "HIGH SCORE:" + highScoreResult.score;
                }
            }
            startButton.interactable = true;
        }
        else
        {
            startButton.interactable = false;
        }


        for (int i = 0; i < shapeButtons.Length; i++)
        {
            Image shapeImage = shapeButtons[i].GetComponent<Image>();
            // A locked metal disables every shape button and shows them all in white.
            if (metalLocked)
            {
                shapeButtons[i].interactable = false;
                shapeImage.color = Color.white;
            }
            else
            {
                shapeButtons[i].interactable = true;
                // The selected shape is tinted orange if cleared or red if not. Other shapes are
                // green if cleared and white otherwise.
                if (i == shapeId)
                {
                    if (shapeCleared[i])
                    {
                        shapeImage.color = new Color(1.0f, 0.8f, 0.5f, 1.0f);
                    }
                    else
                    {
                        shapeImage.color = new Color(1.0f, 0.5f, 0.5f, 1.0f);
                    }
                    continue;
                }
                if (shapeCleared[i])
                {
                    shapeImage.color = new Color(0.5f, 0.8f, 0.5f, 1.0f);
                }
                else
                {
                    shapeImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }
        }
    }

    public void OnMetalSelectButton(int mode)
    {
        if (mode == 1)
        { //next
            if (metalId < metalDatas.MetalInfos.Length - 1)
            {
                metalId++;

                // Stepping onto a locked metal turns on preview mode. MetalSelect then disables
                // Next, so the player can go at most one metal past the unlocked range.
                if (!metalUnlocked[metalId])
                {
                    metalLocked = true;
                }

                uiSound.PlaySound(0);
            }
        }
        if (mode == 0)
        {//prev
            if (metalId != 0)
            {
                metalId--;
                uiSound.PlaySound(0);
            }
            // Going back always ends preview, even on metal 0 where the index does not move.
            metalLocked = false;

        }

        MetalSelect(true);

    }

    void MetalSelect(bool animEnable)
    {
        // Next is disabled on the last metal and while previewing a locked one.
        if (metalId == metalDatas.MetalInfos.Length - 1 || metalLocked)
        {//最後or未コンプ
            metalNextButton.interactable = false;
        }
        else
        {
            metalNextButton.interactable = true;
        }

        if (metalId == 0)
        {
            metalPrevButton.interactable = false;
        }
        else
        {
            metalPrevButton.interactable = true;
        }


        if (metalLocked)
        {
            materialText.text = "?";
            string missionStr = "";
            // A locked metal shows its own unlock goal; its name and stats are hidden behind "?".
            if (gameMode == CommonConst.GlovalGameMode.GameMode.MISSION)
            {
                if (locale.name.Contains("Eng"))
                {
                    missionStr += "SCORE：" + metalDatas.MetalInfos[metalId].UnlockScore + " or up\n";
                    missionStr += "SHAPE：" + metalDatas.MetalInfos[metalId].UnlockTimes + " or more";

                }
                else
                {
                    missionStr += "スコア：" + metalDatas.MetalInfos[metalId].UnlockScore + " 点以上\n";
                    missionStr += "シェイプ：" + metalDatas.MetalInfos[metalId].UnlockTimes + " 種類以上";

                }

            }
            if (gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK)
            {
                if (locale.name.Contains("Eng"))
                {
                    missionStr = "Until both THICKNESS\n and DIFFERENCE are below TARGET";
                }
                else
                {
                    missionStr = "THICKNESS, DIFFERENCE共に\nTARGET以下になるまで";
                }
            }
            missionText.text = missionStr;
            if (locale.name.Contains("Eng"))
            {
                descriptionAnimate.StartTextAnim("Locked.");
            }
            else
            {
                descriptionAnimate.StartTextAnim("未開放");

            }
            string metalDataString = "";
            metalDataString += "PRICE   : " + "?";
            metalDataString += "\nPENALTY : " + "?";
            metalDataString += "\nHV      : " + "?";
            metalDataString += "\nGUIDE   : " + "?";
            metalDataString += "\nGUARD   : " + "?";
            metalDataText.text = metalDataString;
        }
        else
        {
            string missionStr = "";
            // An unlocked metal shows the goal that unlocks the next one, with COMPLETED once that
            // metal is already open. The last metal has no next entry, so its mission text stays
            // empty in mission mode.
            if (gameMode == CommonConst.GlovalGameMode.GameMode.MISSION && metalId + 1 < metalDatas.MetalInfos.Length)
            {
                if (locale.name.Contains("Eng"))
                {
                    missionStr += "SCORE：" + metalDatas.MetalInfos[metalId + 1].UnlockScore + " or up\n";
                    missionStr += "SHAPE：" + metalDatas.MetalInfos[metalId + 1].UnlockTimes + " or more";
                }
                else
                {
                    missionStr += "スコア：" + metalDatas.MetalInfos[metalId + 1].UnlockScore + " 点以上\n";
                    missionStr += "シェイプ：" + metalDatas.MetalInfos[metalId + 1].UnlockTimes + " 種類以上";

                }
                if (metalUnlocked[metalId + 1])
                {
                    missionStr += "\n<color=red>COMPLETED</color>";
                }
            }
            if (gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK)
            {
                if (locale.name.Contains("Eng"))
                {
                    missionStr = "Until both THICKNESS\n and DIFFERENCE are below TARGET";
                }
                else
                {
                    missionStr = "THICKNESS, DIFFERENCE共に\nTARGET以下になるまで";
                }
            }
            missionText.text = missionStr;

            if (locale.name.Contains("Eng"))
            {
                materialText.text = metalDatas.MetalInfos[metalId].NameEN;
                descriptionAnimate.StartTextAnim(metalDatas.MetalInfos[metalId].DescriptionEN);
            }
            else
            {
                materialText.text = metalDatas.MetalInfos[metalId].Name;
                descriptionAnimate.StartTextAnim(metalDatas.MetalInfos[metalId].Description);
            }
            string metalDataString = "";
            metalDataString += "PRICE   : " + metalDatas.MetalInfos[metalId].Score;
            metalDataString += "\nPENALTY : " + metalDatas.MetalInfos[metalId].FailScore;
            metalDataString += "\nHV      : " + metalDatas.MetalInfos[metalId].HV;
            metalDataString += "\nGUIDE   : " + metalDatas.MetalInfos[metalId].Guide;
            metalDataString += "\nGUARD   : " + metalDatas.MetalInfos[metalId].Guard;
            metalDataText.text = metalDataString;
        }
        // Game parameters are copied even for a locked preview; StartGame cannot be reached then,
        // because ShapeSelect keeps the shape buttons and Start disabled.
        metalSoftness = metalDatas.MetalInfos[metalId].Softness;
        metalScore = metalDatas.MetalInfos[metalId].Score;
        metalFailScore = metalDatas.MetalInfos[metalId].FailScore;
        guideNum = metalDatas.MetalInfos[metalId].Guide;
        guardNum = metalDatas.MetalInfos[metalId].Guard;


        // Runs before OnShapeButton so ShapeSelect colors the buttons from freshly computed
        // shapeCleared values.
        CheckUnlock();
        OnShapeButton(-1);

        //animationstart
        cStart = cubeArray.transform.position;
        cFinish = cStart;
        if (metalLocked)
        {
            // Each metal sits 10 units further along -x. Example: selecting unlocked metal 3
            // targets x = -30, z = 0. Previewing locked metal 3 keeps x = -20 (metal 2's spot) and
            // moves the row to z = -10.
            cFinish.x = (metalId - 1) * -10;
            cFinish.z = -10;
        }
        else
        {
            cFinish.x = metalId * -10;
            cFinish.z = 0;
        }



        if (animEnable)
        {
            //Slerpすると遠回りしていくことがあるので少し待つ
            metalT = 1.0f;
        }
        else
        {
            // A tiny positive value still lets Update run once, so the row snaps to cFinish on the
            // next frame without a visible slide.
            metalT = 0.01f;
        }

        //timeAttackRanking
        if (gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK)
        {
            List<float> rankTime = saveDataScript.GetTimeAttackResult(metalId);
            string rankingText = "RANKING\n";
            string rankTimeText = "";
            for (int i = 0; i < 5; i++)
            {
                float time = rankTime[i];
                if (time > 9999)
                {
                    rankingText += "<" + (i + 1) + "> " + "----" + "\n";
                }
                else
                {
                    int totalSeconds = Mathf.FloorToInt(time);
                    int minutes = totalSeconds / 60;
                    int seconds = totalSeconds % 60;
                    int centiseconds = (int)((time - Mathf.FloorToInt(time)) * 100);
                    rankTimeText = "<" + (i + 1) + ">" + minutes.ToString("D2") + ":" + seconds.ToString("D2") + "." + centiseconds.ToString("D2");
                    // Highlights the new time only on the ranking of the metal where it was set.
                    if (i == timeAttackRankIndex && timeAttackRankMetalId == metalId)
                    {
                        rankTimeText = "<color=red>" + rankTimeText + "</color>";
                    }
                    rankingText += rankTimeText + "\n";
                }
            }
            highScoreText.text = rankingText;
        }


    }



    public void StartGame()
    {

        uiSound.PlaySound(2);
        //TransitionManager を消さないようにsceneLoadevent を暗黙的なよびだしをしないならいらない
        SceneManager.sceneLoaded += GameSceneSettings;
        transitionManager.Transition("SandingMainScene2", transition, loadDelay);
    }

    //change the mission settings after the game scene is loaded
    public void GameSceneSettings(Scene nextScene, LoadSceneMode mode)
    {
        // Unsubscribes first, so later scene loads do not run this again.
        SceneManager.sceneLoaded -= GameSceneSettings;

        // The game scene must contain an object named "Scene Controller" with a SandingMainMesh
        // component.
        gameController = GameObject.Find("Scene Controller");
        SandingMainMesh smm = gameController.GetComponent<SandingMainMesh>();

        smm.DEBUG_MODE = false;
        smm.gameMode = gameMode;
        smm.meshIndex = shapeId;
        smm.metalIndex = metalId;
        smm.targetThickness = targetHeght;
        // Start thickness is the target plus the shape's solid height. Example: shape 0 gives 0.5
        // + 0.01 = 0.51.
        smm.initialThickness = targetHeght + solidHeight;
        smm.metalRoughness = rustHeight;
        smm.targetDiffer = targetDiffer;
        smm.metalSoftness = metalSoftness;
        smm.metalScoreMax = metalScore;
        smm.failScore = metalFailScore;
        smm.guideLimitNum = guideNum;
        smm.guardLimitNum = guardNum;
        if (gameMode == CommonConst.GlovalGameMode.GameMode.MISSION)
        {
            // The mission target is the score that counts toward unlocking the next metal. On the
            // last metal, -100000 is passed instead.
            if (metalId + 1 < metalDatas.MetalInfos.Length)
            {
                smm.missionTargetNum = metalDatas.MetalInfos[metalId + 1].UnlockScore;
            }
            else
            {
                smm.missionTargetNum = -100000; //すべてクリア
            }
        }
        if (gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK)
        {
            List<float> rankTime = saveDataScript.GetTimeAttackResult(metalId);
            // The time-attack target is the current best time, the first slot of the ranking.
            smm.missionTargetNum = rankTime[0];
        }

        // Called last, after every setting above has been assigned.
        smm.OnResetButton();
    }

    public void CheckHighScore()
    {


        // This uses the last game result, not the current selection. On a fresh menu shape_id is
        // -1, so both branches are skipped.
        int metal_id = gameResultScore.metal_id;
        int shape_id = gameResultScore.shape_id;

        //mission
        if (gameMode == CommonConst.GlovalGameMode.GameMode.MISSION)
        {
            if (shape_id > -1) //確認
            {
                highScoreResult = saveDataScript.GetHighScoreResult(metal_id, shape_id);
                // Uses >=, so an equal score still overwrites the saved record with the newer
                // details.
                if (gameResultScore.score >= highScoreResult.score)
                {
                    highScoreResult.metal_id = gameResultScore.metal_id;
                    highScoreResult.shape_id = gameResultScore.shape_id;
                    highScoreResult.score = gameResultScore.score;
                    highScoreResult.height = gameResultScore.height;
                    highScoreResult.differ = gameResultScore.differ;
                    highScoreResult.time = gameResultScore.time;
                    highScoreResult.guide = gameResultScore.guide;
                    saveDataScript.SetHighScoreResult(highScoreResult, metal_id, shape_id);
                }
            }
        }
        //timeAttack
        if (gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK && shape_id > -1)
        {
            List<float> rankTime = saveDataScript.GetTimeAttackResult(metal_id);
            // Inserts before the first time that is not faster, then drops the tail to keep the
            // length. Example: [30, 40, 50, 99999, 99999] with 45 becomes [30, 40, 45, 50, 99999]
            // with rank index 2. A time slower than every slot leaves the ranking and the index
            // unchanged.
            for (int i = 0; i < rankTime.Count; i++)
            {
                if (gameResultScore.time <= rankTime[i])
                {
                    rankTime.Insert(i, gameResultScore.time);
                    timeAttackRankIndex = i;
                    rankTime.RemoveAt(rankTime.Count - 1);
                    saveDataScript.SetTimeAttackResult(rankTime, metal_id);
                    break;
                }
            }
            // Set even when no slot was taken, so a stale rank index is only shown if it matches
            // this metal.
            timeAttackRankMetalId = metal_id;
        }

        // The result is applied once; a later mode choice only refreshes the view.
        gameResultScore.shape_id = -1;

        // Redraws for the current metal, then reselects the shape that was just played; on a fresh
        // menu that is -1.
        MetalSelect(false);
        ShapeSelect(shape_id);

    }

    public void CheckUnlock()
    {
        // The last metal has no successor, so shapeCleared keeps its previous values there.
        if (metalId + 1 >= metalDatas.MetalInfos.Length)
        {
            return;
        }
        int clearNum = 0;//解放されたshapeの数
        for (int i = 0; i < shapeCleared.Length; i++)
        {
            // Overwrites the shared highScoreResult; ShapeSelect reloads it for the chosen shape
            // in mission mode.
            highScoreResult = saveDataScript.GetHighScoreResult(metalId, i);
            if (highScoreResult.score >= metalDatas.MetalInfos[metalId + 1].UnlockScore)
            {
                shapeCleared[i] = true;
                clearNum++;
            }
            else
            {
                shapeCleared[i] = false;
            }
        }
        // Example: UnlockScore 500 and UnlockTimes 3 with shape scores [600, 450, 700, 520] give
        // clearNum 3, which unlocks the next metal. The popup and save happen only the first time.
        if (clearNum >= metalDatas.MetalInfos[metalId + 1].UnlockTimes)
        {
            if (!metalUnlocked[metalId + 1])
            {
                ShowUnlockInfo(metalId + 1);
                metalUnlocked[metalId + 1] = true;
                saveDataScript.SetMetalUnlocked(metalUnlocked);
            }
        }
    }

    void ShowUnlockInfo(int mid)
    {
        UnlockInfoPanel.SetActive(true);

        if (locale.name.Contains("Eng"))
        {
            UnlockInfoText.text = "Material[ " + metalDatas.MetalInfos[mid].NameEN + " ] has been\nunlocked.";
        }
        else
        {
            UnlockInfoText.text = "素材[ " + metalDatas.MetalInfos[mid].Name + " ]が\nアンロックされました";
        }
        uiSound.PlaySound(2);
    }

    public void HideUnlockInfo()
    {
        uiSound.PlaySound(0);
        UnlockInfoPanel.SetActive(false);
    }

    public void OnSettingButton()
    {
        // A second press while open closes the panel through gss and re-reads the locale, because
        // the settings may have changed the language.
        if (gameSettingsPanel.activeSelf)
        {
            gss.OnClose();
            OnLocaleChange();
            return;
        }
        gameSettingsPanel.SetActive(true);
        // CloseSettingsPanel removes this listener again, so each opening adds exactly one.
        gss.onCloseSettings.AddListener(CloseSettingsPanel);
        uiSound.PlaySound(0);
    }

    void CloseSettingsPanel()
    {
        gss.onCloseSettings.RemoveListener(CloseSettingsPanel);
        gameSettingsPanel.SetActive(false);
        uiSound.PlaySound(1);
    }



    public void OnLocaleChange()
    {
        // Redraws every localized label from the newly selected locale.
        locale = LocalizationSettings.SelectedLocale;
        MetalSelect(false);
    }

    void ReadPrefs()
    {
        fpsText.SetActive(saveDataScript.gamePrefs.SHOW_FPS);
    }

    void LoadMetalData() //array 形式は不可　Jsonlist形式
    {
        // JSONファイルを読み込む
        string jsonString = Resources.Load<TextAsset>("MetalData").ToString();
        // Any metal count works; every index check in this class goes through MetalInfos.Length.
        metalDatas = JsonUtility.FromJson<MetalData>(jsonString);
    }
}
