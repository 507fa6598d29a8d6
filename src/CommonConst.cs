// ゲーム全体で使う定数
public class CommonConst
{
    public class GlovalGameMode
    {
        /// <summary>
        /// Three modes, like the three options of the game scene's mode dropdown.
        /// </summary>
        public enum GameMode { MISSION, TIMEATTACK, FREE }
    }

    public class GlovalGameStatus
    {
        /// <summary>
        /// The countdown runs only in READY, stops in SETUP, and sets PLAYING when it ends.
        /// </summary>
        public enum GameStatus { SETUP, READY, PLAYING, PAUSE, FINISH, GAMEOVER }
    }

    // 設定画面のトグル番号
    public enum SettingsToggleID { SHADOW, DEFORM, SPARK, MUTE_SAND, MUTE_UI, FULL_SCREEN, SHOW_FPS, BLOOM, REFRECT }

    // アンチエイリアスの選択番号
    public enum AntialiasID { AA_LOW, SMAA_HIGH, SMAA_MEDIUM, SMAA_LOW, NONE }
}
