/*
 * Tests the settings screens, the save and prefs files, and a few small scene scripts.
 * GameSettingsScript is reached by opening a scene, while BuildPauseMenu assembles PauseMenuScript
 * in code and sets its fields by reflection before activating it. OpenSettings picks one of the
 * two, so the same theory rows run against both scripts. Changes are checked three ways: the prefs
 * file parsed by Saved, mixer values read by Mixer, and the camera and scene objects the settings
 * drive. The save-data tests write encrypted bytes directly to check the fall-back to defaults and
 * the rewrite.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : Driver
{
    /// <summary>
    /// Script names used as command prefixes, and by OpenSettings to pick how the settings script
    /// is set up.
    /// </summary>
    const string G = "GameSettingsScript", P = "PauseMenuScript";
    const AntialiasingMode Smaa = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
    /// <summary>
    /// Exact prefs JSON expected when no prefs file exists; index fields start at -1 and every
    /// sound and effect is on.
    /// </summary>
    const string Defaults = "{\"LOCALE_INDEX\":-1,\"MASTER_VOL\":100,\"SE_VOL\":100,\"SE_MUTE\":false,\"SAND_VOL\":100,\"SAND_MUTE\":false,"
        + "\"LIGHT_SHADOWS\":true,\"DROP_FRAME\":false,\"SPARK_ENABLE\":true,\"VIBERATE_ENABLE\":true,\"RESOLUTION_INDEX\":-1,"
        + "\"FULL_SCREEN\":true,\"ANTIALIAS_INDEX\":0,\"SHOW_FPS\":false,\"BLOOM_ENABLE\":true,\"REFRECT_ENABLE\":true}";

    string PrefsFile => Path.Combine(dataPath, "pm_prefs.json");
    string SaveFile => Path.Combine(dataPath, "savedata.dat");
    /// <summary>
    /// Parses the file back into GamePrefs, so checks see what was written to disk rather than what
    /// is held in memory.
    /// </summary>
    SaveDataScript.GamePrefs Saved() => JsonMapper.ToObject<SaveDataScript.GamePrefs>(File.ReadAllText(PrefsFile));

    void WritePrefs(string json)
    {
        // Creates the data folder first, because File.WriteAllText throws when the directory is
        // absent.
        Directory.CreateDirectory(dataPath);
        File.WriteAllText(PrefsFile, json);
    }

    /// <summary>
    /// Searches EngineHost.Objects by name, so inactive objects, which GameObject.Find does not
    /// return, can still be checked.
    /// </summary>
    static GameObject Obj(string name) => EngineHost.Objects.First(g => g.name == name);
    static UniversalAdditionalCameraData Cam() => GameObject.Find("Main Camera").GetComponent<UniversalAdditionalCameraData>();

    static float Mixer(MonoBehaviour settings, string name)
    {
        // GetFloat returns false when the name is not an exposed parameter, so the assert fails at
        // once instead of passing on an unread value.
        Assert.True(Get<AudioMixer>(settings, "audioMixer").GetFloat(name, out float value));
        return value;
    }

    /// <summary>
    /// Each call creates a separate SaveDataScript, so a second one reads back what the first wrote
    /// to disk.
    /// </summary>
    static SaveDataScript NewSaveData() => new GameObject("Save Data").AddComponent<SaveDataScript>();

    static void Set(object target, string field, object value)
        => Commands.Field(target, field).SetValue(target, value);

    /// <summary>
    /// Builds a PauseMenuScript with the save data, toggles, sliders, dropdowns and mixer it reads,
    /// plus a main camera for its settings to act on.
    /// </summary>
    static PauseMenuScript BuildPauseMenu()
    {
        new GameObject("Main Camera", typeof(Camera), typeof(UniversalAdditionalCameraData));
        var go = new GameObject("Pause Menu");
        // The object stays inactive while the component is added and its fields set, because Unity
        // runs Awake and OnEnable only once the object is active. The menu's start-up therefore
        // finds every field already set.
        go.SetActive(false);
        var menu = go.AddComponent<PauseMenuScript>();
        Set(menu, "sds", NewSaveData());
        foreach (string t in new[] { "shadowToggle", "deformToggle", "sparkToggle", "muteSandToggle", "muteUiToggle", "fullScreenToggle", "showFpsToggle" })
            Set(menu, t, go.AddComponent<Toggle>());
        foreach (string s in new[] { "uiVolume", "sandVolume" })
            Set(menu, s, go.AddComponent<Slider>());
        foreach (string d in new[] { "antialiasDropdown", "resolutionDropdown" })
        {
            var dropdown = go.AddComponent<TMP_Dropdown>();
            // Five options per dropdown make indexes 0 to 4 valid for the antialias and resolution
            // rows.
            dropdown.options.AddRange("01234".Select(c => new TMP_Dropdown.OptionData(c.ToString())));
            Set(menu, d, dropdown);
        }
        Set(menu, "audioMixer", new AudioMixer());
        go.SetActive(true);
        // The frame after activation lets the menu load and apply prefs before the caller inspects
        // it.
        EngineHost.Frame();
        return menu;
    }

    static MonoBehaviour OpenSettings(string script, string scene)
    {
        // The pause menu needs no scene, so the scene argument only matters for
        // GameSettingsScript.
        if (script == P) return BuildPauseMenu();
        Open(scene);
        return Find<GameSettingsScript>();
    }

    /// <summary>
    /// Prefs are written before the scene opens, so its settings script applies them at start.
    /// </summary>
    [Fact]
    public void SettingsStartAppliesSavedPrefs()
    {
        WritePrefs("{\"LOCALE_INDEX\":-1,\"MASTER_VOL\":10.0,\"SE_VOL\":100.0,\"SAND_VOL\":0.0,\"LIGHT_SHADOWS\":false,"
            + "\"RESOLUTION_INDEX\":2,\"ANTIALIAS_INDEX\":2,\"SHOW_FPS\":true,\"BLOOM_ENABLE\":false,\"REFRECT_ENABLE\":false}");
        Open("SandingMainScene2");
        var gss = Find<GameSettingsScript>();
        // Volumes convert as 20·log10(v / 100): master 10 gives -20 dB. For sand 0, where the log
        // has no finite value, the test expects -80.
        Assert.Equal(-20f, Mixer(gss, "Master"), 3);
        Assert.Equal(-80f, Mixer(gss, "SandSE"));
        Assert.False(Cam().renderShadows);
        Assert.Equal((Smaa, AntialiasingQuality.Medium), (Cam().antialiasing, Cam().antialiasingQuality));
        Assert.False(Obj("Global Volume").activeSelf);
        Assert.False(Obj("Reflection Probe").activeSelf);
        Assert.Equal(2, Get<TMP_Dropdown>(gss, "resolutionDropdown").value);
        Assert.Contains("FPS Text: FPS", Screen());
    }

    /// <summary>
    /// With no prefs file, defaults are written and applied: master 100 is 0 dB, shadows and bloom
    /// are on, antialias index 0 is FXAA, and no FPS text shows.
    /// </summary>
    [Fact]
    public void SettingsWriteDefaultPrefsWhenFileIsMissing()
    {
        Open("MenuScene");
        Assert.Equal(Defaults, File.ReadAllText(PrefsFile));
        Assert.Equal(0f, Mixer(Find<GameSettingsScript>(), "Master"));
        Assert.True(Cam().renderShadows);
        Assert.Equal(AntialiasingMode.FastApproximateAntialiasing, Cam().antialiasing);
        Assert.True(Obj("Global Volume").activeSelf);
        Assert.DoesNotContain("FPS Text", Screen());
    }

    /// <summary>
    /// Each row flips the saved value, sets the toggle to match and calls OnToggle with its id. It
    /// then checks the file and, where the row names an object, that object's active state. The
    /// built pause menu has only ids 0 to 6 and none of those scene objects.
    /// </summary>
    [Theory]
    [InlineData(G, "shadow", 0, "LIGHT_SHADOWS", null)]
    [InlineData(G, "deform", 1, "DROP_FRAME", null)]
    [InlineData(G, "spark", 2, "SPARK_ENABLE", null)]
    [InlineData(G, "muteSand", 3, "SAND_MUTE", null)]
    [InlineData(G, "muteUi", 4, "SE_MUTE", null)]
    [InlineData(G, "fullScreen", 5, "FULL_SCREEN", null)]
    [InlineData(G, "showFps", 6, "SHOW_FPS", "FPS Text")]
    [InlineData(G, "bloom", 7, "BLOOM_ENABLE", "Global Volume")]
    [InlineData(G, "refrect", 8, "REFRECT_ENABLE", "Reflection Probe")]
    [InlineData(P, "shadow", 0, "LIGHT_SHADOWS", null)]
    [InlineData(P, "deform", 1, "DROP_FRAME", null)]
    [InlineData(P, "spark", 2, "SPARK_ENABLE", null)]
    [InlineData(P, "muteSand", 3, "SAND_MUTE", null)]
    [InlineData(P, "muteUi", 4, "SE_MUTE", null)]
    [InlineData(P, "fullScreen", 5, "FULL_SCREEN", null)]
    [InlineData(P, "showFps", 6, "SHOW_FPS", null)]
    public void ToggleStoresItsPrefSavesAndApplies(string script, string toggle, int id, string key, string shown)
    {
        OpenSettings(script, "SandingMainScene2");
        // Flipping the current value makes the row valid whether its default is on or off.
        bool on = !Get<bool>(Saved(), key);
        Do($"{script}.{toggle}Toggle.isOn={on}", $"{script}.OnToggle {id}");
        Assert.Equal(on, Get<bool>(Saved(), key));
        if (id == 0) Assert.Equal(on, Cam().renderShadows);
        if (shown != null) Assert.Equal(on, Obj(shown).activeSelf);
    }

    /// <summary>
    /// Ids 0 to 2 select the sand, UI and master sliders; the pause menu has no master slider.
    /// </summary>
    [Theory]
    [InlineData(G, "sand", 0, "SandSE", "SAND_VOL")]
    [InlineData(G, "ui", 1, "UISE", "SE_VOL")]
    [InlineData(G, "master", 2, "Master", "MASTER_VOL")]
    [InlineData(P, "sand", 0, "SandSE", "SAND_VOL")]
    [InlineData(P, "ui", 1, "UISE", "SE_VOL")]
    public void VolumeSliderSetsMixerAndSavesOneSecondAfterLastMove(string script, string slider, int id, string mixer, string key)
    {
        MonoBehaviour settings = OpenSettings(script, "MenuScene");
        Do($"{script}.{slider}Volume.value=50", $"{script}.OnSlider {id}");
        // Slider 50 of 100 gives 20·log10(0.5) ≈ -6.0206 dB.
        Assert.Equal(-6.0206f, Mixer(settings, mixer), 3);
        // The second move comes 0.5 after the first, and at 1.3 after the first the file still
        // holds 100. So the first move's one-second delay did not save 50; each move restarts it,
        // and 10 is saved once a full second passes after the last move.
        Do("wait 0.5", $"{script}.{slider}Volume.value=10", $"{script}.OnSlider {id}", "wait 0.8");
        Assert.Equal(100f, Get<float>(Saved(), key));
        Do("wait 0.3");
        Assert.Equal(10f, Get<float>(Saved(), key));
        Assert.Equal(-20f, Mixer(settings, mixer), 3);
    }

    /// <summary>
    /// A slider previews its sound unless that channel is muted. The master slider, id 2, plays the
    /// sand sound even while sand is muted.
    /// </summary>
    [Fact]
    public void SliderPreviewPlaysUnlessMutedAndMasterIgnoresSandMute()
    {
        Open("MenuScene");
        var gss = Find<GameSettingsScript>();
        AudioSource sand = Get<AudioSource>(gss, "sandAudioSource"), se = Get<AudioSource>(gss, "seAudioSource");
        Do($"{G}.sandVolume.value=50", $"{G}.OnSlider 0");
        Assert.True(sand.isPlaying);
        Do($"{G}.muteSandToggle.isOn=true", $"{G}.OnToggle 3");
        Assert.False(sand.isPlaying);
        Do($"{G}.OnSlider 0");
        Assert.False(sand.isPlaying);
        Do($"{G}.muteUiToggle.isOn=true", $"{G}.OnToggle 4", $"{G}.OnSlider 1");
        Assert.False(se.isPlaying);
        Do($"{G}.OnSlider 2");
        Assert.True(sand.isPlaying);
    }

    /// <summary>
    /// Tab 2 shows only the third scroll area and gives its button the first texture in
    /// tabTextures. ShowKeyBind switches the key binding panel on and off.
    /// </summary>
    [Fact]
    public void TabButtonShowsItsTabAndKeyBindShows()
    {
        Open("MenuScene");
        Do("MenuSceneScript.OnSettingButton", $"{G}.OnTabButton 2", $"{G}.ShowKeyBind true");
        Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => Obj("Tab Scroll " + i).activeSelf));
        Assert.Same(Get<Sprite[]>(Find<GameSettingsScript>(), "tabTextures")[0], Obj("Tab Button 2").GetComponent<Image>().sprite);
        Assert.True(Obj("Key Bind").activeInHierarchy);
        Do($"{G}.ShowKeyBind false");
        Assert.False(Obj("Key Bind").activeSelf);
    }

    /// <summary>
    /// Indexes 1 to 3 select SMAA at high, medium and low quality. Index 4 turns antialiasing off,
    /// with quality reading High.
    /// </summary>
    [Theory]
    [InlineData(1, Smaa, AntialiasingQuality.High)]
    [InlineData(2, Smaa, AntialiasingQuality.Medium)]
    [InlineData(3, Smaa, AntialiasingQuality.Low)]
    [InlineData(4, AntialiasingMode.None, AntialiasingQuality.High)]
    public void AntialiasChoiceSetsCameraAndSaves(int index, AntialiasingMode mode, AntialiasingQuality quality)
    {
        Open("SandingMainScene2");
        Do($"{G}.antialiasDropdown.value={index}", $"{G}.OnAntialiasChange {index}");
        Assert.Equal((mode, quality), (Cam().antialiasing, Cam().antialiasingQuality));
        Assert.Equal(index, Saved().ANTIALIAS_INDEX);
    }

    /// <summary>
    /// Choosing a resolution saves its index but leaves the panel open; only OnClose hides it.
    /// </summary>
    [Fact]
    public void ResolutionIsSavedAndCloseHidesThePanel()
    {
        Open("MenuScene");
        Do("MenuSceneScript.OnSettingButton", $"{G}.resolutionDropdown.value=1", $"{G}.OnResolutionChange 1");
        Assert.Contains("Settings Panel", Screen());
        Assert.Equal(1, Saved().RESOLUTION_INDEX);
        Do($"{G}.OnClose");
        Assert.DoesNotContain("Settings Panel", Screen());
    }

    /// <summary>
    /// The dropdowns list the two locales and mirror each other: a change in either selects the
    /// locale and saves its index as LOCALE_INDEX.
    /// </summary>
    [Fact]
    public void LocaleDropdownListsLocalesAndChoosingOneKeepsBothDropdownsInStep()
    {
        Open("MenuScene");
        var gss = Find<GameSettingsScript>();
        TMP_Dropdown locale = Get<TMP_Dropdown>(gss, "localeDropdown"), sub = Get<TMP_Dropdown>(gss, "subLocaleDropdown");
        Assert.Equal(new[] { "English (en)", "Japanese (ja)" }, locale.options.Select(o => o.text));
        Assert.Equal(0, locale.value);
        Do($"{G}.localeDropdown.value=1", $"{G}.OnLocaleChange 1");
        Assert.Equal(("Japanese (ja)", 1, 1), (LocalizationSettings.SelectedLocale.name, sub.value, Saved().LOCALE_INDEX));
        Do($"{G}.subLocaleDropdown.value=0", $"{G}.OnSubLocaleChange 0");
        Assert.Equal(("English (en)", 0, 0), (LocalizationSettings.SelectedLocale.name, locale.value, Saved().LOCALE_INDEX));

        // A restart on the same data opens in the language chosen last.
        Do($"{G}.localeDropdown.value=1", $"{G}.OnLocaleChange 1");
        // After the reset, the reopened menu reads the saved index, so it starts in Japanese with
        // both dropdowns on 1.
        EngineHost.Reset();
        Open("MenuScene");
        gss = Find<GameSettingsScript>();
        locale = Get<TMP_Dropdown>(gss, "localeDropdown");
        sub = Get<TMP_Dropdown>(gss, "subLocaleDropdown");
        Assert.Equal(("Japanese (ja)", 1, 1), (LocalizationSettings.SelectedLocale.name, locale.value, sub.value));
        Assert.Equal("アルミニウム", TextOf("Material Text"));
    }

    /// <summary>
    /// The file holds no readable key names, yet AesDecrypt returns the JSON with the new total,
    /// and a reopened menu shows it.
    /// </summary>
    [Fact]
    public void SaveDataIsEncryptedAndReadBackByTheMenu()
    {
        Open("MenuScene");
        Find<SaveDataScript>().SetTotalPoint(120);
        byte[] bytes = File.ReadAllBytes(SaveFile);
        Assert.DoesNotContain("TotalPoint", Encoding.UTF8.GetString(bytes));
        Assert.StartsWith("{\"TotalPoint\":120,\"MetalUnlocked\":[true,false,false],",
            Encoding.UTF8.GetString(Find<SaveDataScript>().AesDecrypt(bytes)));
        Open("MenuScene");
        Assert.Contains("Total Point Text: POINT : 120", Screen());
    }

    [Fact]
    public void SaveDataSettersRoundTripAndHighScoreComesOutAsACopy()
    {
        var a = NewSaveData();
        // SaveDataInit(3, 8) sizes the data for 3 metals and 8 shapes, the sizes the menu tests
        // rely on.
        a.SaveDataInit(3, 8);
        a.SetTotalPoint(7);
        a.SetMetalUnlocked(new[] { true, true, false });
        a.SetHighScoreResult(new SaveDataScript.HighScoreResult { metal_id = 1, shape_id = 2, score = 900, height = 0.5f, differ = 0.25f, time = 31.5f, guide = 3 }, 1, 2);
        a.SetTimeAttackResult(new List<float> { 12.5f, 20f }, 2);
        var b = NewSaveData();
        b.SaveDataInit(3, 8);
        Assert.Equal(7, b.saveData.TotalPoint);
        Assert.Equal(new[] { true, true, false }, b.GetMetalUnlocked());
        SaveDataScript.HighScoreResult h = b.GetHighScoreResult(1, 2);
        Assert.Equal((1, 2, 900, 0.5f, 0.25f, 31.5f, 3), (h.metal_id, h.shape_id, h.score, h.height, h.differ, h.time, h.guide));
        Assert.Equal(new[] { 12.5f, 20f }, b.GetTimeAttackResult(2));
        // Changing the returned record leaves the stored score at 900, so GetHighScoreResult hands
        // out a copy.
        h.score = 0;
        Assert.Equal(900, b.GetHighScoreResult(1, 2).score);
    }

    /// <summary>
    /// The first row encrypts JSON without the TotalPoint key and keeps every byte, since ..^0 cuts
    /// nothing. The second row has the key but drops the last 5 encrypted bytes. Both must open
    /// with default data, and the file is rewritten with all three metal lists.
    /// </summary>
    [Theory]
    [InlineData("{\"Total\":5}", 0)]
    [InlineData("{\"TotalPoint\":5}", 5)]
    public void SaveFileFailingTheKeyCheckOrTruncatedGivesDefaultsAndIsRewritten(string json, int cut)
    {
        var sds = NewSaveData();
        Directory.CreateDirectory(dataPath);
        byte[] bytes = sds.AesEncrypt(Encoding.UTF8.GetBytes(json));
        File.WriteAllBytes(SaveFile, bytes[..^cut]);
        Open("MenuScene");
        Assert.Contains("Total Point Text: POINT : 0", Screen());
        sds = Find<SaveDataScript>();
        Assert.Equal(new[] { true, false, false }, sds.GetMetalUnlocked());
        Assert.Equal(-100000, sds.GetHighScoreResult(2, 7).score);
        Assert.Equal(Enumerable.Repeat(10000f, 10), sds.GetTimeAttackResult(2));
        Assert.Equal(3, SavedFile().HighScores.Count);
    }

    /// <summary>
    /// Values set on one instance and saved are read back by a second one.
    /// </summary>
    [Fact]
    public void PrefsRoundTripAndFileWithoutKeyGivesDefaults()
    {
        var a = NewSaveData();
        a.PrefsDataInit();
        (a.gamePrefs.SE_VOL, a.gamePrefs.LOCALE_INDEX, a.gamePrefs.SAND_MUTE) = (42.5f, 1, true);
        a.PrefsSave();
        var b = NewSaveData();
        b.PrefsDataInit();
        Assert.Equal((42.5f, 1, true), (b.gamePrefs.SE_VOL, b.gamePrefs.LOCALE_INDEX, b.gamePrefs.SAND_MUTE));
        WritePrefs("{\"LOCALE_INDEX\":1}");
        b.PrefsDataInit();
        // A file holding only LOCALE_INDEX resets every field to its default, including
        // LOCALE_INDEX itself to -1 although the file says 1.
        Assert.Equal((100f, -1, false), (b.gamePrefs.SE_VOL, b.gamePrefs.LOCALE_INDEX, b.gamePrefs.SAND_MUTE));
    }

    /// <summary>
    /// Sand 10 gives -20 dB and UI 100 gives 0 dB, and the toggles, slider and resolution dropdown
    /// take the loaded values.
    /// </summary>
    [Fact]
    public void PauseMenuLoadsPrefsAndAppliesAntialiasResolutionAndClose()
    {
        WritePrefs("{\"MASTER_VOL\":100.0,\"SE_VOL\":100.0,\"SAND_VOL\":10.0,\"RESOLUTION_INDEX\":1,\"FULL_SCREEN\":true,\"SHOW_FPS\":true}");
        PauseMenuScript menu = BuildPauseMenu();
        Assert.True(Get<Toggle>(menu, "fullScreenToggle").isOn && Get<Toggle>(menu, "showFpsToggle").isOn);
        Assert.Equal(-20f, Mixer(menu, "SandSE"), 3);
        Assert.Equal(0f, Mixer(menu, "UISE"));
        Assert.Equal(10f, Get<Slider>(menu, "sandVolume").value);
        Assert.False(Cam().renderShadows);
        Assert.Equal(1, Get<TMP_Dropdown>(menu, "resolutionDropdown").value);
        bool closed = false;
        menu.onCloseSettings.AddListener(() => closed = true);
        // The pause menu's change handlers take no argument and read the dropdowns directly; index
        // 2 gives SMAA medium.
        Do($"{P}.antialiasDropdown.value=2", $"{P}.OnAntialiasChange", $"{P}.resolutionDropdown.value=2", $"{P}.OnResolutionChange");
        Assert.Equal((Smaa, AntialiasingQuality.Medium), (Cam().antialiasing, Cam().antialiasingQuality));
        Assert.Equal(2, Saved().RESOLUTION_INDEX);
        Do($"{P}.OnClose");
        Assert.True(closed);
        Assert.False(menu.gameObject.activeSelf);
    }

    /// <summary>
    /// Each scroll step moves the time scale by 0.1: three down and one up give 0.8, and
    /// fixedDeltaTime follows as 0.02 × 0.8 = 0.016. OnQuit requests a quit and restores 1 and
    /// 0.02.
    /// </summary>
    [Fact]
    public void ScrollAdjustsTimeScaleAndQuitRestoresIt()
    {
        Open("SandingMainScene2");
        Do("scroll -1", "scroll -1", "scroll -1", "scroll 1");
        Assert.Equal(0.8f, Time.timeScale, 4);
        Assert.Equal(0.016f, Time.fixedDeltaTime, 4);
        Assert.Contains("Debug Text: Time Scale : 0.8", Screen());
        Do($"{G}.OnQuit");
        Assert.True(EngineHost.QuitRequested);
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
    }

    /// <summary>
    /// Twelve steps either way hit the bounds of 0.1 and 1, and the extra steps have no further
    /// effect.
    /// </summary>
    [Fact]
    public void TimeScaleStaysBetweenATenthAndOne()
    {
        Open("SandingMainScene2");
        Do(Enumerable.Repeat("scroll -1", 12).ToArray());
        Assert.Equal("Time Scale : 0.1", TextOf("Debug Text"));
        Do(Enumerable.Repeat("scroll 1", 12).ToArray());
        Assert.Equal("Time Scale : 1", TextOf("Debug Text"));
    }

    /// <summary>
    /// Clip index 1 is the one named Back.
    /// </summary>
    [Fact]
    public void VersionTextShowsVersionAndUiSoundPlaysTheChosenClip()
    {
        Open("MenuScene");
        Assert.Contains("Version Text: ver. 1.0.0", Screen());
        Do("UiSoundScript.PlaySound 1");
        var source = Get<AudioSource>(Find<UiSoundScript>(), "audioSource");
        Assert.Equal(("Back", true), (source.clip.name, source.isPlaying));
    }

    /// <summary>
    /// The mask starts at width 0, and a value of 0.5 gives a width of 150.
    /// </summary>
    [Fact]
    public void PowerGaugeScalesItsMask()
    {
        Open("SandingMainScene2");
        var mask = (RectTransform)Obj("Power Mask").transform;
        Assert.Equal(0f, mask.sizeDelta.x);
        Do("PowerGaugeScript.SetValue 0.5");
        Assert.Equal(150f, mask.sizeDelta.x);
    }

    /// <summary>
    /// After 0.2 the title is partway down, and after 0.6 in total it is hidden. ShowTitlePanel
    /// restores it near the bottom and slides it up to 0 within 0.6.
    /// </summary>
    [Fact]
    public void TitlePanelSlidesOutAndBackIn()
    {
        Open("MenuScene");
        Transform title = Obj("Title Panel").transform;
        Do("MenuSceneScript.OnGameModeSelectButton 2", "wait 0.2");
        Assert.InRange(title.localPosition.y, -1079f, -1f);
        Do("wait 0.4");
        Assert.DoesNotContain("Title Panel", Screen());
        Do("MenuSceneScript.ShowTitlePanel");
        Assert.Contains("Title Panel", Screen());
        Assert.InRange(title.localPosition.y, -1080f, -1000f);
        Do("wait 0.6");
        Assert.Equal(0f, title.localPosition.y);
    }

    /// <summary>
    /// The object stays inactive until its renderer has a material, so RustCubeScript sees the
    /// starting colour when it starts. SetHight sets the y scale and flashes the material near pure
    /// red. The colour is partway back after 0.2 and equals the start again after 0.6.
    /// </summary>
    [Fact]
    public void RustCubeSetHightSetsHeightAndFlashesRed()
    {
        var go = new GameObject("Rust");
        go.SetActive(false);
        Color start = new Color32(128, 64, 32, 255);
        go.AddComponent<MeshRenderer>().material = new Material { color = start };
        go.AddComponent<RustCubeScript>();
        go.SetActive(true);
        EngineHost.Frame();
        Do("RustCubeScript.SetHight 0.3");
        Material m = go.GetComponent<Renderer>().material;
        Assert.Equal(0.3f, go.transform.localScale.y);
        Assert.True(m.color.r > 0.9f && m.color.g < 0.1f);
        Do("wait 0.2");
        Assert.InRange(m.color.r, start.r + 0.01f, 0.99f);
        Do("wait 0.4");
        Assert.Equal(start, m.color);
    }
}
