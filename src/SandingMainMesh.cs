/*
 * Runs a sanding round on a metal mesh: settings come from dropdowns and saved prefs,
 * OnResetButton rebuilds the mesh and its top-vertex lists, and ActivateReady starts a countdown.
 * While the pointer is held during play, Update raycasts onto rust cubes, adds up drag distance
 * and calls OnPolish. OnPolish lowers nearby top vertices through a rotated sandpaper texture and
 * asks Update to deform the mesh, on alternate frames when frame dropping is on. CalcDiffer turns
 * the spread and minimum of top heights into scores, gauges and time-attack flags. OnFinishPolish,
 * OnGameOver and OnFinishSlider end a round, and MenuSceneSettings hands its result to the menu
 * scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.Audio;
using TMPro;
using EasyTransition;
using UnityEngine.SceneManagement;
using UnityEngine.Events;


public class SandingMainMesh : MonoBehaviour
{
    // prefabs
    public GameObject metalObject;  // メタルオブジェクト
    public GameObject basePlaneObject;  // 傾きを変化させる床オブジェクト
    public GameObject cameraArmObject;  // カメラアーム
    public GameObject sandScrollView;  // サンドペーパー選択ビュー
    public GameObject sandSelectButton;   // サンドペーパー選択ボタン
    public GameObject gameSettingsPanel;    // ゲーム設定パネル
    public GameObject resetPanel;   // リセット設定パネル
    public TMP_Dropdown gameModeDropdown;   // ゲームモードドロップダウン
    public TMP_Dropdown shapeDropdown;   // 形状のドロップダウン
    public TMP_Dropdown thickDropdown;   // 厚さのドロップダウン
    public TMP_Dropdown targetThickDropdown;    // ターゲット厚さのドロップダウン
    public TMP_Dropdown rustDropdown;   // 錆のドロップダウン
    public TMP_Dropdown targetDifferDropdown;   // ターゲット差分のドロップダウン
    public TMP_Dropdown hardnessDropdown;   // 硬さのドロップダウン
    public TMP_Dropdown materialDropdown;   // 素材のドロップダウン
    public TMP_InputField timerInputField;  // タイマー設定
    public TMP_Text differPropertyText; // differの表示テキスト
    public TMP_Text targetDifferText;  // ターゲットdifferの表示テキスト
    public TMP_Text differScoreText; // differのスコア
    public GaugeScript differGaugeScript;   // differのゲージ
    public TMP_Text thicknessText;  // 厚さの表示テキスト
    public TMP_Text targetThickText;  // ターゲット厚さの表示テキスト
    public TMP_Text thickScoreText;  // 厚さのスコア表示
    public GaugeScript thickGaugeScript;    // 厚さのゲージ
    public TMP_Text guardText;  // ガードテキスト
    public TMP_Text totalScoreText; // 合計スコア
    public PowerGaugeScript powerGauge; // パワーゲージスクリプト
    public GameObject finishSlider; // Finishスライダー
    public GameObject fpsText;  // FPS
    public TMP_Text gameModeText;   // gameModeを表示するテキスト
    public TMP_Text timerText;  // 時間表示テキスト
    public TMP_Text timerDecimalText;   // 小数点表示テキスト
    [SerializeField] private TMP_Text totalPointText;   // 合計ポイント表示テキスト

    // ui prefabs
    public GameObject uiPanel;  // ゲームのUIパネル
    public GameObject gameStartPanel;   // ゲームスタートパネル
    public GameObject gameoverPanel;    // ゲームオーバーパネル
    public GameObject finishPanel;   // ゲームフィニッシュパネル
    public TMP_Text finishText; // フィニッシュ時の獲得ポイント表示テキスト
    GameObject[] missionScoreObjects;  // MissionScoreタグのオブジェクト（最初の検索で保持）

    // parameters
    public Texture2D sandTexture;   // サンドペーパーの塗布テクスチャ
    public GameObject touchCube;    // 削る動作に使うキューブ
    public LayerMask rustLayer;     // touchCube用の当たり判別レイヤー
    public GameObject HorizontalGuide;  // 水平ガイド
    public HorizontalGuideScript horizontalGuideScript; // 水平ガイドスクリプト
    public AudioSource seSanding;   // 削る音
    public AudioSource seButton1;   // ボタンクリック音1
    public AudioSource seButton2;   // ボタンクリック音2
    public AudioSource seLight;   // ライト音
    public AudioSource audioSystem; // システム音用
    public AudioClip clipGameOver;  // ゲームオーバー音
    public AudioClip clipGameFinish;    // ゲームフィニッシュ音

    // class objects
    private MeshTest2 metalMeshScript;  // Mesh変形スクリプト
    private AudioHighPassFilter metalAudioHpf;  // フィルタ変更
    public int meshIndex;   // 形状インデックス
    public int metalIndex;  // 素材インデックス
    public float metalSoftness; // 硬さ
    private float metalThickness;    // 鉄の厚さ
    public float initialThickness;  // 初期の厚さ
    private float metalDiffer;  // 鉄の差分薄さ
    public float targetDiffer;  // ターゲットの差分
    public float targetThickness;   // ターゲットの厚さ
    public float metalRoughness;    // 素材の錆
    public int guardLimitNum;   // ガードの回数
    private int guardNum;   // ガードナンバー
    private float guardTimer;   // ガード用タイマー
    private float sandRoughness;    // サンドペーパーの粗さ
    /// <summary>
    /// Width, in vertex offset units times 100, that OnPolish maps onto the full width and height
    /// of the sandpaper texture.
    /// </summary>
    private const int sandWidth = 30;   // サンドペーパの幅
    private float sandActualRoughness;  // 実際の粗さ
    private float sandBiteHeight;   // 食い込む高さ
    private int sandArrayIndex; // サンドペーパーの番号
    /// <summary>
    /// Seconds for sandPower to climb from 0 to 1 while sanding, and to fall back from 1 to 0 after
    /// release.
    /// </summary>
    private readonly float sandPowerSpeed = 0.5f;   // パワーが変化する速さ
    /// <summary>
    /// Ramps between 0 and 1 in Update and scales every cut in OnPolish, so the first strokes after
    /// touching down cut less.
    /// </summary>
    [SerializeField] private float sandPower;   // サンドペーパーをかける力
    /// <summary>
    /// Scratch buffer of top-vertex heights, sized in OnResetButton and refilled by CalcDiffer and
    /// OnHorizontalGuide before its max and min are taken.
    /// </summary>
    private float[] rustArray;  // サビ事前記録
    /// <summary>
    /// Mesh vertex ids of the top surface as returned by ResetMetalMesh; OnPolish scans all of them
    /// for each stroke.
    /// </summary>
    private int[] topIds;   // 1Lの知る頂点
    [SerializeField] private float timerSecond;    // 設制限時間
    private float remainTime;   // 残り時間
    private float startThickness;    // 初期厚さ
    private float startDifference;  // 最初の差分
    /// <summary>
    /// Index 0 turns true once any cut vertex reaches targetThickness, and index 1 tracks whether
    /// the height spread is within targetDiffer; both true ends a time attack in Update.
    /// </summary>
    private readonly bool[] taFlag = new bool[2] { false, false };    // タイムアタックの条件
    public int metalScoreMax;   // 鉄のスコア
    public int failScore;   // 失敗時の責任スコア
    private int thickScore;  // 薄さのスコア
    private int differScore;    // 差分のスコア
    private int timeScore;  // タイムスコア
    private int sumScore;   // 総合スコア
    public int totalScore;  // 合計スコア
    public float missionTargetNum; // 達成目標値
    private SparkEffectScript sparkEffect;  // 火花エフェクト
    public bool sparkEnable; // 火花のオンオフ
    public bool vibeEnable; // バイブのオンオフ
    public bool dropFrameEneble;    // 描画を落とすかどうか

    /// <summary>
    /// Time.time at the round's start; Update derives the clock from it and shifts it forward
    /// during pause.
    /// </summary>
    public float startTime;   // 時間計り始め
    public InputActionPhase sandingPhase; // 削る動作のステータス
    public Vector2 sandingCursor = Vector2.zero;  //　削る際のカーソル位置
    private Vector3 lastMousePosition;   // マウスの前回位置
    /// <summary>
    /// Per-grit roughness, index-aligned with sandCaptionArray; OnSandSelectScroll scales it by
    /// 0.001, so index 0 cuts up to 0.038 and index 7 up to 0.0003.
    /// </summary>
    private static readonly float[] sandRoughnessArray = new float[] { 38, 20, 10, 5, 3, 1, 0.5f, 0.3f };
    private static readonly string[] sandCaptionArray = new string[] { "#120", "#240", "#400", "#800", "#1200", "#2000", "#3000", "#4000"};
    /// <summary>
    /// Local position of the cube at the last accepted stroke or at touch-down; Update measures
    /// drag distance and stroke direction from it.
    /// </summary>
    private Vector3 lastCPos;   // 削る判定用の一つ前位置
    /// <summary>
    /// Accumulated drag distance times 100; a value of 100 makes the next hit count as a stroke at
    /// once.
    /// </summary>
    private float cDistance;    // 削る際の距離
    private int soundCount; // 音のカウント
    private float sandCutoff;   // フィルターカットオフ量
    public bool muteSand;    // 削る音のミュート
    public bool muteSE;   // SEのミュート
    /// <summary>
    /// Flips every frame in Update, so that with frame dropping on a requested deform runs only on
    /// every second frame.
    /// </summary>
    private bool dFlag; // 描画を落とすようのフラグ
    /// <summary>
    /// Set by OnPolish and cleared once Update calls DeformMesh, so several strokes between two
    /// deforms are applied in one mesh rebuild.
    /// </summary>
    private bool isRequireDeform;   // 変形を要求するフラグ
    private bool isHorizontalGuide; // 水平ガイドの表示中のフラグ
    public int guideLimitNum;    // 透明ガイドを使える回数
    private int guideNum;   // ガイド回数
    public TMP_Text guideLimitText;   // ガイド回数表示テキスト
    public SaveDataScript sds;  // 設定を保持するScriptableObject
    public GameSettingsScript gss;   // 設定画面
    public CommonConst.GlovalGameMode.GameMode gameMode;    // ゲームモードステータス
    public CommonConst.GlovalGameStatus.GameStatus gameStatus;  // ゲームステータス
    /// <summary>
    /// Status saved when the pause panel opens and restored by ClosePausePanel.
    /// </summary>
    CommonConst.GlovalGameStatus.GameStatus statusBeforePause;  // ポーズ前のステータス

    // test
    public TMP_Text debugText;  // デバッグ表示
    public TransitionSettings transition;   // 遷移マネージャ設定
    private TransitionManager transitionManager;    // 遷移マネージャ

    // debug
    public bool DEBUG_MODE;


    /// <summary>
    /// Sets defaults before Start and the settings code read them. DEBUG_MODE is forced true at the
    /// end, overwriting any inspector value, so Start shows the reset panel and resets go through
    /// the dropdowns and a transition.
    /// </summary>
    private void Awake()
    {
        gameMode = CommonConst.GlovalGameMode.GameMode.TIMEATTACK;
        gameStatus = CommonConst.GlovalGameStatus.GameStatus.SETUP;
        meshIndex = 0;
        metalIndex = 0;
        initialThickness = 0.51f;
        targetThickness = 0.50f;
        metalRoughness = 0.1f;
        targetDiffer = 0.005f;
        metalSoftness = 0.5f;
        metalScoreMax = 10000;
        failScore = -5000;
        totalScore = 0;
        timerSecond = 900f;
        guideLimitNum = 10;
        guardLimitNum = 5;
        missionTargetNum = 0f;
        muteSand = false;
        muteSE = false;
        // Components on the metal object are cached here for OnPolish, CalcDiffer and
        // OnResetButton.
        metalMeshScript = metalObject.GetComponent<MeshTest2>();
        metalAudioHpf = metalObject.GetComponent<AudioHighPassFilter>();
        sparkEffect = GetComponent<SparkEffectScript>();
        isRequireDeform = false;
        dFlag = false;
        sparkEnable = true;
        vibeEnable = false;
        dropFrameEneble = true;

        sandArrayIndex = 0;
        
        // 設定の読み込み
        sds.LoadSaveData();
        DEBUG_MODE = true;
    }


    private void Start()
    {
        // 記録用配列の初期化
        metalThickness = initialThickness;
        metalDiffer = metalRoughness;

        // 設定変化時のイベントを登録
        gss.onChangePrefs.AddListener(ReadPrefs);

        // 設定の読み込み
        gss.LoadPrefs();
        // ReadPrefs is registered as a listener for later changes and is also called here, so the
        // values loaded just now take effect at once.
        ReadPrefs();

        // 遷移マネージャ取得
        transitionManager = TransitionManager.Instance();

        // ガードカウント初期化
        guideNum = guideLimitNum;
        guardNum = guardLimitNum;
        guardTimer = 0f;

        // Scoreの表示状況変更
        HideScores();

        // ガードとポイントを表示
        if (gameMode == CommonConst.GlovalGameMode.GameMode.MISSION)
        {
            totalPointText.text = "POINT : " + sds.saveData.TotalPoint;
        }
        guardText.text = "GUARD: " + guardNum;

        // サンドペーパー選択に番号保存
        ScrollSnapSelector ss = sandScrollView.GetComponent<ScrollSnapSelector>();
        // Page 7 is the page OnSandSelectScroll picks for index 0 when the view has eight pages,
        // because it counts pages in reverse.
        ss.vIndex = 7;
        ss.forcePositionUpdate = true;

        // サンドペーパーの表記を120番初期化、図示初期化
        sandSelectButton.GetComponentInChildren<TMP_Text>().text = sandCaptionArray[sandArrayIndex];
        // Sets roughness and bite height for grit index 0 before the first stroke; no click plays
        // because the status is not PLAYING yet.
        OnSandSelectScroll(sandArrayIndex);

        // 水平ガイドを非表示
        horizontalGuideScript.HideGuide(false);
        isHorizontalGuide = false;

        // サンドペーパーのパワー初期化
        sandPower = 0f;

        // トレーニングモード
        if (DEBUG_MODE)
        {
            // Fixes the debug shape, thickness, target, rust and hardness indices;
            // OnDropdownChanged then reads them together with the mode, material, target-differ
            // and timer fields as they stand.
            shapeDropdown.value = 0;
            thickDropdown.value = 0;
            targetThickDropdown.value = 0;
            rustDropdown.value = 0;
            hardnessDropdown.value = 1;
            OnDropdownChanged();
        }

        // 削る際の距離初期化
        cDistance = 100f;

        // フィニッシュ時の獲得ポイントを非表示にする
        finishPanel.SetActive(false);

        // debug
        if (DEBUG_MODE)
        {
            // ゲーム開始画面表示
            gameStartPanel.SetActive(false);

            // ゲームリセット画面を表示
            resetPanel.SetActive(true);

        } else
        {
            // ゲーム開始画面表示
            gameStartPanel.SetActive(true);

            // ゲームリセット画面を表示
            resetPanel.SetActive(false);
        }
    }



    private void Update()
    {
        // 削るカーソル位置の取得
        if (sandingPhase == InputActionPhase.Started && gameStatus == CommonConst.GlovalGameStatus.GameStatus.PLAYING)
        {
            // 前の位置記録
            lastMousePosition = sandingCursor;
            // タッチ判定用キューブの位置取得
            RaycastHit hit;
            // Records where the touch starts, so the first drag distance and direction are
            // measured from the cube under the finger; a miss keeps the previous lastCPos.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(lastMousePosition), out hit) == true)
            {
                lastCPos = hit.collider.gameObject.transform.localPosition;
            }
        }

        // デフォルジョン
        if (sandingPhase == InputActionPhase.Performed && gameStatus == CommonConst.GlovalGameStatus.GameStatus.PLAYING)
        {
            // サンドペーパーを動かす
            sandPower += Time.deltaTime / sandPowerSpeed;
            // sandPower grows by deltaTime / 0.5 each held frame, so at 60 fps it gains about
            // 0.033 per frame and reaches 1 after half a second.
            sandPower = Mathf.Clamp01(sandPower);
            powerGauge.SetValue(sandPower);

            // 削る動作
            Vector3 mousePosition = sandingCursor; // マウスの位置
            // 動作が認められたら
            if (Vector3.Distance(mousePosition, lastMousePosition) > 0)
            {
                // Only frames where the cursor moved reach here; a hit object is expected to carry
                // RustCubeScript, whose rustId becomes the stroke centre.
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(mousePosition), out hit) == true)
                {
                    int rid = hit.collider.gameObject.GetComponent<RustCubeScript>().rustId;
                    // touchCube
                    touchCube.transform.position = hit.collider.gameObject.transform.position;
                    Vector3 cPos = hit.collider.gameObject.transform.localPosition;
                    Vector2 pos2 = new Vector2(cPos.x, cPos.z);
                    Vector2 lPos2 = new Vector2(lastCPos.x, lastCPos.z);
                    // Drag is measured between cube local x-z positions and scaled by 100, and a
                    // stroke fires once the total passes 5. For example, three moves of 0.02 local
                    // units add 2 each, so the third one triggers OnPolish.
                    cDistance += (Vector2.Distance(pos2, lPos2) * 100f);
                    if (cDistance > 5)
                    {
                        Vector2 v = pos2 - lPos2;
                        float rad = Mathf.Atan2(v.y, v.x);
                        Vector3 tempVec = touchCube.transform.eulerAngles;
                        // Atan2 gives the stroke direction in the plane; the touch cube is yawed
                        // by its negation in degrees plus the base plane's yaw, so it lines up
                        // with the stroke on screen.
                        tempVec.y = (-(rad) * Mathf.Rad2Deg) + basePlaneObject.transform.eulerAngles.y;
                        touchCube.transform.eulerAngles = tempVec;
                        OnPolish(rid, hit.collider.gameObject.transform.position, rad);
                        cDistance = 0;
                        lastCPos = cPos;
                    }
                    if (!seSanding.isPlaying && !muteSand)
                    {
                        seSanding.Play();
                    }
                    // Any hit restarts the idle count that the no-movement branch uses to stop the
                    // sound.
                    soundCount = 0;
                }
                else
                {
                    // Off the metal the next hit must fire at once, and the touch cube is dropped
                    // to y = -1.
                    cDistance = 100f;
                    if (seSanding.isPlaying)
                    {
                        seSanding.Stop();
                    }
                    // touchCubeの位置ずらし
                    Vector3 vTemp = touchCube.transform.position;
                    vTemp.y = -1f;
                    touchCube.transform.position = vTemp;
                }
                
            }
            else
            {
                // With the pointer held still, the sound keeps playing for eleven frames, then
                // stops and the touch cube drops to y = -1.
                if (soundCount > 10)
                {
                    if (seSanding.isPlaying)
                    {
                        seSanding.Stop();
                        // touchCubeの位置ずらし
                        Vector3 vTemp = touchCube.transform.position;
                        vTemp.y = -1f;
                        touchCube.transform.position = vTemp;
                    }
                }
                else
                {
                    soundCount++;
                }
            }
            lastMousePosition = mousePosition;
            // Runs on every held frame even without a stroke, so scores and gauges follow the
            // latest mesh heights.
            metalDiffer = CalcDiffer();
        }
        else
        {
            // 削る音再生中なら停止
            if (seSanding.isPlaying)
            {
                seSanding.Stop();
                // touchCubeの位置ずらし
                Vector3 vTemp = touchCube.transform.position;
                vTemp.y = -1f;
                touchCube.transform.position = vTemp;
            }
            // サンドペーパー
            if (sandPower > 0)
            {
                // After release the power drains at the same rate it built up, down to 0.
                sandPower -= Time.deltaTime / sandPowerSpeed;
                sandPower = Mathf.Clamp01(sandPower);
                powerGauge.SetValue(sandPower);
            }
        }

        // Clock and score updates run only while PLAYING, so SETUP, READY, PAUSE, FINISH and
        // GAMEOVER freeze the display.
        if (gameStatus == CommonConst.GlovalGameStatus.GameStatus.PLAYING)
        {
            // ゲームモードごとに時間変化
            switch (gameMode)
            {
                case CommonConst.GlovalGameMode.GameMode.MISSION:
                    // タイマーカウントダウン
                    remainTime = timerSecond - (Time.time - startTime);
                    // Worked example: timerSecond 900 and 125.37 s elapsed give remainTime 774.63,
                    // shown as 12:54 and .63, with timeScore 3873 before the bonus of 100 per
                    // unused guide.
                    if (remainTime >= 0)
                    {
                        // テキスト処理
                        int seconds = Mathf.FloorToInt(remainTime);
                        int decimals = (int)((remainTime - seconds) * 100f);
                        int mins = seconds / 60;
                        seconds %= 60;
                        timerText.text = $"{mins:D2}:{seconds:D2}";
                        timerDecimalText.text = $".{decimals:D2}";
                        // スコア処理
                        timeScore = (int)(remainTime * 5f);
                        int guideScore = guideNum * 100;
                        totalScore = sumScore + timeScore + guideScore;
                        totalScoreText.text = $"TOTAL : {totalScore}";
                    }
                    else
                    {
                        remainTime = 0f;
                        // Running out of time finishes normally rather than failing;
                        // OnFinishPolish leaves PLAYING, so this fires once.
                        OnFinishPolish();
                    }
                    break;
                // Both modes count up from startTime; only TIMEATTACK code sets taFlag, so a FREE
                // round ends through OnFinishSlider instead.
                case CommonConst.GlovalGameMode.GameMode.TIMEATTACK:
                case CommonConst.GlovalGameMode.GameMode.FREE:
                    // タイマーをカウントアップ
                    remainTime = Time.time - startTime;
                    {
                        // テキスト処理
                        int seconds = Mathf.FloorToInt(remainTime);
                        int decimals = (int)((remainTime - seconds) * 100f);
                        int mins = seconds / 60;
                        seconds %= 60;
                        timerText.text = $"{mins:D2}:{seconds:D2}";
                        timerDecimalText.text = $".{decimals:D2}";
                    }
                    if (taFlag[0] && taFlag[1])
                    {
                        OnFinishPolish();
                    }
                    break;
            }
        }

        // ポーズ中はタイマー進行を止める
        if (gameStatus == CommonConst.GlovalGameStatus.GameStatus.PAUSE)
        {
            // Adding each paused frame's time to startTime keeps Time.time - startTime equal to
            // playing time only.
            startTime += Time.deltaTime;
        }


        // 一定時間でガードを解除
        if(guardTimer > 0)
        {
            // guardTimer is the grace window opened by a spent guard; OnPolish reads any value
            // above 0 as still inside it.
            guardTimer -= Time.deltaTime;
        }
        
        // 描画落としを考慮した変形処理
        if(isRequireDeform)
        {
            // With frame dropping off, the deform runs on the same frame as the request; otherwise
            // it waits for a frame where dFlag is true.
            if (dFlag || !dropFrameEneble)
            {
                metalMeshScript.DeformMesh();
                isRequireDeform = false;
            }
        }
        dFlag = !dFlag;
    }


    /// <summary>
    /// Cuts one stroke centred on the top vertex centerId, with rad the stroke direction. It
    /// gathers top vertices within 0.15 horizontally of the centre, finds their highest and lowest
    /// heights, and lowers only those within sandBiteHeight of the highest, so ridges wear before
    /// valleys. Each cut is weighted by the sandpaper texture sampled in the stroke's frame,
    /// hardness noise and sandPower. Mission guards and the time-attack flag are then checked
    /// before the vertex is written back.
    /// </summary>
    public void OnPolish(int centerId, Vector3 centerWorldPos, float rad)
    {
        // Because they start at 0 and 1, ceil and floor move only for heights within that range;
        // the preset thicknesses all lie inside it.
        float ceil = 0f;    // 最高値
        float floor = 1f;   // 最低値

        Vector3 centerTopVector = metalMeshScript.GetVertex(centerId);  // 中心のid、Y値取得
        List<int> diffIds = new List<int>();    // 削る対象の頂点
        for (int i = 0; i < topIds.Length; i++)
        {
            Vector3 checkVertex = metalMeshScript.GetVertex(topIds[i]);
            // 水平距離計算
            Vector2 centerVector = new Vector2(centerTopVector.x, centerTopVector.z);
            Vector2 checkVector = new Vector2(checkVertex.x, checkVertex.z);
            // 削る対象IDを決定
            if (Vector2.Distance(centerVector, checkVector) < 0.15f)
            {
                // Stores the position in topIds rather than the vertex id; the cutting loop maps
                // it back through topIds.
                diffIds.Add(i);
                // 最高値と最低値を決める
                if (checkVertex.y > ceil) { ceil = checkVertex.y; }
                if (checkVertex.y < floor) { floor = checkVertex.y; }
            }
        }
        // フィルターカットオフ計算
        sandCutoff = (sandCutoff * 0.9f + Mapf((ceil - floor), 0.1f, 0.0002f, 100f, 10000f) * 0.1f);
        sandCutoff = Mathf.Clamp(sandCutoff, 100f, 22000f);
        metalAudioHpf.cutoffFrequency = sandCutoff;

        // 削る対象IDに対して削る
        for (int i = 0; i < diffIds.Count; i++)
        {
            int vertId = topIds[diffIds[i]];    // 削る対象IDを削る対象Listから取得
            Vector3 vert = metalMeshScript.GetVertex(vertId);   // 削る対象頂点座標を取得
            // Only vertices within sandBiteHeight below the local peak are cut; with grit index 0
            // that band is 0.0095 deep.
            if (ceil - vert.y < sandBiteHeight)  // 調光区分の最高値から対象までの高さを計算
            {
                // Y軸回転の逆行列を使用して、中心からの相対位置を回転
                float x = (vert.x - centerTopVector.x) * Mathf.Cos(-rad) - (vert.z - centerTopVector.z) * Mathf.Sin(-rad);
                float y = (vert.z - centerTopVector.z) * Mathf.Cos(-rad) + (vert.x - centerTopVector.x) * Mathf.Sin(-rad);

                // The offset is multiplied by 100 and scaled so that sandWidth (30) units span the
                // whole texture. On a 256-pixel texture, an offset of 0.05 becomes 0.05 * 100 * 256
                // / 30 ≈ 42.7 pixels from the center.
                float xTex = x * 100 * sandTexture.width / sandWidth;
                float yTex = y * 100 * sandTexture.height / sandWidth;

                // Half the texture size is added so that the stroke centre samples the middle
                // pixel.
                int xIndex = (int)xTex + sandTexture.width / 2;
                int yIndex = (int)yTex + sandTexture.height / 2;  // テクスチャの中心を考慮

                Color32 color;
                // Offsets beyond the texture fall back to pixel (0, 0), so that pixel's red value
                // sets the cut outside the pad.
                if (xIndex >= 0 && xIndex < sandTexture.width && yIndex >= 0 && yIndex < sandTexture.height)
                {
                    color = sandTexture.GetPixel(xIndex, yIndex);
                }
                else
                {
                    color = sandTexture.GetPixel(0, 0);
                }
                // The red channel, a byte from 0 to 255, becomes a 0 to 1 weight for this vertex.
                float scrap = color.r / 255f;
                // パワー調整
                float depth = Mathf.Pow(ConRandom(metalSoftness, 0.01f, 1.0f, 3), 2);
                // 計算後の値を設定
                float power = depth * (sandActualRoughness - ((ceil - vert.y) * UnityEngine.Random.Range(0f, 1f))) * scrap * sandPower;
                // depth is ConRandom noise around metalSoftness, squared, so softness 0.5 gives
                // about 0.25. Example: depth 0.25, roughness 0.038, vertex 0.004 below the peak,
                // random 0.5, full red and power 1 give 0.25 * (0.038 - 0.002) = 0.009. Because
                // the vertex lies less than a quarter of the roughness below the peak, the bracket
                // stays positive.
                vert.y -= power;
                // Sparks and vibration trigger only for cuts above 0.001, so fine grits at low
                // power give no feedback.
                if(power > 0.001f)
                {
                    // 火花を表示
                    if (sparkEnable)
                    {
                        sparkEffect.RequestParticke(basePlaneObject.transform.TransformPoint(vert));
                        
                    }
                    // バイブを実行
                    if (vibeEnable)
                    {
                        Vibration.Vibrate(3);
                    }
                }
                // In MISSION, a cut below targetThickness costs a guard if none was spent within
                // the last second. Inside that window every such cut is pushed back up by five
                // times its depth, a net rise of four times. With no guards left, a cut outside
                // the window ends the game.
                if (gameMode == CommonConst.GlovalGameMode.GameMode.MISSION)
                {
                    // 初期高さ以下なら
                    if (vert.y < targetThickness)
                    {
                        // ガードがなくなっていたらゲームオーバー
                        if(guardNum == 0)
                        {
                            if(guardTimer <= 0f)
                            {
                                // The status check keeps later vertices in the same stroke from
                                // calling OnGameOver again.
                                if (gameStatus != CommonConst.GlovalGameStatus.GameStatus.GAMEOVER)
                                {
                                    OnGameOver();
                                }
                            }
                            else
                            {
                                vert.y += power * 5f;
                            }
                            
                        }
                        else
                        {
                            // ガード行動
                            if(guardTimer <= 0f)
                            {
                                // Only the first breach per second spends a guard; the one-second
                                // window covers the rest of that stroke and the strokes that
                                // follow within it.
                                guardNum--;
                                guardText.text = $"GUARD: {guardNum}";
                                guardTimer = 1.0f;
                            }
                            vert.y += power * 5f;

                            // ガードエフェクト
                            GetComponent<GuardEffectScript>().AnimStart();

                        }
                    }
                }
                // タイムアタックの条件クリア
                if(gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK)
                {
                    // Once set, taFlag[0] stays true until OnResetButton; CalcDiffer only touches
                    // taFlag[1].
                    if (vert.y <= targetThickness)
                    {
                        taFlag[0] = true;
                    }
                }

                metalMeshScript.SetVertex(diffIds[i], vert);    // 頂点を反映
            }
        }
        diffIds.Clear();
        diffIds = null;

        // The mesh itself is rebuilt later in Update, after all vertex data of the stroke has been
        // set.
        isRequireDeform = true; // 描画落としを考慮して、変形を要求
    }

    public void OnFinishPolish()
    {
        // FINISH takes the game out of PLAYING, which stops Update's input, clock and finish
        // checks.
        gameStatus = CommonConst.GlovalGameStatus.GameStatus.FINISH;

        // UIを見えなくさせる
        uiPanel.GetComponent<RectMask2D>().padding = new Vector4(uiPanel.GetComponent<RectTransform>().rect.width, 0, 0, 0);

        // ライトオン
        GetComponent<SpotLightScript>().AllLightOn();

        // ガイド除去
        horizontalGuideScript.HideGuide(false);
        // Cleared so that the next guide button press shows the guide instead of hiding it.
        isHorizontalGuide = false;

        // Viewを見えなくさせて、ゲーム終了
        basePlaneObject.GetComponent<TurnViewScript>().OnFinishPlane(true);
        cameraArmObject.GetComponent<TurnViewScript>().OnFinishArm();

        // 音を鳴らす
        audioSystem.clip = clipGameFinish;
        // The clip is assigned even when muted, so audioSystem holds the last result sound either
        // way.
        if (!muteSE) { audioSystem.Play(); }

        // ポイント表示
        if(gameMode == CommonConst.GlovalGameMode.GameMode.MISSION)
        {
            // Same score as Update's running total, taken at the final remainTime, which is 0 when
            // time ran out. For example, 200 s left and 3 guides add 1000 and 300 to sumScore.
            timeScore = (int)(remainTime * 5f);
            int guideScore = guideNum * 100;
            totalScore = sumScore + timeScore + guideScore;
            bool targetClear = totalScore >= missionTargetNum;
            GetComponent<GameStartFinishScript>().ShowScore(thickScore, differScore, timeScore, guideScore, totalScore, targetClear);

            // 取得ポイントを加算　保存
            int ogPoint = sds.saveData.TotalPoint;
            // The round's score, which may be negative, is added to the saved point total.
            sds.SetTotalPoint(ogPoint + totalScore);
            totalPointText.text = "POINT : " + sds.saveData.TotalPoint;

        }
        if(gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK)
        {
            // Truncates to hundredths in place, so 83.4567 becomes 83.45; MenuSceneSettings later
            // sends this truncated time.
            remainTime *= 100f;
            remainTime = Mathf.Floor(remainTime);
            remainTime /= 100f;
            // Clear means at or under missionTargetNum, used here as the best time to beat.
            bool targetClear = remainTime <= missionTargetNum;
            GetComponent<GameStartFinishScript>().ShowTime(remainTime, targetClear);
        }

    }




    // ゲームオーバー時に呼ばれる
    private void OnGameOver()
    {
        // Status is set first, so OnPolish's GAMEOVER check stops further calls within the same
        // stroke.
        gameStatus = CommonConst.GlovalGameStatus.GameStatus.GAMEOVER;

        // 音を鳴らす
        audioSystem.clip = clipGameOver;
        if (!muteSE) { audioSystem.Play(); }

        // ポイント計算
        totalScore = failScore;
        GetComponent<GameStartFinishScript>().ShowGameOver(totalScore);

        // 取得ポイントを加算　保存
        int ogPoint = sds.saveData.TotalPoint;
        sds.SetTotalPoint(ogPoint + totalScore);
        totalPointText.text = "POINT : " + sds.saveData.TotalPoint;
    }


    /// <summary>
    /// The finish slider ends the round. In TIMEATTACK it counts as a failure: failScore is shown
    /// but, unlike in OnGameOver, it is not added to the saved points. Other modes finish normally
    /// with scoring.
    /// </summary>
    public void OnFinishSlider()
    {
        // タイムアタックならゲームオーバー
        if (gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK)
        {
            // 音を鳴らす
            audioSystem.clip = clipGameOver;
            if (!muteSE) { audioSystem.Play(); }

            // ポイント計算
            totalScore = failScore;
            GetComponent<GameStartFinishScript>().ShowGameOver(totalScore);
            gameStatus = CommonConst.GlovalGameStatus.GameStatus.GAMEOVER;
            return;
        }
        OnFinishPolish();
    }


    public void OnReturnMenuButton()
    {
        // debug
        if(DEBUG_MODE)
        {
            ShowResetPanel();
            return;
        }
        // タッチイベント解除
        GetComponent<Inputevents>().ClearInputs();
        // リザルト表示させる
        SceneManager.sceneLoaded += MenuSceneSettings;
        // MenuSceneSettings is hooked before the transition, so it runs once the menu scene has
        // loaded, and it unhooks itself there.
        transitionManager.Transition("MenuScene", transition, 0f);
    }


    public void MenuSceneSettings(Scene nextScene, LoadSceneMode mode)
    {
        // Unhooking first keeps later scene loads from running this again.
        SceneManager.sceneLoaded -= MenuSceneSettings;
        MenuSceneScript menuSceneScript = GameObject.Find("MenuSceneController").GetComponent<MenuSceneScript>();
        menuSceneScript.gameMode = gameMode;
        menuSceneScript.gameResultScore.score = totalScore;
        menuSceneScript.gameResultScore.metal_id = metalIndex;
        menuSceneScript.gameResultScore.shape_id = meshIndex;
        // metalThickness is the minimum top height times 10 from CalcDiffer, while metalDiffer is
        // the raw spread.
        menuSceneScript.gameResultScore.height = metalThickness;
        menuSceneScript.gameResultScore.differ = metalDiffer;
        // Only a finished time attack is ranked: a given-up one hands on a time that places nowhere.
        bool unfinishedTimeAttack = gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK && gameStatus != CommonConst.GlovalGameStatus.GameStatus.FINISH;
        menuSceneScript.gameResultScore.time = unfinishedTimeAttack ? float.MaxValue : remainTime;
        menuSceneScript.gameResultScore.guide = guideNum;
        menuSceneScript.returnFromGame = true;
    }

    // リトライボタン
    public void OnRetryButton()
    {
        // UI復活（OnFinishPolishで隠したままにしない）
        uiPanel.GetComponent<RectMask2D>().padding = new Vector4(0, 0, 0, 0);
        // Retry goes through the full reset, so in debug mode it re-reads the dropdowns and plays
        // the transition.
        OnResetButton();
    }

    // リセット設定表示
    public void ShowResetPanel()
    {
        // SETUP keeps Update's playing branches idle while the reset panel is open.
        gameStatus = CommonConst.GlovalGameStatus.GameStatus.SETUP;
        resetPanel.SetActive(true);
        gameoverPanel.SetActive(false);
        finishPanel.SetActive(false);
    }

    // リセットボタン
    public void OnResetButton()
    {
        
        if(DEBUG_MODE)
        {
            // Debug resets read the dropdown values first, so every later step uses the new
            // settings.
            OnDropdownChanged();
        }
        
        // Finishスライダーを戻す
        finishSlider.GetComponent<FinishSliderScript>().OnReset();

        // サンドペーパー120番から選択
        ScrollSnapSelector ss = sandScrollView.GetComponent<ScrollSnapSelector>();
        ss.vIndex = 7;
        ss.forcePositionUpdate = true;
        // Index 0 with vIndex 7 matches the reversed page order that OnSandSelectScroll sets a few
        // lines below.
        sandArrayIndex = 0;
        // The button is hidden while the grit list is open, so its caption is searched inactive too.
        sandSelectButton.GetComponentInChildren<TMP_Text>(true).text = sandCaptionArray[sandArrayIndex];
        OnSandSelectScroll(sandArrayIndex);

        // 床の角度を初期位置に戻して、ゲーム進行可能に
        basePlaneObject.GetComponent<TurnViewScript>().OnFinishPlane(false);
        basePlaneObject.GetComponent<TurnViewScript>().OnChangePlaneAngle(0, false);
        cameraArmObject.GetComponent<TurnViewScript>().OnChangeArmAngle(3, false);
        // Camera arm height follows half of the new starting thickness.
        cameraArmObject.GetComponent<TurnViewScript>().OnChengeArmHeight(initialThickness / 2f);

        // スコアをリセット
        // メタルメッシュをリセット
        List<int> topIdList = metalMeshScript.ResetMetalMesh(initialThickness, metalRoughness, meshIndex, metalIndex);
        // topIds and rustArray are sized from the new mesh's top-vertex list; CalcDiffer copies
        // GetTopVertices into rustArray by index, so it relies on that list being no longer.
        topIds = new int[topIdList.Count];
        topIds = topIdList.ToArray();
        rustArray = new float[topIdList.Count];
        // The -1 sentinels make the next CalcDiffer record the opening spread and minimum height
        // as start values.
        startDifference = -1f;
        startThickness = -1f;
        
        // スコアテキスト更新
        thickScore = 0;
        differScore = -5000;
        // This must run before the gauge setup, because SetMax reads the startDifference this call
        // records. On this first call differ equals startDifference, so with metalScoreMax 10000 a
        // spread above target scores -5000 and thickness scores 0.
        metalDiffer = CalcDiffer();
        // ゲージを設定
        // ゲージを更新（自前の関数を用いて値を設定する）
        thickGaugeScript.SetMax(initialThickness);
        thickGaugeScript.SetMin(targetThickness);
        thickGaugeScript.SetTarget(targetThickness);
        thickGaugeScript.SetWarning(false);
        differGaugeScript.SetMax(startDifference);
        differGaugeScript.SetMin(0f);
        differGaugeScript.SetValue(startDifference);
        differGaugeScript.SetTarget(targetDiffer);

        // ガードの値更新
        guideNum = guideLimitNum;
        // Both counters refill to their limits for every round.
        guardNum = guardLimitNum;
        guideLimitText.text = guideNum.ToString();
        guideLimitText.color = Color.green;
        guardText.text = "GUARD: " + guardNum.ToString();

        // トータルスコアを表示
        if (gameMode == CommonConst.GlovalGameMode.GameMode.MISSION)
        {
            // Mission rounds show the target score and the full timer. With the defaults of 900 s
            // and 10 guides, the opening total is sumScore + 4500 + 1000, so an opening sumScore
            // of -5000 shows TOTAL : 500.
            int target = (int)missionTargetNum;
            if (target < -99999)
            {
                gameModeText.text = "TARGET : ----";
            }
            else
            {
                gameModeText.text = "TARGET : " + target;
            }
            int seconds = (int)timerSecond;
            int mins = seconds / 60;
            seconds %= 60;
            timerText.text = $"{mins:D2}:{seconds:D2}";
            timerDecimalText.text = $".{0:D2}";
            // スコア処理
            timeScore = (int)(timerSecond * 5f);
            int guideScore = guideNum * 100;
            totalScore = sumScore + timeScore + guideScore;
            totalScoreText.text = $"TOTAL : {totalScore}";
        }
        if (gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK || gameMode == CommonConst.GlovalGameMode.GameMode.FREE)
        {
            int seconds;

            // Best times above 9999 show dashes; otherwise a value such as 125.5 is shown as
            // 02:05.50.
            if(missionTargetNum > 9999f) {
                gameModeText.text = "BEST TIME : ----";
            }
            else
            {
                // テキスト処理
                seconds = Mathf.FloorToInt(missionTargetNum);
                int mins = seconds / 60;
                int decimals = (int)((missionTargetNum - seconds) * 100f);
                seconds %= 60;
                string t = $"{mins:D2}:{seconds:D2}.{decimals:D2}";
                gameModeText.text = "BEST TIME : " + t;
            }
            
            // The count-up clock starts from 00:00.00.
            seconds = 0;
            timerText.text = $"{seconds:D2}:{seconds:D2}";
            timerDecimalText.text = $".{seconds:D2}";

        }

        // ポイントUI設定
        HideScores();

        // ゲームオーバーを消す
        gameoverPanel.SetActive(false);

        // フィニッシュ時の獲得ポイントを非表示にする
        finishPanel.SetActive(false);

        // 水平ガイドを非表示
        horizontalGuideScript.HideGuide(false);
        isHorizontalGuide = false;

        // ライトオン
        GetComponent<SpotLightScript>().AllLightOn();

        // タイムアタック条件初期化
        taFlag[0] = false;
        taFlag[1] = false;

        // タイマー初期化
        startTime = Time.time;

        // ゲーム開始画面表示
        if(DEBUG_MODE)
        {
            // In debug, the reset panel hides at the transition's cut point and the countdown
            // starts at its end; both handlers unhook themselves.
            transitionManager.onTransitionCutPointReached += HideResetPanel;
            transitionManager.onTransitionEnd += ActivateReady;
            transitionManager.Transition(transition, 0.0f);
        }
        else
        {
            ActivateReady();
        }
            
    }

    // リセット窓を消す
    public void HideResetPanel()
    {
        // 床を傾ける
        basePlaneObject.GetComponent<TurnViewScript>().OnChangePlaneAngle(1, false);
        // Runs at the transition cut point: tilts the floor to angle index 1, closes the reset
        // panel and unmasks the UI that OnFinishPolish hid.
        resetPanel.SetActive(false);
        // UI復活
        uiPanel.GetComponent<RectMask2D>().padding = new Vector4(0, 0, 0, 0);
        gameStartPanel.SetActive(true);
        if(DEBUG_MODE)
        {
            // Unhooked only in debug, the one path that hooks it.
            transitionManager.onTransitionCutPointReached -= HideResetPanel;
        }
    }

    // ゲームスタート
    public void ActivateReady()
    {
        // READY precedes the countdown. Outside debug, HideResetPanel is not reached, so the floor
        // is tilted here and a delay of -2 is passed instead of 0.
        gameStatus = CommonConst.GlovalGameStatus.GameStatus.READY;
        float delay = 0f;
        if(DEBUG_MODE)
        {
            transitionManager.onTransitionEnd -= ActivateReady;
        }
        else
        {
            basePlaneObject.GetComponent<TurnViewScript>().OnChangePlaneAngle(1, false);
            basePlaneObject.GetComponent<TurnViewScript>().planeAngleIndex = 1;
            delay = -2f;
        }
        GetComponent<GameStartFinishScript>().StartCountdown(delay);
    }


    public void OnTurnButton(int direction)
    {
        // View buttons work only while PLAYING. The floor angle index wraps over 0 to 7, so
        // clockwise from 7 goes to 0; the arm angle clamps to 0 to 6 and the arm scale to 0 to 2.
        if(gameStatus == CommonConst.GlovalGameStatus.GameStatus.PLAYING)
        {
            int idx;
            switch (direction)
            {
                case 0: // 床を時計回りに回す
                    idx = basePlaneObject.GetComponent<TurnViewScript>().planeAngleIndex;
                    idx++;
                    if (idx > 7) { idx = 0; }
                    basePlaneObject.GetComponent<TurnViewScript>().OnChangePlaneAngle(idx, true); // idx枚目の画像に変更
                    break;
                case 1: // 床を反時計回りに回す
                    idx = basePlaneObject.GetComponent<TurnViewScript>().planeAngleIndex;
                    idx--;
                    if (idx < 0) { idx = 7; }
                    basePlaneObject.GetComponent<TurnViewScript>().OnChangePlaneAngle(idx, true); // idx枚目の画像に変更
                    break;
                case 2: // カメラを反時計回りにいする
                    idx = cameraArmObject.GetComponent<TurnViewScript>().armAngleIndex;
                    idx++;
                    if (idx > 6) { idx = 6; }
                    cameraArmObject.GetComponent<TurnViewScript>().OnChangeArmAngle(idx, true);
                    break;
                case 3: // カメラを時計回りに回す
                    idx = cameraArmObject.GetComponent<TurnViewScript>().armAngleIndex;
                    idx--;
                    if (idx < 0) { idx = 0; }
                    cameraArmObject.GetComponent<TurnViewScript>().OnChangeArmAngle(idx, true);
                    break;
                case 4: // カメラを下に下げる
                    idx = cameraArmObject.GetComponent<TurnViewScript>().armScaleIndex;
                    idx++;
                    if (idx > 2) { idx = 2; }
                    cameraArmObject.GetComponent<TurnViewScript>().OnChangeArmScale(idx);
                    break;
                case 5: // カメラを上げる
                    idx = cameraArmObject.GetComponent<TurnViewScript>().armScaleIndex;
                    idx--;
                    if (idx < 0) { idx = 0; }
                    cameraArmObject.GetComponent<TurnViewScript>().OnChangeArmScale(idx);
                    break;
            }
        }
    }


    public void OnDropdownChanged()
    {
        
        // Maps each dropdown index to a preset. For example, thickness index 1 gives 0.3, and
        // target index 2 then gives 0.3 - 0.1 = 0.2. A mode index outside 0 to 2 keeps the current
        // mode.
        meshIndex = shapeDropdown.value;
        metalIndex = materialDropdown.value;
        switch (gameModeDropdown.value)
        {
            case 0: gameMode = CommonConst.GlovalGameMode.GameMode.MISSION; break;
            case 1: gameMode = CommonConst.GlovalGameMode.GameMode.TIMEATTACK; break;
            case 2: gameMode = CommonConst.GlovalGameMode.GameMode.FREE; break;
        }
        float[] arrayTemp = { 0.5f, 0.3f, 0.15f };
        initialThickness = arrayTemp[thickDropdown.value];
        arrayTemp = new float[] { 0.02f, 0.05f, 0.1f };
        targetThickness = initialThickness - arrayTemp[targetThickDropdown.value];
        arrayTemp = new float[] { 0.1f, 0.08f, 0.05f };
        metalRoughness = arrayTemp[rustDropdown.value];
        arrayTemp = new float[] { 0.005f, 0.003f, 0.002f };
        targetDiffer = arrayTemp[targetDifferDropdown.value];
        arrayTemp = new float[] { 0.8f, 0.5f, 0.2f };
        metalSoftness = arrayTemp[hardnessDropdown.value];
        // float.Parse throws a FormatException on text that is not a number, after the other
        // fields have already been set.
        timerSecond = float.Parse(timerInputField.text);
    }

    
    public void OnSandSelectScroll(int index)
    {
        sandArrayIndex = index;
        // Example: index 3 gives roughness 5, so cuts reach up to 0.005 deep and the bite band is
        // 0.00125.
        sandRoughness = sandRoughnessArray[index];

        sandActualRoughness = (sandRoughness * 0.001f);
        sandBiteHeight = sandActualRoughness / 4;   // サンドペーパーの粒度/4が食い込む

        ScrollSnapSelector ss = sandScrollView.GetComponent<ScrollSnapSelector>();
        // Pages run opposite to grit index: with eight pages, index 0 selects page 7 and index 7
        // selects page 0.
        ss.vIndex = ss.verticalPages - index - 1;
        ss.forcePositionUpdate = true;

        // スクロールでカチッと鳴らす
        if (!seButton1.isPlaying && !muteSE && gameStatus == CommonConst.GlovalGameStatus.GameStatus.PLAYING)
        {
            // Clicks only during play, and only once the previous click has ended.
            seButton1.Play();
        }
    }

    // 削り選択ボタン
    public void OnSandChangeButton(bool inc)
    {
        if (inc)
        {
            sandArrayIndex++;
        }
        else
        {
            sandArrayIndex--;
        }
        // Clamped to the grit table, so presses past either end keep the coarsest or finest grit
        // while still refreshing the caption and scroll.
        sandArrayIndex = Mathf.Clamp(sandArrayIndex, 0, sandCaptionArray.Length - 1);
        sandSelectButton.GetComponentInChildren<TMP_Text>().text = sandCaptionArray[sandArrayIndex];
        OnSandSelectScroll(sandArrayIndex);

    }


    // 水平ガイド非表示、表示ボタン
    public void OnHorizontalGuide()
    {
        // Acts as a toggle: if the guide is hidden and guides remain, it shows the guide and
        // spends one; otherwise it hides the guide, which is also what a press does at zero
        // guides.
        if (!isHorizontalGuide && guideNum > 0)
        {
            // rustArrayを再計算
            List<Vector3> topVertList = metalMeshScript.GetTopVertices();


            for (int i = 0; i < topVertList.Count; i++)
            {
                rustArray[i] = topVertList[i].y;
            }
            // 薄さと差分計算
            float targetHeight = (Mathf.Max(rustArray) + Mathf.Min(rustArray)) / 2f;
            // The guide height is the midpoint of the highest and lowest top heights, so 0.48 and
            // 0.46 give 0.47.
            horizontalGuideScript.ShowGuide(targetHeight);

            // ガイド回数を減らす
            guideNum--;
            guideLimitText.text = guideNum.ToString();
            if(guideNum == 0)
            {
                // Red marks that no guides remain; OnResetButton turns it green again.
                guideLimitText.color = Color.red;
            }
            else
            {
                guideLimitText.color = Color.green;
            }
            
            isHorizontalGuide = true;
            return;
        }
        horizontalGuideScript.HideGuide(true);
        isHorizontalGuide = false;
    }

    // 水平ガイド光変更ボタン
    public void OnChangeHorizontalGuideMaterial()
    {
        horizontalGuideScript.ChangeColor();
    }

    // ゲーム設定パネル表示切り替え
    public void ShowPausePanel()
    {
        // A second press while the panel is open goes through the settings script's close handling
        // instead of closing directly.
        if (gameSettingsPanel.activeSelf)
        {
            gss.OnClose();
            return;
        }
        gameSettingsPanel.SetActive(true);
        statusBeforePause = gameStatus;
        // PAUSE stops play input and makes Update shift startTime, so the clock does not advance.
        gameStatus = CommonConst.GlovalGameStatus.GameStatus.PAUSE;
        // The listener is added on each open and removed in ClosePausePanel, so it is never
        // registered twice at once.
        gss.onCloseSettings.AddListener(ClosePausePanel);

    }

    private void ClosePausePanel()
    {
        // Closing returns to the state the game had when the panel opened.
        gameStatus = statusBeforePause;
        gss.onCloseSettings.RemoveListener(ClosePausePanel);
        gameSettingsPanel.SetActive(false);
    }


    // 各種設定読み取り
    private void ReadPrefs()
    {
        // 描画落とし
        dropFrameEneble = sds.gamePrefs.DROP_FRAME;

        // 火花SW
        sparkEnable = sds.gamePrefs.SPARK_ENABLE;

        // バイブSW
        vibeEnable = sds.gamePrefs.VIBERATE_ENABLE;

        // サンド音ミュート
        muteSand = sds.gamePrefs.SAND_MUTE;

        // SEミュート
        muteSE = sds.gamePrefs.SE_MUTE;

        // FPS表示
        fpsText.SetActive(sds.gamePrefs.SHOW_FPS);
    }


    // 差分の計算
    private float CalcDiffer()
    {
        // rustArrayを再計算
        List<Vector3> topVertList = metalMeshScript.GetTopVertices();

        // Refreshes rustArray with top heights, then derives the spread (max minus min) and
        // thickness (min) and turns them into scores, texts, gauges and taFlag[1]. The first call
        // after a reset records the start values that both score ranges map from.
        for (int i = 0; i < topVertList.Count; i++)
        {
            rustArray[i] = topVertList[i].y;
        }

        // 薄さと差分計算
        float differ = Mathf.Max(rustArray) - Mathf.Min(rustArray);

        // 初期設定
        if (startDifference < -0.1f)
        {
            startDifference = differ;
            startThickness = Mathf.Min(rustArray);
        }

        // Above target, the spread scores from -metalScoreMax/2 at the start spread up to 0 at
        // target: start 0.1, target 0.005 and spread 0.05 give about -2368. At or below target it
        // rises to metalScoreMax/2 at zero spread, so 0.002 gives 3000.
        if (differ > targetDiffer)
        {

            // 差分スコア計算
            differScore = (int)Mapf(differ, startDifference, targetDiffer, -1 * metalScoreMax / 2, 0f);
            
            // タイムアタック条件クリア確認
            if(gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK)
            {
                taFlag[1] = false;
            }
        }
        else
        {
            // 差分スコア計算
            differScore = (int)Mapf(differ, targetDiffer, 0f, 0, metalScoreMax / 2);

            // タイムアタック条件クリア確認
            if (gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK)
            {
                taFlag[1] = true;
            }
        }


        // 厚さスコア計算
        thickScore = (int)Mapf(Mathf.Min(rustArray), startThickness, targetThickness, 0f, metalScoreMax);
        // The thickness score maps linearly from 0 at the starting minimum to metalScoreMax at
        // targetThickness and is not clamped: start 0.5, target 0.48 and minimum 0.49 give 5000.
        sumScore = (differScore) + (thickScore);

        // 鉄の厚さを更新
        metalThickness = Mathf.Min(rustArray) * 10f;

        // スコアテキスト更新
        differPropertyText.text = (differ * 10).ToString();
        // Displayed heights use a factor of 10, matching metalThickness.
        targetDifferText.text = $"TARGET: {targetDiffer * 10}";
        // ゲージを更新（自前の関数を用いて値を設定する）
        differGaugeScript.SetValue(differ);
        thicknessText.text = (metalThickness).ToString();
        targetThickText.text = $"TARGET: {targetThickness * 10}";
        // ゲージを更新（自前の関数を用いて値を設定する）
        thickGaugeScript.SetValue(Mathf.Min(rustArray));
        if (gameMode == CommonConst.GlovalGameMode.GameMode.MISSION)
        {
            differScoreText.text = "SCORE : " + differScore;
            thickScoreText.text = "SCORE : " + thickScore;
        }

        // The warning turns on within 0.002 of target and stays on until OnResetButton clears it.
        if (Mathf.Min(rustArray) < targetThickness + 0.002f)
        {
            thickGaugeScript.SetWarning(true);
        }

        if (gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK)
        {
            // In time attack, the gauges show each finish condition as it currently stands.
            differGaugeScript.SetClear(taFlag[1]);
            thickGaugeScript.SetClear(taFlag[0]);
        }

        return differ;
    }

    // MissionScoreのタグが付与されたオブジェクトの表示をゲームモードに合わせて切り替える
    private void HideScores()
    {
        // FindGameObjectsWithTag only finds active objects, so the items found the first time are
        // kept to show them again once hidden. Free mode leaves them unchanged.
        if (missionScoreObjects == null) missionScoreObjects = GameObject.FindGameObjectsWithTag("MissionScore");
        if (gameMode == CommonConst.GlovalGameMode.GameMode.TIMEATTACK)
        {
            foreach (GameObject gameObject in missionScoreObjects)
            {
                gameObject.SetActive(false);
            }

        }
        if (gameMode == CommonConst.GlovalGameMode.GameMode.MISSION)
        {
            foreach (GameObject gameObject in missionScoreObjects)
            {
                gameObject.SetActive(true);
            }
        }
    }

    // 指定された範囲を別の範囲へマッピングする
    private float Mapf(float value, float start1, float stop1, float start2, float stop2)
    {
        // Linear remap without clamping, so values past stop1 run beyond stop2: Mapf(5, 0, 10,
        // 100, 200) is 150 and Mapf(15, 0, 10, 100, 200) is 250.
        return start2 + (stop2 - start2) * ((value - start1) / (stop1 - start1));
    }


    // Y軸周りに頂点を回転させる
    private Vector3 FixRotate(Vector3 inVertex, float angle)
    {
        // Rotates x and z by -angle degrees about Y and keeps y, so angle 90 turns (1, y, 0) into
        // (0, y, -1).
        Vector3 outVector;
        outVector.y = inVertex.y;
        outVector.x = inVertex.x * Mathf.Cos(-angle * Mathf.Deg2Rad) - inVertex.z * Mathf.Sin(-angle * Mathf.Deg2Rad);
        outVector.z = inVertex.z * Mathf.Cos(-angle * Mathf.Deg2Rad) + inVertex.x * Mathf.Sin(-angle * Mathf.Deg2Rad);
        return outVector;
    }


    // 中央値
    public float ConRandom(float center, float min, float max, int num)
    {
        // Random walk of num steps from center, each uniform within ±(max-min)/(2·num) and folded
        // back into [min, max] by reflecting at either bound. With center 0.5, bounds 0.01 and 1
        // and three steps, each step is within ±0.165, so results cluster near the centre more
        // than a single uniform draw would.
        float firstPosition = center;
        float minMove = (min - max) / (num * 2f);
        float maxMove = (max - min) / (num * 2f);
        for (int i = 0; i < num; i++)
        {
            firstPosition += UnityEngine.Random.Range(minMove, maxMove);
            if (firstPosition > max)
            {
                firstPosition = max * 2 - firstPosition;
            }
            if (firstPosition < min)
            {
                firstPosition = min * 2 - firstPosition;
            }
        }

        return firstPosition;
    }

}
