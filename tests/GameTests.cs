/*
 * End-to-end checks of the sanding game: each test opens a scene, sends text commands through Do
 * (script calls, field assignments, waits, pointer press, move and release) and asserts on scene
 * objects, texts and the saved file. StartTraining opens the training scene, runs any setup
 * commands and resets, waiting 4 s until play has begun; StartFromMenu enters through the menu
 * with a game mode and waits 7 s. Sand presses over the highest rust marker and strokes back and
 * forth, calling an optional callback after every move so a test can sample state mid-stroke.
 * Heights gives the rust markers' local heights, which most checks compare before and after.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Status = CommonConst.GlovalGameStatus.GameStatus;

public class GameTests : Driver
{
    /// <summary>
    /// Looked up again on every use, so after a menu start loads the game scene it refers to that
    /// scene's SandingMainMesh.
    /// </summary>
    static SandingMainMesh Smm => Find<SandingMainMesh>();

    /// <summary>
    /// Setup commands run before the reset so the values they set are the ones the reset reads; the
    /// 4 s wait outlasts the countdown, which the reset test sees at 3 after 0.02 s and finished 3
    /// s later.
    /// </summary>
    static void StartTraining(params string[] setup)
    {
        Open("SandingMainScene2");
        Do(setup);
        Do("SandingMainMesh.OnResetButton", "wait 4");
    }

    /// <summary>
    /// Mode 0 is the timed mission and 1 the time attack in these tests; 7 s covers the scene
    /// change and countdown, as the first test sees READY after 1 s and PLAYING after 7 s.
    /// </summary>
    static void StartFromMenu(int mode)
    {
        Open("MenuScene");
        Do($"MenuSceneScript.OnGameModeSelectButton {mode}", "MenuSceneScript.OnShapeButton 0", "MenuSceneScript.StartGame", "wait 7");
    }

    // Strokes back and forth through the highest rust marker, along its row (the plate is turned 45° about y).
    static void Sand(int frames, Action each = null)
    {
        // Ascending order by world y, then Last, starts the stroke where the rust stands highest;
        // among equal heights the stable sort keeps the later one.
        Vector3 c = GameObject.FindGameObjectsWithTag("RustFragment").OrderBy(g => g.transform.position.y).Last().transform.position;
        // Screen x, y map to world x, z under the stub camera, so this presses straight above the
        // marker; invariant formatting keeps a dot as the decimal separator in any culture.
        Do(FormattableString.Invariant($"press {c.x:F3} {c.z:F3}"));
        for (int i = 0; i < frames; i++)
        {
            // t swings between −0.2 and 0.2, a full swing about every 63 moves (2π / 0.1); adding
            // it to both x and z keeps the pointer on the diagonal through the marker. At i = 0 t
            // is 0, so the first move stays on the press point.
            float t = 0.2f * Mathf.Sin(i * 0.1f);
            Do(FormattableString.Invariant($"move {c.x + t:F3} {c.z + t:F3}"));
            // Runs after each move, so a stroke of 40 moves gives 40 samples while the pointer is
            // still down.
            each?.Invoke();
        }
        Do("release");
    }

    /// <summary>
    /// Local heights ignore the plate's turn and position; tests that zip two calls pair markers by
    /// index, so they rely on the tag search returning the same order each time.
    /// </summary>
    static float[] Heights() => GameObject.FindGameObjectsWithTag("RustFragment").Select(g => g.transform.localPosition.y).ToArray();

    /// <summary>
    /// The cast throws if the object has no RectTransform. Gauges read 300 when full and 0 when
    /// empty in these tests.
    /// </summary>
    static float Width(string name) => ((RectTransform)GameObject.Find(name).transform).sizeDelta.x;

    /// <summary>
    /// GameObject.Find returns only active objects, so a hidden panel counts as not shown.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;

    /// <summary>
    /// Every AudioSource on the object needs a clip, and one must carry this name, or First throws.
    /// </summary>
    static AudioSource Sound(string clip) => Smm.gameObject.GetComponents<AudioSource>().First(s => s.clip.name == clip);

    [Fact]
    public void StartFromMenuBuildsRustyPlateAndCountsDownToPlaying()
    {
        Open("MenuScene");
        Do("MenuSceneScript.OnGameModeSelectButton 0", "MenuSceneScript.OnShapeButton 0", "MenuSceneScript.StartGame", "wait 1");
        // Only 1 s after the start the countdown is still running, so the fresh plate can be
        // checked before any play.
        Assert.Equal(Status.READY, Smm.gameStatus);
        Assert.False(Smm.DEBUG_MODE);
        float[] h = Heights();
        Assert.Equal(121, h.Length);
        Assert.All(h, y => Assert.InRange(y, 0.51f, 0.61f));
        // Both texts show heights scaled by ten with default float formatting: the thinnest marker
        // as thickness, and max minus min as the difference.
        Assert.Equal((h.Min() * 10).ToString(), TextOf("Thickness Text"));
        Assert.Equal(((h.Max() - h.Min()) * 10).ToString(), TextOf("Differ Text"));
        string screen = Screen();
        // Each line must appear whole, newline included, in the Screen dump, so "GUARD: 5" would
        // not match a "GUARD: 50" line.
        foreach (string line in new[] { "Game Mode Text: TARGET : 5000", "Timer Text: 15:00", "Timer Decimal Text: .00", "Guard Text: GUARD: 5",
            "Guide Limit Text: 10", "Total Score Text: TOTAL : 500", "Target Thick Text: TARGET: 5", "Differ Score Text: SCORE : -5000", "panels: UI Panel, Game Start Panel" })
            Assert.Contains(line + "\n", screen);
        Assert.Equal(300f, Width("Thickness Gauge Mask"));
        Assert.Equal(300f, Width("Differ Gauge Mask"));
        // 1 + 3 s in, the count is at 2; 3 s more and play has begun with the 15:00 timer already
        // running.
        Do("wait 3");
        Assert.Equal("2", TextOf("Count Text"));
        Do("wait 3");
        Assert.Equal(Status.PLAYING, Smm.gameStatus);
        Assert.False(Shown("Game Start Panel"));
        Assert.Equal("14:58", TextOf("Timer Text"));
    }

    [Fact]
    public void TrainingResetReadsPanelHidesItAtCutPointAndCountsDown()
    {
        Open("SandingMainScene2");
        Assert.Equal(Status.SETUP, Smm.gameStatus);
        Assert.True(Shown("Reset Panel"));
        Assert.False(Shown("Total Score Text"));
        // Dropdown values go through the stub setter, which raises onValueChanged as a user's
        // choice would; the timer text of 90 seconds later shows as 01:30.
        Do("SandingMainMesh.thickDropdown.value=1", "SandingMainMesh.targetThickDropdown.value=1", "SandingMainMesh.rustDropdown.value=2",
            "SandingMainMesh.materialDropdown.value=1", "SandingMainMesh.timerInputField.text=90", "SandingMainMesh.gameModeDropdown.value=0",
            "SandingMainMesh.OnResetButton");
        Assert.False(Shown("Reset Panel"));
        Assert.True(Shown("Total Score Text"));
        Assert.Equal(Status.SETUP, Smm.gameStatus);
        // The reset itself leaves SETUP; READY and the count of 3 appear only once time moves on,
        // and 0.02 s is enough.
        Do("wait 0.02");
        Assert.Equal(Status.READY, Smm.gameStatus);
        Assert.Equal("3", TextOf("Count Text"));
        // Thick dropdown 1 gives markers between 0.3 and 0.35, material dropdown 1 the Iron
        // material and target dropdown 1 the 2.5 target.
        Assert.All(Heights(), y => Assert.InRange(y, 0.3f, 0.35f));
        Assert.Equal("Iron", Smm.metalObject.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal("01:30", TextOf("Timer Text"));
        Assert.Equal("TARGET: 2.5", TextOf("Target Thick Text"));
        Do("wait 3");
        Assert.Equal(Status.PLAYING, Smm.gameStatus);

        // Return during the countdown goes back to the set-up, where the countdown stops.
        Do("SandingMainMesh.OnResetButton", "wait 1", "SandingMainMesh.OnReturnMenuButton", "wait 4");
        Assert.Equal(Status.SETUP, Smm.gameStatus);
        Assert.True(Shown("Reset Panel"));
        Assert.False(Shown("Game Start Panel"));
    }

    [Fact]
    public void SandingStrokeCutsPlateWithPowerSoundSparksAndScores()
    {
        StartTraining();
        float[] before = Heights();
        string differ = TextOf("Differ Text");
        // Held by reference: the NotEqual at the end compares elements, so it passes only if the
        // mesh now holds a new array with changed values, not this same array changed in place.
        Vector3[] mesh = Smm.metalObject.GetComponent<MeshFilter>().mesh.vertices;
        var filter = Smm.metalObject.GetComponent<AudioHighPassFilter>();
        Transform pool = GameObject.Find("Spark Pool").transform;
        int sparks = 0;
        bool sound = false;
        Sand(40, () =>
        {
            // Keeps the largest count of active spark children seen in any one sample, so it never
            // exceeds the pool's size even if sparks are reused.
            sparks = Math.Max(sparks, Enumerable.Range(0, pool.childCount).Count(i => pool.GetChild(i).gameObject.activeSelf));
            sound |= Smm.seSanding.isPlaying;
        });
        Assert.True(sound);
        // Read right after release with no wait: the power gauge is still full here and empties
        // within the next 0.5 s.
        Assert.Equal(300f, Width("Power Mask"));
        Assert.InRange(sparks, 1, 10);
        Assert.NotEqual(5000f, filter.cutoffFrequency);
        float[] after = Heights();
        Assert.True(after.Sum() < before.Sum());
        // Zip pairs markers by index; in training no marker may rise during a stroke.
        Assert.All(before.Zip(after), p => Assert.True(p.Second <= p.First));
        Assert.Equal(((after.Max() - after.Min()) * 10).ToString(), TextOf("Differ Text"));
        Assert.NotEqual(differ, TextOf("Differ Text"));
        Assert.True(Width("Differ Gauge Mask") < 300f);
        Assert.NotEqual(mesh, Smm.metalObject.GetComponent<MeshFilter>().mesh.vertices);
        Do("wait 0.5");
        Assert.False(Smm.seSanding.isPlaying);
        Assert.Equal(0f, Width("Power Mask"));
        Assert.Equal(0, Enumerable.Range(0, pool.childCount).Count(i => pool.GetChild(i).gameObject.activeSelf));
    }

    [Fact]
    public void GritListAndStepButtonsChooseCaptionAndCutDepth()
    {
        StartTraining();
        // Its y position tracks the grit the list shows: 700 for the starting grit and 0 once
        // #4000 is chosen.
        Transform content = Get<RectTransform>(Smm.sandScrollView.GetComponent<ScrollSnapSelector>(), "content");
        Do("SandSelectScript.OnSandSelectButton");
        Assert.False(Shown("Sand Select Button"));
        Assert.Equal(700f, content.localPosition.y);
        // Choosing #400 closes the list, captions it and sets the roughness to 0.01.
        Do("SandingMainMesh.OnSandSelectScroll 2", "SandSelectScript.OnSandSelectScroll #400");
        Assert.False(Shown("Sand Scroll View"));
        Assert.Equal("#400", TextOf("Sand Caption"));
        Assert.Equal(0.01f, Get<float>(Smm, "sandActualRoughness"), 6);
        Do("SandingMainMesh.OnSandChangeButton false", "SandingMainMesh.OnSandChangeButton false", "SandingMainMesh.OnSandChangeButton false");
        Assert.Equal("#120", TextOf("Sand Caption"));
        for (int i = 0; i < 8; i++) Do("SandingMainMesh.OnSandChangeButton true");
        Assert.Equal("#4000", TextOf("Sand Caption"));
        Do("SandSelectScript.OnSandSelectButton");
        Assert.Equal(0f, content.localPosition.y);
        Do("SandSelectScript.OnSandSelectScroll #4000");
        float before = Heights().Sum();
        Sand(60);
        float fine = before - Heights().Sum();
        // Retry rebuilds the plate and resets the grit to #120, so the same 60-move stroke
        // compares coarse with fine grit: #120 must remove over ten times as much height as #4000.
        Do("SandingMainMesh.OnRetryButton", "wait 4");
        Assert.Equal("#120", TextOf("Sand Caption"));
        before = Heights().Sum();
        Sand(60);
        Assert.True(before - Heights().Sum() > 10 * fine);
    }

    [Fact]
    public void TurnButtonsTurnPlateTiltAndZoomCameraWithSound()
    {
        StartTraining();
        Transform plate = Smm.basePlaneObject.transform, arm = Smm.cameraArmObject.transform;
        Do("SandingMainMesh.OnTurnButton 0");
        // Checked before any wait, the turn is still animating from the plate's 45° toward 90°.
        Assert.InRange(plate.eulerAngles.y, 45.5f, 89.5f);
        Assert.True(Sound("Turn").isPlaying);
        Do("wait 0.3");
        Assert.Equal(90f, plate.eulerAngles.y, 2);
        // Presses without waits add up: 90 − 3 × 45 = −45, which eulerAngles reports as 315; one
        // more +45 gives 360, reported as 0.
        Do("SandingMainMesh.OnTurnButton 1", "SandingMainMesh.OnTurnButton 1", "SandingMainMesh.OnTurnButton 1", "wait 0.3");
        Assert.Equal(315f, plate.eulerAngles.y, 2);
        Do("SandingMainMesh.OnTurnButton 0", "wait 0.3");
        Assert.Equal(0f, plate.eulerAngles.y, 2);
        for (int i = 0; i < 4; i++) Do("SandingMainMesh.OnTurnButton 3");
        Do("wait 0.3");
        Assert.Equal(2f, arm.eulerAngles.x, 2);
        Do("SandingMainMesh.OnTurnButton 4", "SandingMainMesh.OnTurnButton 4", "SandingMainMesh.OnTurnButton 4");
        Assert.True(Sound("Arm Zoom").isPlaying);
        Do("wait 0.3");
        Assert.Equal(1.2f, arm.localScale.z, 3);
        Do("SandingMainMesh.OnTurnButton 5", "wait 0.3");
        Assert.Equal(1f, arm.localScale.z, 3);
    }

    [Fact]
    public void HorizontalGuideShowsAtMidHeightSpendsUsesAndChangesColour()
    {
        // The limit is set before the reset so the run starts with two uses.
        StartTraining("SandingMainMesh.guideLimitNum=2");
        float[] h = Heights();
        Do("SandingMainMesh.OnHorizontalGuide");
        Assert.True(Shown("Guide Plane"));
        // h is read before the guide appears, so the plane must sit exactly halfway between the
        // lowest and highest marker.
        Assert.Equal((h.Max() + h.Min()) / 2f, GameObject.Find("Guide Plane").transform.localPosition.y, 5);
        Assert.Equal("1", TextOf("Guide Limit Text"));
        Assert.Equal(Color.green, Smm.guideLimitText.color);
        Do("SandingMainMesh.OnChangeHorizontalGuideMaterial");
        Assert.Equal("Guide Red", GameObject.Find("Guide Plane").GetComponent<MeshRenderer>().sharedMaterial.name);
        Do("SandingMainMesh.OnHorizontalGuide");
        Assert.False(Shown("Guide Plane"));
        Assert.True(Sound("Guide").isPlaying);
        // With no uses left after these presses the count reads 0 in red and the plane stays
        // hidden.
        Do("SandingMainMesh.OnHorizontalGuide", "SandingMainMesh.OnHorizontalGuide", "SandingMainMesh.OnHorizontalGuide");
        Assert.Equal("0", TextOf("Guide Limit Text"));
        Assert.Equal(Color.red, Smm.guideLimitText.color);
        Assert.False(Shown("Guide Plane"));
    }

    [Fact]
    public void LightButtonCyclesLightsOnlyWhilePlaying()
    {
        Open("SandingMainScene2");
        var lights = Find<SpotLightScript>();
        GameObject one = Get<GameObject>(lights, "spotLight1"), two = Get<GameObject>(lights, "spotLight2");
        Image led1 = Get<Image>(lights, "led1");
        // Before the reset, in SETUP, the button changes nothing and both lights stay on.
        Do("SpotLightScript.OnLightButton");
        Assert.True(one.activeSelf && two.activeSelf);
        Do("SandingMainMesh.OnResetButton", "wait 4");
        // From both on, four presses step through one, the other, neither and both again, ending
        // where they began.
        var states = new[] { (true, false), (false, true), (false, false), (true, true) };
        foreach ((bool a, bool b) in states)
        {
            Do("SpotLightScript.OnLightButton");
            Assert.Equal((a, b), (one.activeSelf, two.activeSelf));
            // Assert.Same needs the LED image to hold the very sprite object the script keeps, not
            // an equal one.
            Assert.Same(Get<Sprite>(lights, a ? "ledOn" : "ledOff"), led1.sprite);
        }
        Assert.True(Smm.seLight.isPlaying);
    }

    [Fact]
    public void MissionTimerCountsDownAndCutBelowTargetSpendsGuardAndBounces()
    {
        StartFromMenu(0);
        // Two more seconds of play take the timer to 14:56 and the total from its starting 500
        // down to 482.
        Do("wait 2");
        Assert.Equal("14:56", TextOf("Timer Text"));
        Assert.Equal("TOTAL : 482", TextOf("Total Score Text"));
        // With the target set to 2, a 20-move stroke spends one guard, shows its effect and leaves
        // the highest marker higher than before instead of lower.
        Do("SandingMainMesh.targetThickness=2");
        float top = Heights().Max();
        Sand(20);
        Assert.Equal("GUARD: 4", TextOf("Guard Text"));
        Assert.True(Shown("Guard Effect"));
        Assert.True(Heights().Max() > top);
        Do("wait 1");
        // The guard effect hides again within a second.
        Assert.False(Shown("Guard Effect"));
    }

    [Fact]
    public void LastGuardGivesOneSecondOfGraceThenGameOverChargesFailScoreOnce()
    {
        StartFromMenu(0);
        // These settings take effect through the retry, whose countdown the 6 s wait covers.
        Do("SandingMainMesh.metalRoughness=0.001", "SandingMainMesh.guardLimitNum=1", "SandingMainMesh.OnRetryButton", "wait 6");
        Do("SandingMainMesh.targetThickness=2");
        // The first stroke spends the only guard; a stroke 0.3 s later is still spared, and one
        // after a further second ends the game.
        Sand(10);
        Assert.Equal("GUARD: 0", TextOf("Guard Text"));
        Do("wait 0.3");
        Sand(10);
        Assert.Equal(Status.PLAYING, Smm.gameStatus);
        Do("wait 1");
        Sand(10);
        Assert.Equal(Status.GAMEOVER, Smm.gameStatus);
        Assert.Equal("GAME OVER\nSCORE : -5000", TextOf("Gameover Text"));
        Assert.Equal("POINT : -5000", TextOf("Total Point Text"));
        // The saved total is −5000, not a multiple of it, so the fail score is charged once.
        Assert.Equal(-5000, SavedFile().TotalPoint);
    }

    [Fact]
    public void MissionEndsWhenTimeRunsOut()
    {
        // Timer text 2 gives a two-second run, which has ended after waiting 2 s.
        StartTraining("SandingMainMesh.timerInputField.text=2");
        Assert.Equal(Status.PLAYING, Smm.gameStatus);
        Do("wait 2");
        Assert.Equal(Status.FINISH, Smm.gameStatus);
        // The total is the sum of the parts: 0 − 5000 + 0 + 1000 = −4000.
        Assert.Equal("THICKNESS : 0\nDIFFERENCE : -5000\nTIME : 0\nGUIDE : 1000\nTOTAL : -4000\nTARGET FAILED", TextOf("Finish Text"));
        Assert.Equal(-4000, SavedFile().TotalPoint);
        // Closing the pause panel returns to the finish; it does not finish (and charge) again.
        Do("SandingMainMesh.ShowPausePanel", "GameSettingsScript.OnClose", "wait 1");
        Assert.Equal(Status.FINISH, Smm.gameStatus);
        Assert.Equal(-4000, SavedFile().TotalPoint);
        // Return from the finish goes back to the set-up panel in this scene rather than to the
        // menu.
        Do("SandingMainMesh.OnReturnMenuButton");
        Assert.Equal(Status.SETUP, Smm.gameStatus);
        Assert.True(Shown("Reset Panel"));
        Assert.False(Shown("Finish Panel"));
    }

    [Fact]
    public void TimeAttackFinishesOnceThinAndFlatAndComparesWithBestTime()
    {
        StartFromMenu(1);
        // No best time is stored yet, and the time-attack timer counts up, reading 00:01 just
        // after play begins.
        Assert.Equal("BEST TIME : ----", TextOf("Game Mode Text"));
        Assert.Equal("00:01", TextOf("Timer Text"));
        // A flat enough plate alone does not finish; the thickness target must be met too, after
        // which the next stroke ends the run.
        Do("SandingMainMesh.targetDiffer=1");
        Sand(20);
        Assert.Equal(Status.PLAYING, Smm.gameStatus);
        Do("SandingMainMesh.targetThickness=0.7");
        Sand(20);
        Assert.Equal(Status.FINISH, Smm.gameStatus);
        Assert.Equal("TIME : 00:01.96\nNEW RECORD", TextOf("Finish Text"));
        // Starting again from the menu with no mode button keeps time attack, and the best time
        // now shows the first run.
        Do("SandingMainMesh.OnReturnMenuButton", "wait 1", "MenuSceneScript.OnShapeButton 0", "MenuSceneScript.StartGame", "wait 7");
        Assert.Equal("BEST TIME : 00:01.96", TextOf("Game Mode Text"));
        Do("wait 1", "SandingMainMesh.targetDiffer=1", "SandingMainMesh.targetThickness=0.7");
        Sand(5);
        // 2.60 is slower than the stored 1.96, so no NEW RECORD line follows.
        Assert.Equal("TIME : 00:02.60", TextOf("Finish Text"));
    }

    [Fact]
    public void TimeAttackFinishSliderIsGameOverWithoutPointsOrRanking()
    {
        StartFromMenu(1);
        // In time attack the finish slider counts as a loss: game over sound and text, nothing
        // saved and an empty five-place ranking on the menu.
        Do("FinishSliderScript.slider.value=1");
        Assert.Equal(Status.GAMEOVER, Smm.gameStatus);
        Assert.Equal("GAME OVER\nSCORE : -5000", TextOf("Gameover Text"));
        Assert.Equal("Game Over", Smm.audioSystem.clip.name);
        Assert.Equal(0, SavedFile().TotalPoint);
        Do("wait 1", "SandingMainMesh.OnReturnMenuButton", "wait 2");
        Assert.Equal("RANKING\n<1> ----\n<2> ----\n<3> ----\n<4> ----\n<5> ----\n", TextOf("High Score Text"));
    }

    [Theory]
    [InlineData(0, 492)]
    [InlineData(2, 0)]
    public void FinishSliderEndsRunWithHiddenUiLightsSpinSoundAndResult(int mode, int points)
    {
        StartFromMenu(mode);
        // The light press turns spotLight2 off, the first step of the cycle from both on, so the
        // check below shows that finishing lights it again.
        Do("SpotLightScript.OnLightButton", "FinishSliderScript.slider.value=1");
        Assert.Equal(Status.FINISH, Smm.gameStatus);
        // A left padding of 1920 masks the UI panel away; retry sets it back to 0.
        Assert.Equal(1920f, Smm.uiPanel.GetComponent<RectMask2D>().padding.x);
        Assert.True(Get<GameObject>(Find<SpotLightScript>(), "spotLight2").activeSelf);
        Assert.Equal("Finish", Smm.audioSystem.clip.name);
        Assert.True(Smm.audioSystem.isPlaying);
        float yaw = Smm.basePlaneObject.transform.eulerAngles.y;
        Do("wait 1");
        Assert.NotEqual(yaw, Smm.basePlaneObject.transform.eulerAngles.y);
        if (mode == 0)
        {
            // 0 − 5000 + 4492 + 1000 = 492, the mission points that are saved; mode 2 saves none.
            Assert.Equal("THICKNESS : 0\nDIFFERENCE : -5000\nTIME : 4492\nGUIDE : 1000\nTOTAL : 492\nTARGET FAILED", TextOf("Finish Text"));
            Assert.Equal("POINT : 492", TextOf("Total Point Text"));
        }
        Assert.Equal(points, SavedFile().TotalPoint);
    }

    [Fact]
    public void PauseStopsTimerAndClosingReturnsToTheStateBefore()
    {
        StartFromMenu(0);
        Do("SandingMainMesh.ShowPausePanel");
        Assert.Equal(Status.PAUSE, Smm.gameStatus);
        Assert.True(Shown("Settings Panel"));
        // The two paused seconds must not reach the timer, which reads 14:57.46 after one more
        // second of play.
        Do("wait 2", "SandingMainMesh.ShowPausePanel");
        Assert.Equal(Status.PLAYING, Smm.gameStatus);
        Assert.False(Shown("Settings Panel"));
        Do("wait 1");
        Assert.Equal("14:57.46", TextOf("Timer Text") + TextOf("Timer Decimal Text"));
        // OnClose resumes the game just as a second ShowPausePanel does.
        Do("SandingMainMesh.ShowPausePanel", "GameSettingsScript.OnClose");
        Assert.Equal(Status.PLAYING, Smm.gameStatus);
        Assert.False(Shown("Settings Panel"));

        // Paused during the countdown, the game waits until the panel closes, then counts on.
        Do("SandingMainMesh.OnRetryButton", "wait 1", "SandingMainMesh.ShowPausePanel", "wait 5");
        Assert.Equal(Status.PAUSE, Smm.gameStatus);
        Do("GameSettingsScript.OnClose");
        Assert.Equal(Status.READY, Smm.gameStatus);
        Do("wait 4");
        Assert.Equal(Status.PLAYING, Smm.gameStatus);
    }

    [Fact]
    public void RetryBuildsNewPlateAndReturnTakesResultToMenu()
    {
        StartFromMenu(0);
        float[] first = Heights();
        // Retry straight from the finish hides the panel, restores the UI mask and builds a new
        // plate with different heights.
        Do("FinishSliderScript.slider.value=1", "SandingMainMesh.OnRetryButton");
        Assert.False(Shown("Finish Panel"));
        Assert.Equal(0f, Smm.uiPanel.GetComponent<RectMask2D>().padding.x);
        Assert.Equal(121, Heights().Length);
        Assert.NotEqual(first, Heights());
        Do("wait 6");
        Assert.Equal(Status.PLAYING, Smm.gameStatus);
        Do("FinishSliderScript.slider.value=1");
        // Read before returning; the menu then shows it as the high score and the save holds it
        // first in the first list.
        int total = Smm.totalScore;
        Do("SandingMainMesh.OnReturnMenuButton", "wait 1");
        Assert.True(Find<MenuSceneScript>().returnFromGame);
        Assert.Equal(total, SavedFile().HighScores[0][0].score);
        Assert.Equal("HIGH SCORE:" + total, TextOf("High Score Text"));
    }

    [Fact]
    public void RetryAfterTimeRunsOutWithGritListOpenStartsNewPlate()
    {
        StartTraining("SandingMainMesh.timerInputField.text=1");
        float[] first = Heights();
        // The 1 s run ends while the grit list is open; retry must still reach PLAYING with a new
        // plate.
        Do("SandSelectScript.OnSandSelectButton", "wait 1");
        Assert.Equal(Status.FINISH, Smm.gameStatus);
        Do("SandingMainMesh.OnRetryButton", "wait 4");
        Assert.Equal(Status.PLAYING, Smm.gameStatus);
        Assert.NotEqual(first, Heights());
    }

    [Fact]
    public void FrameDroppingDefersMeshRebuildToEveryOtherFrame()
    {
        // isOn is set and OnToggle is called separately because the stub Toggle raises no event
        // when isOn changes.
        StartTraining("GameSettingsScript.deformToggle.isOn=true", "GameSettingsScript.OnToggle 1");
        var filter = Smm.metalObject.GetComponent<MeshFilter>();
        Vector3[] mesh = filter.mesh.vertices;
        float sum = Heights().Sum();
        string frames = "";
        Sand(60, () =>
        {
            // != compares array references, so rebuilt means the mesh got a new vertices array
            // since the last sample.
            bool cut = Heights().Sum() != sum, rebuilt = filter.mesh.vertices != mesh;
            // b is cut and rebuilt, c cut only, r rebuilt only, - neither.
            frames += cut ? (rebuilt ? "b" : "c") : (rebuilt ? "r" : "-");
            (sum, mesh) = (Heights().Sum(), filter.mesh.vertices);
        });
        // A cut followed by a rebuild on the next move shows the deferral; no two rebuilding
        // samples in a row means at most every other move rebuilds.
        Assert.Contains("cr", frames);
        Assert.DoesNotMatch("[br][br]", frames);
    }
}
