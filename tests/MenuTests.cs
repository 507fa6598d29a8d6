/*
 * Drives the menu scene through command strings and checks what it shows, which sound it plays,
 * and what it writes to the save and prefs files. Tests that need particular records seed them
 * through SaveDataScript, then open the scene again so the menu starts from that state. Do runs
 * its commands in order, and "wait n" lets slides, delayed texts, countdowns and saves advance.
 * Checks made before and after a wait therefore cover both the in-between and the settled state.
 * Play and Times prepare a started game and padded time lists for the return-to-menu tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GameMode = CommonConst.GlovalGameMode.GameMode;
using GameStatus = CommonConst.GlovalGameStatus.GameStatus;

public class MenuTests : Driver
{
    /// <summary>
    /// Prefix for commands that call a MenuSceneScript method, followed by the method name and an
    /// optional integer argument.
    /// </summary>
    const string Menu = "MenuSceneScript.";
    /// <summary>
    /// Ranking text shown when all five time-attack slots still hold the placeholder time, each
    /// slot printed as dashes.
    /// </summary>
    const string EmptyRanking = "RANKING\n<1> ----\n<2> ----\n<3> ----\n<4> ----\n<5> ----\n";

    [Fact]
    public void FirstStartCreatesSaveAndPrefsAndOpensOnAluminiumUnderTheTitle()
    {
        Open("MenuScene");

        // Screen lists each text object with its content, then the active panels, so the whole
        // first screen is compared at once.
        Assert.Equal("Version Text: ver. 1.0.0\n"
            + "Description Text: A light, soft metal. It cuts fast, so take care not to sand too deep.\n"
            + "Material Text: Aluminium\n"
            + "Metal Data Text: PRICE   : 10000\n    PENALTY : -5000\n    HV      : 30\n    GUIDE   : 10\n    GUARD   : 5\n"
            + "Mission Text: SCORE：5000 or up\n    SHAPE：1 or more\n"
            + "Total Point Text: POINT : 0\n"
            + "panels: Title Panel\n", Screen());
        // Only the first of the three metals starts unlocked, and the point total starts at zero.
        SaveDataScript.SaveData save = SavedFile();
        Assert.Equal(0, save.TotalPoint);
        Assert.Equal(new[] { true, false, false }, save.MetalUnlocked);
        // The range 0..23, split as (i / 8, i % 8), covers 3 metals by 8 shapes; for example i = 9
        // gives metal 1, shape 1. Every score starts at the -100000 placeholder.
        Assert.Equal(Enumerable.Range(0, 24).Select(i => (i / 8, i % 8, -100000)),
            save.HighScores.SelectMany(s => s).Select(h => (h.metal_id, h.shape_id, h.score)));
        // Three metals with ten time-attack slots each give 30 entries, all at the 10000
        // placeholder.
        Assert.Equal(Enumerable.Repeat(10000f, 30), save.TimeAttacks.SelectMany(t => t.result_times));
        Assert.Equal("{\"LOCALE_INDEX\":-1,\"MASTER_VOL\":100,\"SE_VOL\":100,\"SE_MUTE\":false,\"SAND_VOL\":100,\"SAND_MUTE\":false,"
            + "\"LIGHT_SHADOWS\":true,\"DROP_FRAME\":false,\"SPARK_ENABLE\":true,\"VIBERATE_ENABLE\":true,\"RESOLUTION_INDEX\":-1,"
            + "\"FULL_SCREEN\":true,\"ANTIALIAS_INDEX\":0,\"SHOW_FPS\":false,\"BLOOM_ENABLE\":true,\"REFRECT_ENABLE\":true}",
            File.ReadAllText(Path.Combine(dataPath, "pm_prefs.json")));
    }

    /// <summary>
    /// Mode 0 shows the mission and an empty high score, mode 1 the empty ranking and its finish
    /// condition, and mode 2 neither.
    /// </summary>
    [Theory]
    [InlineData(0, "MISSION", "HIGH SCORE:----", "SCORE：5000 or up\nSHAPE：1 or more")]
    [InlineData(1, "TIME ATTACK", EmptyRanking, "Until both THICKNESS\n and DIFFERENCE are below TARGET")]
    [InlineData(2, "PRACTICE", "", "")]
    public void ChoosingAModeShowsItsRecordsAndSlidesTheTitleAway(int mode, string name, string records, string mission)
    {
        Open("MenuScene");

        Do(Menu + "OnGameModeSelectButton " + mode);

        Assert.Equal(name, TextOf("Game Mode Text"));
        Assert.Equal(records, TextOf("High Score Text"));
        Assert.Equal(mission, TextOf("Mission Text"));
        Assert.Equal("Decide", Sound());
        // Right after the button, the title panel is partway through its slide: below 0 but not
        // yet fully down. After the wait it is gone.
        Assert.InRange(GameObject.Find("Title Panel").transform.localPosition.y, -1079f, -0.001f);
        Do("wait 0.5");
        Assert.Null(GameObject.Find("Title Panel"));
    }

    [Fact]
    public void BrowsingMetalsShowsTheLockedOneWithItsMissionAndTheTitleStepsBack()
    {
        // The menu opens on Aluminium, the first metal, so Prev starts disabled.
        Open("MenuScene");
        Do(Menu + "OnGameModeSelectButton 0", "wait 0.5");
        Assert.False(Interactable("Metal Prev Button"));
        Assert.True(Interactable("Metal Next Button"));

        // Argument 1 steps to the next metal and 0 to the previous one. Here it reaches Iron,
        // which is still locked, so its stats show as question marks while its mission is still
        // listed.
        Do(Menu + "OnMetalSelectButton 1");

        Assert.Equal("Click", Sound());
        Assert.Equal("?", TextOf("Material Text"));
        Assert.Equal("SCORE：5000 or up\nSHAPE：1 or more", TextOf("Mission Text"));
        Assert.Equal("PRICE   : ?\nPENALTY : ?\nHV      : ?\nGUIDE   : ?\nGUARD   : ?", TextOf("Metal Data Text"));
        Assert.NotEqual("Locked.", TextOf("Description Text"));
        // The "Locked." description only appears after the wait, not at the moment of the step.
        Do("wait 1");
        Assert.Equal("Locked.", TextOf("Description Text"));
        Assert.False(Interactable("Metal Next Button"));
        Assert.True(Interactable("Metal Prev Button"));
        Assert.False(Interactable("Shape 0"));

        Do(Menu + "OnMetalSelectButton 0");
        Assert.Equal("Aluminium", TextOf("Material Text"));
        Assert.True(Interactable("Metal Next Button"));

        // Going back to the title from a locked metal leaves the menu on Aluminium with its shapes
        // enabled, and plays the back sound.
        Do(Menu + "OnMetalSelectButton 1", Menu + "ShowTitlePanel");
        Assert.Equal("Back", Sound());
        Assert.NotNull(GameObject.Find("Title Panel"));
        Assert.Equal("Aluminium", TextOf("Material Text"));
        Assert.True(Interactable("Shape 0"));
    }

    [Fact]
    public void WithEveryMetalUnlockedTheMenuOpensOnTheLastWhereNextIsDisabled()
    {
        Open("MenuScene");
        // The unlock is written to the save and only read when the scene opens, hence the second
        // Open.
        Find<SaveDataScript>().SetMetalUnlocked(new[] { true, true, true });
        Open("MenuScene");
        string opened = TextOf("Material Text");

        // The value captured before the presses shows the menu already opened on the last metal,
        // and two Next presses do not move past it.
        Do(Menu + "OnMetalSelectButton 1", Menu + "OnMetalSelectButton 1");

        Assert.Equal("Stainless Steel", TextOf("Material Text"));
        // Stainless Steel, the last metal, has no mission text.
        Assert.Equal("", TextOf("Mission Text"));
        Assert.False(Interactable("Metal Next Button"));
        Assert.True(Interactable("Metal Prev Button"));
        Assert.Equal("Stainless Steel", opened);
    }

    /// <summary>
    /// A stored -100000 prints as dashes. The chosen shape is tinted (1, 0.5, 0.5) below the
    /// aluminium mission score of 5000 and (1, 0.8, 0.5) at or above it, so 4200 keeps 0.5 while
    /// 5000 gives 0.8. Unchosen shapes stay white.
    /// </summary>
    [Theory]
    [InlineData(-100000, "HIGH SCORE:----", 0.5f)]
    [InlineData(4200, "HIGH SCORE:4200", 0.5f)]
    [InlineData(5000, "HIGH SCORE:5000", 0.8f)]
    public void ChoosingAShapeShowsItsHighScoreEnablesStartAndColoursIt(int stored, string shown, float green)
    {
        Open("MenuScene");
        Find<SaveDataScript>().SetHighScoreResult(new SaveDataScript.HighScoreResult { metal_id = 0, shape_id = 3, score = stored }, 0, 3);
        Open("MenuScene");
        Do(Menu + "OnGameModeSelectButton 0", Menu + "OnMetalSelectButton 0");
        // Start stays disabled until a shape is chosen.
        Assert.False(Interactable("Start Button"));

        Do(Menu + "OnShapeButton 3");

        Assert.Equal(shown, TextOf("High Score Text"));
        Assert.True(Interactable("Start Button"));
        Assert.Equal("Click", Sound());
        Assert.Equal(new Color(1f, green, 0.5f, 1f), GameObject.Find("Shape 3").GetComponent<Image>().color);
        Assert.Equal(Color.white, GameObject.Find("Shape 2").GetComponent<Image>().color);
    }

    /// <summary>
    /// Mission mode on metal 0 shows the aluminium target. Time attack shows the best saved time,
    /// 75.43 seconds formatted as 01:15.43. Mission mode on metal 2 shows dashes as its target.
    /// </summary>
    [Theory]
    [InlineData(0, 0, "TARGET : 5000")]
    [InlineData(1, 0, "BEST TIME : 01:15.43")]
    [InlineData(0, 2, "TARGET : ----")]
    public void StartingHandsTheChoiceToTheGameWhichCountsDownToPlay(int mode, int metal, string target)
    {
        Open("MenuScene");
        SaveDataScript sds = Find<SaveDataScript>();
        sds.SetMetalUnlocked(new[] { true, true, true });
        sds.SetTimeAttackResult(Times(75.43f), 0);
        Open("MenuScene");
        // The menu opens on the last unlocked metal, so two Prev presses return to index 0 before
        // stepping forward metal times.
        Do(Menu + "OnGameModeSelectButton " + mode, Menu + "OnMetalSelectButton 0", Menu + "OnMetalSelectButton 0");
        for (int i = 0; i < metal; i++) Do(Menu + "OnMetalSelectButton 1");

        Do(Menu + "OnShapeButton 2", Menu + "StartGame", "wait 1");

        SandingMainMesh smm = Find<SandingMainMesh>();
        Assert.Equal(target, TextOf("Game Mode Text"));
        Assert.Equal((GameMode)mode, smm.gameMode);
        Assert.False(smm.DEBUG_MODE);
        Assert.Equal((2, metal), (smm.meshIndex, smm.metalIndex));
        // Thickness and roughness do not vary with mode or metal in these rows. Only targetDiffer,
        // checked next, depends on mode: 0.005 for missions and 0.001 otherwise.
        Assert.Equal((0.5f, 0.5f + 0.015686275f, 0.015686275f * 10), (smm.targetThickness, smm.initialThickness, smm.metalRoughness));
        Assert.Equal(mode == 0 ? 0.005f : 0.001f, smm.targetDiffer);
        // The metal index picks each per-metal value. For example, metal 1 gives softness 0.5,
        // score max 12000, fail score -6000, guide limit 7 and guard 3.
        Assert.Equal(new[] { 0.8f, 0.5f, 0.2f }[metal], smm.metalSoftness);
        Assert.Equal((new[] { 10000, 12000, 15000 }[metal], new[] { -5000, -6000, -8000 }[metal]), (smm.metalScoreMax, smm.failScore));
        Assert.Equal(new[] { "10", "7", "5" }[metal], TextOf("Guide Limit Text"));
        Assert.Equal("GUARD: " + new[] { 5, 3, 2 }[metal], TextOf("Guard Text"));
        // One second after start the game is still counting down; five more seconds bring it to
        // PLAYING.
        Assert.Equal(GameStatus.READY, smm.gameStatus);
        Do("wait 5");
        Assert.Equal(GameStatus.PLAYING, smm.gameStatus);
    }

    /// <summary>
    /// Setting the finish slider to 1 ends the play. totalScore is then set to 6000, above the 5000
    /// aluminium mission score, before returning.
    /// </summary>
    [Fact]
    public void ReturningWithAMissionScoreSavesItAndThePointsAndUnlocksIron()
    {
        Open("MenuScene");
        Play(0, 1);
        Do("FinishSliderScript.slider.value=1");
        // The point total shown at the end of the game is the one the menu must show after the
        // return.
        string points = TextOf("Total Point Text");
        Find<SandingMainMesh>().totalScore = 6000;

        Do("SandingMainMesh.OnReturnMenuButton", "wait 2");

        Assert.Equal("Aluminium", TextOf("Material Text"));
        Assert.Equal("HIGH SCORE:6000", TextOf("High Score Text"));
        Assert.Equal(points, TextOf("Total Point Text"));
        // Meeting the mission marks it COMPLETED and unlocks Iron. The unlock notice appears once;
        // the next open starts on Iron without it.
        Assert.Equal("SCORE：5000 or up\nSHAPE：1 or more\n<color=red>COMPLETED</color>", TextOf("Mission Text"));
        Assert.Equal("Material[ Iron ] has been\nunlocked.", TextOf("Unlock Info Text"));
        Do(Menu + "HideUnlockInfo");
        Assert.Null(GameObject.Find("Unlock Info Panel"));

        Open("MenuScene");
        Assert.Equal("Iron", TextOf("Material Text"));
        Assert.Null(GameObject.Find("Unlock Info Panel"));
        Assert.Equal(points, TextOf("Total Point Text"));
        Do(Menu + "OnGameModeSelectButton 0", Menu + "OnMetalSelectButton 0", Menu + "OnShapeButton 1");
        Assert.Equal("HIGH SCORE:6000", TextOf("High Score Text"));
    }

    [Fact]
    public void ReturningWithATimeInsertsItInOrderInRedOnlyOnce()
    {
        Open("MenuScene");
        // Seeded best times of 1.5 and 100 seconds, padded to ten with the placeholder.
        Find<SaveDataScript>().SetTimeAttackResult(Times(1.5f, 100f), 0);
        Open("MenuScene");
        Play(1, 0);
        // Setting both taFlag entries to true ends the time attack, and the finish text then
        // carries the time taken.
        bool[] reached = Get<bool[]>(Find<SandingMainMesh>(), "taFlag");
        reached[0] = reached[1] = true;
        Do("wait 0.1");
        string time = TextOf("Finish Text").Substring("TIME : ".Length);

        Do("SandingMainMesh.OnReturnMenuButton", "wait 2", Menu + "OnGameModeSelectButton 1");

        // The new time falls between 1.5 and 100 seconds, so it lands second and pushes 100
        // seconds to third. It is red only on the return right after the play, plain on a later
        // open, and the list stays at ten entries.
        string ranking = $"RANKING\n<1>00:01.50\n<color=red><2>{time}</color>\n<3>01:40.00\n<4> ----\n<5> ----\n";
        Assert.Equal(ranking, TextOf("High Score Text"));
        Open("MenuScene");
        Do(Menu + "OnGameModeSelectButton 1");
        Assert.Equal(ranking.Replace("<color=red>", "").Replace("</color>", ""), TextOf("High Score Text"));
        Assert.Equal(10, SavedFile().TimeAttacks[0].result_times.Count);
    }

    /// <summary>
    /// An equal score replaces the stored one, but a lower one does not. The seeded record has no
    /// time, so a time above zero proves the record came from this play.
    /// </summary>
    [Theory]
    [InlineData(7000, 6000, "HIGH SCORE:7000", false)]
    [InlineData(6000, 6000, "HIGH SCORE:6000", true)]
    public void AMissionScoreReplacesTheHighScoreOnlyAtOrAboveIt(int stored, int score, string shown, bool replaced)
    {
        Open("MenuScene");
        Find<SaveDataScript>().SetHighScoreResult(new SaveDataScript.HighScoreResult { metal_id = 0, shape_id = 4, score = stored }, 0, 4);
        Open("MenuScene");
        Do(Menu + "OnMetalSelectButton 0");
        Play(0, 4);
        Do("FinishSliderScript.slider.value=1");
        Find<SandingMainMesh>().totalScore = score;

        Do("SandingMainMesh.OnReturnMenuButton", "wait 2");

        Assert.Equal(shown, TextOf("High Score Text"));
        Assert.Equal(replaced, SavedFile().HighScores[0][4].time > 0);
    }

    /// <summary>
    /// With Iron's shape 0 at 7000, Stainless Steel unlocks only when a second Iron shape also
    /// reaches 7000; 6999 leaves it locked. The check runs as the menu opens, which starts on Iron
    /// as the last unlocked metal.
    /// </summary>
    [Theory]
    [InlineData(6999, false)]
    [InlineData(7000, true)]
    public void StainlessUnlocksWhenTwoIronShapesReachItsScore(int second, bool unlocked)
    {
        Open("MenuScene");
        SaveDataScript sds = Find<SaveDataScript>();
        sds.SetMetalUnlocked(new[] { true, true, false });
        sds.SetHighScoreResult(new SaveDataScript.HighScoreResult { metal_id = 1, shape_id = 0, score = 7000 }, 1, 0);
        sds.SetHighScoreResult(new SaveDataScript.HighScoreResult { metal_id = 1, shape_id = 5, score = second }, 1, 5);

        Open("MenuScene");

        Assert.Equal("Iron", TextOf("Material Text"));
        Assert.Equal(unlocked, GameObject.Find("Unlock Info Panel") != null);
        Assert.Equal(unlocked, SavedFile().MetalUnlocked[2]);
        if (unlocked) Assert.Equal("Material[ Stainless Steel ] has been\nunlocked.", TextOf("Unlock Info Text"));
    }

    /// <summary>
    /// Escape closes the settings panel. Locale index 1 switches the metal texts to Japanese,
    /// including the locked description.
    /// </summary>
    [Fact]
    public void SettingsOpenAndCloseAndTheChosenLanguageSwitchesTheMetalTexts()
    {
        Open("MenuScene");
        Do(Menu + "OnGameModeSelectButton 0", Menu + "OnSettingButton", "wait 0.1");
        Assert.NotNull(GameObject.Find("Settings Panel"));

        Do("GameSettingsScript.localeDropdown.value=1", "key Escape", "wait 2");

        Assert.Null(GameObject.Find("Settings Panel"));
        Assert.Equal("アルミニウム", TextOf("Material Text"));
        Assert.Equal("軽くて柔らかい金属。よく削れるので、削りすぎに注意。", TextOf("Description Text"));
        Assert.Equal("スコア：5000 点以上\nシェイプ：1 種類以上", TextOf("Mission Text"));
        Do(Menu + "OnMetalSelectButton 1", "wait 1");
        Assert.Equal("未開放", TextOf("Description Text"));

        // Switching the locale back to index 0 returns the metal and mission texts to English.
        Do(Menu + "OnMetalSelectButton 0", "key Escape", "GameSettingsScript.localeDropdown.value=0", Menu + "OnSettingButton", "wait 2");

        Assert.Null(GameObject.Find("Settings Panel"));
        Assert.Equal("Aluminium", TextOf("Material Text"));
        Assert.Equal("SCORE：5000 or up\nSHAPE：1 or more", TextOf("Mission Text"));
    }

    // From the menu: choose mode and shape, start, and play past the countdown.
    static void Play(int mode, int shape)
        => Do(Menu + "OnGameModeSelectButton " + mode, Menu + "OnShapeButton " + shape, Menu + "StartGame", "wait 8");

    /// <summary>
    /// Pads the given best times with the 10000 placeholder to ten, the length of one time-attack
    /// list. For example, Times(75.43f) gives 75.43 followed by nine placeholders.
    /// </summary>
    static List<float> Times(params float[] best) => best.Concat(Enumerable.Repeat(10000f, 10 - best.Length)).ToList();

    /// <summary>
    /// Reads a button's interactable flag, looked up by object name.
    /// </summary>
    static bool Interactable(string button) => GameObject.Find(button).GetComponent<Button>().interactable;

    /// <summary>
    /// Gives the clip name only while UiSoundScript's source is still playing, so a sound that has
    /// already ended reads as empty.
    /// </summary>
    static string Sound()
    {
        AudioSource source = Get<AudioSource>(Find<UiSoundScript>(), "audioSource");
        return source.isPlaying ? source.clip.name : "";
    }
}
