/*
 * Keeps progress and settings on disk as JSON through LitJson. Progress is total points, unlocked
 * metals, a high score for each metal and shape, and ten time-attack times for each metal; it is
 * AES-encrypted. Settings are stored as plain JSON. SaveDataInit or LoadSaveData must fill
 * saveData before any getter runs, because the getters index lists whose sizes come from
 * SaveDataInit or the loaded file. Every setter changes saveData in memory and then rewrites the
 * whole save file. Awake registers the converters LitJson needs, which must exist before any file
 * is written or read.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// データ保存、読み込み
public class SaveDataScript : MonoBehaviour
{

    // セーブデータファイル名
    private static string SAVEDATA_FILE_NAME = "savedata";
    // 環境設定ファイル名
    private static string PREFS_FILE_NAME = "pm_prefs.json";
    // セーブデータ暗号化
    private static readonly bool SAVEDATA_ENCRYPT = true;
    /// <summary>
    /// These defaults are copied into every new high-score entry by ScoreDataCreate.
    /// </summary>
    private const int DEFAULT_HIGHSCORE = -100000;
    private const float DEFAULT_HEIGHT = 10;
    private const float DEFAULT_DIFFER = 10;
    private const float DEFAULT_TIME = 0.0f;
    private const int DEFAULT_GUIDE = 0;
    /// <summary>
    /// This value fills each of the ten time-attack slots of a fresh save.
    /// </summary>
    private const float DEFAULT_TIMEATTACK = 10000.0f;

    // セーブデータ情報
    public SaveData saveData;
    /// <summary>
    /// HighScores is indexed [metalId][shapeId] and TimeAttacks by metalId. Serialized JSON must
    /// contain the TotalPoint key to pass CheckSaveData.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public int TotalPoint;
        public bool[] MetalUnlocked;
        public List<List<HighScoreResult>> HighScores;
        public List<TimeAttackResult> TimeAttacks;
    }

    // ハイスコア情報
    [Serializable]
    public class HighScoreResult
    {
        public int metal_id;
        public int shape_id;
        public int score;
        public float height;
        public float differ;
        public float time;
        public int guide;
    }

    // タイムアタック情報
    [Serializable]
    public class TimeAttackResult
    {
        public int metal_id;
        public List<float> result_times;
    }

    // 環境設定情報
    public GamePrefs gamePrefs;
    /// <summary>
    /// PrefsDataCreate sets the defaults here, including -1 for LOCALE_INDEX and RESOLUTION_INDEX.
    /// </summary>
    [Serializable]
    public class GamePrefs
    {
        // ゲーム
        public int LOCALE_INDEX;
        // オーディオ
        public float MASTER_VOL;
        public float SE_VOL;
        public bool SE_MUTE;
        public float SAND_VOL;
        public bool SAND_MUTE;
        // グラフィック
        public bool LIGHT_SHADOWS;
        public bool DROP_FRAME;
        public bool SPARK_ENABLE;
        // システム
        public bool VIBERATE_ENABLE;
        public int RESOLUTION_INDEX;
        public bool FULL_SCREEN;
        public int ANTIALIAS_INDEX;
        public bool SHOW_FPS;
        public bool BLOOM_ENABLE;
        public bool REFRECT_ENABLE;
    }

    /// <summary>
    /// Converters are registered first, so any later save or load sees floats, decimals and longs
    /// handled the same way.
    /// </summary>
    void Awake()
    {
        LitJsonInitial();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    // データ保存
    private void DataSave(bool isEncrypted)
    {
        // The JSON becomes UTF-8 bytes and then AES ciphertext. FileMode.Create truncates an
        // older, longer file, so no stale bytes remain after the new data.
        if(isEncrypted)
        {
            string saveJson = LitJson.JsonMapper.ToJson(saveData);
            byte[] sourceBytes = System.Text.Encoding.UTF8.GetBytes(saveJson);
            byte[] cryptBytes = AesEncrypt(sourceBytes);
            using (FileStream fs = new FileStream(FilePath(true), FileMode.Create, FileAccess.Write)){
                fs.Write(cryptBytes, 0, cryptBytes.Length);
            }
        }else{
            // With append set to false, the JSON text replaces the whole file.
            using (TextWriter tw = new StreamWriter(FilePath(true), false, Encoding.UTF8))
            {
                tw.Write(LitJson.JsonMapper.ToJson(saveData));
            }
        }
    }

    // データ読込
    // データ読み込みに失敗した場合、falseを返す
    private bool DataLoad(bool isEncrypted)
    {
        // The key check and a failed decryption (a damaged or truncated file) yield false;
        // exceptions from reading reach the caller.
        bool dataValid = false;
        if(isEncrypted)
        {
            using (FileStream fs = new FileStream(FilePath(true), FileMode.Open, FileAccess.Read)){
                byte[] cryptBytes = System.IO.File.ReadAllBytes(FilePath(true));
                byte[] decryptBytes;
                // A ciphertext of the wrong length or with bad padding throws in
                // TransformFinalBlock, and returning false here lets SaveDataInit rebuild the
                // defaults.
                try { decryptBytes = AesDecrypt(cryptBytes); }
                catch (CryptographicException) { return false; }
                string loadJson = System.Text.Encoding.UTF8.GetString(decryptBytes);

                // Only the presence of the TotalPoint text is checked. The mapper then replaces
                // saveData with a new object as a whole.
                if(CheckSaveData(loadJson))
                {
                    saveData = LitJson.JsonMapper.ToObject<SaveData>(loadJson);
                    dataValid = true;
                }
            }
        }else{
            StreamReader sr = new StreamReader(FilePath(true), Encoding.UTF8);
            string textJson = sr.ReadToEnd();
            sr.Close();

            if(CheckSaveData(textJson))
            {
                saveData = LitJson.JsonMapper.ToObject<SaveData>(textJson);
                dataValid = true;
            }
        }

        return dataValid;
    }

    private bool CheckSaveData(string str){
        return str.Contains("TotalPoint");
    }

    // 環境設定保存
    public void PrefsSave()
    {
        // Only this method writes settings, and PrefsDataInit calls it only when no settings file
        // exists, so later changes to gamePrefs stay in memory until it is called again.
        using (TextWriter tw = new StreamWriter(FilePath(false), false, Encoding.UTF8))
        {
            tw.Write(LitJson.JsonMapper.ToJson(gamePrefs));
        }
    }

    // 環境設定読込
    private void PrefsLoad()
    {
        StreamReader sr = new StreamReader(FilePath(false), Encoding.UTF8);
        string textJson = sr.ReadToEnd();
        sr.Close();

        // When MASTER_VOL is absent, gamePrefs keeps the defaults that PrefsDataInit built just
        // before.
        if(CheckPrefsData(textJson))
        {
            gamePrefs = LitJson.JsonMapper.ToObject<GamePrefs>(textJson);
        }
    }

    private bool CheckPrefsData(string str){
        return str.Contains("MASTER_VOL");
    }

    // メタルアンロック
    public bool[] GetMetalUnlocked()
    {
        // The stored array itself is returned, so a caller's edits change saveData but are not
        // written until a setter runs.
        return saveData.MetalUnlocked;
    }

    // Totalスコア
    public void SetTotalPoint(int val)
    {
        saveData.TotalPoint = val;
        DataSave(SAVEDATA_ENCRYPT);
    }

    // メタルアンロック
    public void SetMetalUnlocked(bool[] unlocked)
    {
        saveData.MetalUnlocked = unlocked;
        DataSave(SAVEDATA_ENCRYPT);
    }

    // ハイスコア取得
    public HighScoreResult GetHighScoreResult(int metalId, int shapeId)
    {
        // The entry is copied field by field so that the caller's changes do not reach saveData.
        // metalId and shapeId must lie within the list sizes; for example, 3 metals allow 0 to 2.
        List<HighScoreResult> scoreResults = saveData.HighScores[metalId];
        HighScoreResult t = new HighScoreResult();
        t.metal_id = scoreResults[shapeId].metal_id;
        t.shape_id = scoreResults[shapeId].shape_id;
        t.score = scoreResults[shapeId].score;
        t.height = scoreResults[shapeId].height;
        t.differ = scoreResults[shapeId].differ;
        t.time = scoreResults[shapeId].time;
        t.guide = scoreResults[shapeId].guide;
        return t;
    }

    // ハイスコア保存
    public void SetHighScoreResult(HighScoreResult hsr, int metalId, int shapeId)
    {
        // Values are copied into the existing entry rather than storing hsr, so the caller can
        // keep reusing its object; the entry must already exist.
        var highscore = saveData.HighScores;
        var scoreResults = highscore[metalId];
        scoreResults[shapeId].metal_id = hsr.metal_id;
        scoreResults[shapeId].shape_id = hsr.shape_id;
        scoreResults[shapeId].score = hsr.score;
        scoreResults[shapeId].height = hsr.height;
        scoreResults[shapeId].differ = hsr.differ;
        scoreResults[shapeId].time = hsr.time;
        scoreResults[shapeId].guide = hsr.guide;
        highscore[metalId] = scoreResults;
        saveData.HighScores = highscore;
        DataSave(SAVEDATA_ENCRYPT);
    }

    // タイムアタック取得
    public List<float> GetTimeAttackResult(int metalId)
    {
        // The live list is returned; editing it changes saveData without saving.
        return saveData.TimeAttacks[metalId].result_times;
    }

    // タイムアタック保存
    public void SetTimeAttackResult(List<float> resultTimes, int metalId)
    {
        // resultTimes is stored by reference, and metal_id is set from the index whatever it held
        // before.
        var timeAttacks = saveData.TimeAttacks;
        timeAttacks[metalId].metal_id = metalId;
        timeAttacks[metalId].result_times = resultTimes;
        saveData.TimeAttacks = timeAttacks;
        DataSave(SAVEDATA_ENCRYPT);
    }

    // セーブデータ初期化
    // セーブデータが存在すれば読み込み、
    // 読み込みに失敗した場合は初期化を行う。
    // なければ初期化を行い、ファイルを作成する
    public void SaveDataInit(int metalNum, int shapeNum)
    {
        if(File.Exists(FilePath(true)))
        {
            // A failed load rebuilds the defaults and writes them at once, so the game scene, which
            // reads the file, does not save over it from an empty saveData.
            if(!DataLoad(SAVEDATA_ENCRYPT) )
            {
                ScoreDataCreate(metalNum, shapeNum);
                DataSave(SAVEDATA_ENCRYPT);
            }
        }else{
            ScoreDataCreate(metalNum, shapeNum);
            DataSave(SAVEDATA_ENCRYPT);
        }
    }

    // セーブデータ読込
    public void LoadSaveData()
    {
        // The result is ignored; on a failed key check saveData keeps its current contents, as it
        // does when no save file has been written yet (the game scene opened first).
        if(File.Exists(FilePath(true))) DataLoad(SAVEDATA_ENCRYPT);  
    }

    // 環境設定初期化
    // 環境設定が存在すれば読み込み、
    // ファイルがなければ、ファイル作成
    public void PrefsDataInit()
    {
        // Defaults are built first so that gamePrefs is set even when the file fails the
        // MASTER_VOL check; a file that passes replaces the object whole.
        PrefsDataCreate();

        if(File.Exists(FilePath(false)))
        {
            PrefsLoad();
        }else{
            PrefsSave();
        }
    }

    // ファイルパス
    private static string FilePath(bool isSaveData)
    {
        // Both files live under Application.persistentDataPath, which stays writable where the
        // application folder is read-only or packed. The save extension follows SAVEDATA_ENCRYPT,
        // so switching it reads and writes a different file.
        // データファイル格納フォルダ
        string dataPath = Application.persistentDataPath;
        string path;
        if(isSaveData){
            // セーブデータ
            string fileName = SAVEDATA_FILE_NAME;
            
            // 保存データのファイル名
            if(SAVEDATA_ENCRYPT)
            {
                fileName += ".dat";
            }else{
                fileName += ".json";
            }
            
            // For example, this gives savedata.dat in the persistent data folder while
            // SAVEDATA_ENCRYPT is true.
            path = Path.Combine(dataPath, fileName);

        }else{
            // 環境設定
            path = Path.Combine(dataPath, PREFS_FILE_NAME);
        }
        return path;
    }

    // スコアデータ新規作成
    private string ScoreDataCreate(int metalNum, int shapeNum)
    {
        // Every field of the existing saveData is overwritten. metalNum must be at least 1,
        // because metal 0 is unlocked after the loop; shapeNum sets the length of each inner list.
        saveData.TotalPoint = 0;
        saveData.MetalUnlocked = new bool[metalNum];
        saveData.HighScores = new List<List<HighScoreResult>>();
        saveData.TimeAttacks = new List<TimeAttackResult>();
        for(int i = 0; i < metalNum; i++)
        {
            List<HighScoreResult> scoreResults = new List<HighScoreResult>();
            for(int j = 0; j < shapeNum; j++)
            {
                // ハイスコア新規作成

                HighScoreResult scoreResult = new HighScoreResult();
                scoreResult.metal_id = i;
                scoreResult.shape_id = j;
                scoreResult.score = DEFAULT_HIGHSCORE;
                scoreResult.height = DEFAULT_HEIGHT;
                scoreResult.differ = DEFAULT_DIFFER;
                scoreResult.time = DEFAULT_TIME;
                scoreResult.guide = DEFAULT_GUIDE;

                scoreResults.Add(scoreResult);
                
            }
            saveData.HighScores.Add(scoreResults);

            // タイムアタック新規作成
            var timeResult = new TimeAttackResult();
            timeResult.metal_id = i;
            timeResult.result_times = new List<float>();
            // Each metal gets exactly ten time-attack slots.
            for(int k = 0; k < 10; k++)
            {
                timeResult.result_times.Add(DEFAULT_TIMEATTACK);
            }
            saveData.TimeAttacks.Add(timeResult);

            // Metal Unlcoked
            saveData.MetalUnlocked[i] = false;

        }
        // Metal 0 starts unlocked and all the others start locked.
        saveData.MetalUnlocked[0] = true;

        return LitJson.JsonMapper.ToJson(saveData);
    }

    // 環境設定新規作成
    private void PrefsDataCreate()
    {
        gamePrefs = new GamePrefs();
        // ゲーム
        gamePrefs.LOCALE_INDEX = -1;
        // オーディオ
        gamePrefs.MASTER_VOL = 100;
        gamePrefs.SE_VOL = 100;
        gamePrefs.SE_MUTE = false;
        gamePrefs.SAND_VOL = 100;
        gamePrefs.SAND_MUTE = false;
        // グラフィック
        gamePrefs.LIGHT_SHADOWS = true;
        gamePrefs.DROP_FRAME = false;
        gamePrefs.SPARK_ENABLE = true;
        gamePrefs.VIBERATE_ENABLE = true;
        // システム
        gamePrefs.SHOW_FPS = false;
        gamePrefs.ANTIALIAS_INDEX = 0;
        gamePrefs.RESOLUTION_INDEX = -1;
        gamePrefs.FULL_SCREEN = true;
        gamePrefs.SHOW_FPS = false;
        gamePrefs.BLOOM_ENABLE = true;
        gamePrefs.REFRECT_ENABLE = true;
    }

    // LitJsonのうまく扱えない型の扱い方を登録しておく。
    private void LitJsonInitial()
    {
        // Floats are written as doubles and decimals as strings, and the importers below reverse
        // this. A height of 10, for example, goes out as a double and comes back through the
        // double-to-float importer.
        LitJson.JsonMapper.RegisterExporter<float>((obj, writer) => writer.Write(Convert.ToDouble(obj)));
        LitJson.JsonMapper.RegisterExporter<decimal>((obj, writer) => writer.Write(Convert.ToString(obj)));
            
        LitJson.JsonMapper.RegisterImporter<double, float>(input => Convert.ToSingle(input));
        // JSON integers arrive as int, so long fields need this widening importer.
        LitJson.JsonMapper.RegisterImporter<int, long>(input => Convert.ToInt64(input));
        LitJson.JsonMapper.RegisterImporter<string, decimal>(input => Convert.ToDecimal(input));
    }

    // AESマネージ作成（暗号化・復号共通）
    private AesManaged GetAesManager()
    {
        string aesiv = "1234567890123456";
        string aeskey = "1234567890123456";

        // AES生成
        var aesMng = new AesManaged();
        // 鍵の長さの指定
        aesMng.KeySize = 128;
        // ブロックの長さ
        aesMng.BlockSize = 128;
        // モード
        aesMng.Mode = CipherMode.CBC;
        // IV, Key
        aesMng.IV = System.Text.Encoding.UTF8.GetBytes(aesiv);
        // Key and IV must each be 16 bytes to match the 128-bit key and block sizes set above.
        aesMng.Key = System.Text.Encoding.UTF8.GetBytes(aeskey);
        // パディング
        aesMng.Padding = PaddingMode.PKCS7;
        
        return aesMng;
    }

    /// <summary>
    /// AES暗号化
    /// </summary>
    /// <param name="byteText">暗号化するバイト列</param>
    /// <returns>暗号化されたバイト列</returns>
    public byte[] AesEncrypt(byte[] byteText)
    {
        // A new AES object and transform are made on every call and disposed at the end.
        // TransformFinalBlock handles the whole buffer at once and adds PKCS7 padding, so the
        // output is the input length rounded up to the next multiple of 16; for example, 20 bytes
        // become 32, and 16 become 32.
        using var aesMng = GetAesManager();
        // 暗号化
        using ICryptoTransform enc = aesMng.CreateEncryptor();
        // バイナリ暗号化
        byte[] encrypted = enc.TransformFinalBlock(byteText, 0, byteText.Length);

        return encrypted;
    }

    /// <summary>
    /// AES復号
    /// </summary>
    /// <param name="byteText">復号するバイト列</param>
    /// <returns>復号されたバイト列</returns>
    public byte[] AesDecrypt(byte[] byteText)
    {
        // The same key, IV and padding are used as in AesEncrypt, so only its output decrypts, and
        // the padding is stripped to restore the original length.
        using var aesMng = GetAesManager();
        //復号
        using ICryptoTransform dec = aesMng.CreateDecryptor();
        byte[] decrypted = dec.TransformFinalBlock(byteText, 0, byteText.Length);

        return decrypted;
    }

}
