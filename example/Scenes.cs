// The two scenes, built in code as the scene files would hold them: their objects, components and
// serialized fields, and blank placeholder art (no files).
using System;
using System.Collections.Generic;
using EasyTransition;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Sets EngineHost.Version, maps each scene name to the method that builds it, and replaces the
    /// locale list with two bare Locale assets. Clearing first keeps repeated calls, one per Open,
    /// from stacking duplicates.
    /// </summary>
    public static void Register()
    {
        EngineHost.Version = typeof(Scenes).Assembly.GetName().Version.ToString(3);
        EngineHost.RegisterScene("MenuScene", BuildMenu);
        EngineHost.RegisterScene("SandingMainScene2", BuildGame);
        List<Locale> locales = LocalizationSettings.AvailableLocales.Locales;
        locales.Clear();
        // The order fixes the locale indices, English 0 and Japanese 1, the same order as the
        // title's language dropdown options.
        foreach (string name in new[] { "English (en)", "Japanese (ja)" })
        {
            var locale = ScriptableObject.CreateInstance<Locale>();
            locale.name = name;
            locales.Add(locale);
        }
    }

    // Opens a scene; the player's first look comes a moment after the start.
    public static void Open(string scene)
    {
        // Registration runs on every open, so Open can be the first call of a session.
        Register();
        SceneManager.LoadScene(scene);
        // Runs two seconds of play before returning, as the command "wait 2" would.
        EngineHost.Run(2f);
    }

    /// <summary>
    /// Builds the menu. Components that are read back from the controller with GetComponent near
    /// the end must already be there, so TitleTransitionScript, DescriptionAnimateScript and
    /// UiSoundScript are added before MenuSceneScript.
    /// </summary>
    static void BuildMenu()
    {
        GameObject ctrl = Obj("MenuSceneController", null);
        var sds = ctrl.AddComponent<SaveDataScript>();
        // In the menu the camera sits at the root; the game scene hangs it under the camera arm
        // instead.
        Camera cam = MainCamera(null);
        GameObject volume = Common();
        GameObject canvas = Ui("Canvas", null);
        GameObject title = Ui("Title Panel", canvas);
        ((RectTransform)title.transform).sizeDelta = new Vector2(1920, 1080);
        // The version text is a child of the title panel, so it is hidden whenever that panel is.
        Add<VersionScript>(title, ("versionText", Text("Version Text", title)));
        // Passed on to Settings as subLocaleDropdown. Its options match the two locales set up in
        // Register.
        TMP_Dropdown subLocale = Dropdown("Language Dropdown", title, "English (en)", "Japanese (ja)");
        // The menu has no reflection probe, so refrectionProbe gets null here.
        GameSettingsScript gss = Settings(ctrl, canvas, sds, cam, volume, null, subLocale, out GameObject settingsPanel);
        GameObject unlockPanel = Ui("Unlock Info Panel", canvas, false);
        var shapes = new Button[8];
        // Eight buttons, Shape 0 to Shape 7: as many as the game scene's base meshes and shape
        // options.
        for (int i = 0; i < shapes.Length; i++) shapes[i] = Button("Shape " + i, canvas);
        Add<TitleTransitionScript>(ctrl, ("titlePanel", title));
        Add<DescriptionAnimateScript>(ctrl, ("descriptionText", Text("Description Text", canvas)));
        // Clips in the order Click, Back, Decide.
        Add<UiSoundScript>(ctrl, ("audioSource", Source(ctrl, "UI Sound")), ("audioClips", new[] { Clip("Click"), Clip("Back"), Clip("Decide") }));
        // Each name must match a field of MenuSceneScript or one of its base classes, or Field
        // throws and the build stops. Values are stored as given, so each must already have the
        // field's type. fpsText takes the GameObject, not the text component.
        Add<MenuSceneScript>(ctrl,
            ("gameSettingsPanel", settingsPanel), ("gameModeText", Text("Game Mode Text", canvas)),
            ("materialText", Text("Material Text", canvas)), ("metalDataText", Text("Metal Data Text", canvas)),
            ("metalPrevButton", Button("Metal Prev Button", canvas)), ("metalNextButton", Button("Metal Next Button", canvas)),
            ("missionText", Text("Mission Text", canvas)), ("shapeButtons", shapes), ("startButton", Button("Start Button", canvas)),
            ("cubeArray", Obj("Cube Array", null)), ("highScoreText", Text("High Score Text", canvas)),
            ("UnlockInfoPanel", unlockPanel), ("UnlockInfoText", Text("Unlock Info Text", unlockPanel)),
            ("totalPointText", Text("Total Point Text", canvas)), ("transition", ScriptableObject.CreateInstance<TransitionSettings>()),
            ("loadDelay", 0.5f), ("fpsText", Text("FPS Text", canvas, "FPS").gameObject), ("saveDataScript", sds), ("gss", gss),
            ("titleTransition", ctrl.GetComponent<TitleTransitionScript>()), ("descriptionAnimate", ctrl.GetComponent<DescriptionAnimateScript>()),
            ("uiSound", ctrl.GetComponent<UiSoundScript>()));
    }

    /// <summary>
    /// Builds the play scene. SandingMainMesh is added to the controller before its fields are
    /// filled, so other components can be given references to it. GameStartFinishScript and
    /// Inputevents fetch it with GetComponent in Awake, so they sit on the same object.
    /// </summary>
    static void BuildGame()
    {
        GameObject ctrl = Obj("Scene Controller", null);
        var sds = ctrl.AddComponent<SaveDataScript>();
        GameObject volume = Common();
        // Given to the settings as refrectionProbe.
        GameObject probe = Obj("Reflection Probe", null);
        GameObject basePlane = Obj("Base Plane", null);
        // Metal and the guide are children of the base plane, so they follow its transform.
        GameObject metal = Obj("Metal", basePlane);
        GameObject guide = Obj("Horizontal Guide", basePlane);
        // Starts hidden until ShowGuide activates it. The MeshRenderer added below is the one
        // ChangeColor swaps materials on.
        GameObject guidePlane = Obj("Guide Plane", guide, false);
        guidePlane.AddComponent<MeshRenderer>();
        GameObject arm = Obj("Camera Arm", null);
        Camera cam = MainCamera(arm);
        GameObject touchCube = Obj("Touch Cube", null);
        GameObject pool = Obj("Spark Pool", null);
        // The inactive parent keeps the Rust and Spark templates out of play. Commands.Active and
        // Screen skip objects that are not active in the hierarchy, so they also skip these.
        GameObject prefabs = Obj("Prefabs", null, false);
        GameObject rust = Obj("Rust", prefabs);
        // Rust template: tagged RustFragment, scaled to 0.1, with a collider, a brown material and
        // RustCubeScript. MeshTest2 gets it as rustColliderObject.
        rust.tag = "RustFragment";
        rust.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        rust.AddComponent<BoxCollider>();
        rust.AddComponent<MeshRenderer>().material = new Material { name = "Rust", color = new Color(0.5f, 0.3f, 0.1f) };
        rust.AddComponent<RustCubeScript>();
        GameObject spark = Obj("Spark", prefabs);
        // Spark template; SparkEffectScript gets it as sparkEffectParticle with a pool of 10.
        spark.AddComponent<ParticleSystem>();
        spark.AddComponent<SparkEffectCallback>();

        GameObject canvas = Ui("Canvas", null);
        GameObject uiPanel = Ui("UI Panel", canvas);
        ((RectTransform)uiPanel.transform).sizeDelta = new Vector2(1920, 1080);
        uiPanel.AddComponent<RectMask2D>();
        // Like Text, but tags the object MissionScore.
        TMP_Text Score(string name)
        {
            TMP_Text t = Text(name, uiPanel);
            t.gameObject.tag = "MissionScore";
            return t;
        }
        GameObject sandSelect = Ui("Sand Select", uiPanel);
        GameObject sandButton = Ui("Sand Select Button", sandSelect);
        Text("Sand Caption", sandButton);
        // The sand list starts hidden. Its Content child is the RectTransform given to
        // ScrollSnapSelector.
        GameObject scrollView = Ui("Sand Scroll View", sandSelect, false);
        GameObject content = Ui("Content", scrollView);
        GameObject sandUp = Ui("Sand Up", sandSelect), sandDown = Ui("Sand Down", sandSelect);
        GameObject finishSlider = Ui("Finish Slider", uiPanel);
        GameObject startPanel = Ui("Game Start Panel", canvas);
        GameObject overPanel = Ui("Gameover Panel", canvas, false);
        GameObject finishPanel = Ui("Finish Panel", canvas, false);
        GameObject resetPanel = Ui("Reset Panel", canvas, false);
        GameObject guard = Ui("Guard Effect", canvas, false);
        // One array serves five dropdowns. Dropdown makes a new OptionData from each string, so
        // the dropdowns share no option objects.
        string[] three = { "1", "2", "3" };
        var timer = Ui("Timer Input Field", resetPanel).AddComponent<TMP_InputField>();
        // The reset panel's timer starts at 900.
        timer.text = "900";
        // Each LED state gets its own blank placeholder sprite.
        Sprite ledOn = Blank(), ledOff = Blank();
        // This scene has no language dropdown, so subLocale is null.
        GameSettingsScript gss = Settings(ctrl, canvas, sds, cam, volume, probe, null, out GameObject settingsPanel);
        var smm = ctrl.AddComponent<SandingMainMesh>();

        // ConvertAll over eight zeros ignores the values and calls Plate eight times, giving eight
        // separate meshes rather than one shared mesh.
        Add<MeshTest2>(metal, ("baseMeshes", Array.ConvertAll(new int[8], i => Plate())),
            ("metalMaterials", new[] { Metal("Aluminium"), Metal("Iron"), Metal("Stainless") }), ("rustColliderObject", rust),
            ("basePlane", basePlane.transform));
        metal.AddComponent<MeshFilter>();
        metal.AddComponent<MeshRenderer>();
        metal.AddComponent<AudioHighPassFilter>();
        // There are two TurnViewScripts, one on the base plane and one on the camera arm, each
        // with its own looping turn and zoom sounds.
        Add<TurnViewScript>(basePlane, ("seTurn", Source(ctrl, "Turn", true)), ("seZoom", Source(ctrl, "Zoom", true)), ("smm", smm));
        Add<TurnViewScript>(arm, ("seTurn", Source(ctrl, "Arm Turn", true)), ("seZoom", Source(ctrl, "Arm Zoom", true)), ("smm", smm));
        // Kept so SandingMainMesh can be given it as horizontalGuideScript.
        var guideScript = Add<HorizontalGuideScript>(guide, ("guidePlane", guidePlane),
            ("guideMaterials", new[] { Metal("Guide Blue"), Metal("Guide Red"), Metal("Guide Green") }), ("seGuide", Source(ctrl, "Guide")), ("smm", smm));
        Add<SandSelectScript>(sandSelect, ("sandScrollView", scrollView), ("sandSelectButton", sandButton), ("sandUp", sandUp),
            ("sandDown", sandDown), ("seButton2", Source(ctrl, "Button 2")), ("smm", smm));
        // Eight pages, each 100 high.
        Add<ScrollSnapSelector>(scrollView, ("verticalPages", 8), ("content", (RectTransform)content.transform), ("pageHeight", 100f));
        // The Slider is added first so that the GetComponent below finds it for
        // FinishSliderScript.
        Add<Slider>(finishSlider);
        Add<FinishSliderScript>(finishSlider, ("slider", finishSlider.GetComponent<Slider>()), ("smm", smm));
        Add<AdjustTimeScale>(Text("Debug Text", canvas).gameObject);
        // Fills SandingMainMesh's fields in one call. The mode, shape and material dropdowns and
        // the four 1-to-3 dropdowns sit on the reset panel. The Score texts are tagged
        // MissionScore. PowerGaugeScript is built inline with its own 300-wide mask.
        SetFields(smm, ("metalObject", metal), ("basePlaneObject", basePlane), ("cameraArmObject", arm), ("sandScrollView", scrollView),
            ("sandSelectButton", sandButton), ("gameSettingsPanel", settingsPanel), ("resetPanel", resetPanel),
            ("gameModeDropdown", Dropdown("Game Mode Dropdown", resetPanel, "MISSION", "TIME ATTACK", "PRACTICE")),
            ("shapeDropdown", Dropdown("Shape Dropdown", resetPanel, "0", "1", "2", "3", "4", "5", "6", "7")),
            ("thickDropdown", Dropdown("Thick Dropdown", resetPanel, three)), ("targetThickDropdown", Dropdown("Target Thick Dropdown", resetPanel, three)),
            ("rustDropdown", Dropdown("Rust Dropdown", resetPanel, three)), ("targetDifferDropdown", Dropdown("Target Differ Dropdown", resetPanel, three)),
            ("hardnessDropdown", Dropdown("Hardness Dropdown", resetPanel, three)),
            ("materialDropdown", Dropdown("Material Dropdown", resetPanel, "Aluminium", "Iron", "Stainless")), ("timerInputField", timer),
            ("differPropertyText", Text("Differ Text", uiPanel)), ("targetDifferText", Text("Target Differ Text", uiPanel)),
            ("differScoreText", Score("Differ Score Text")), ("differGaugeScript", Gauge("Differ Gauge", uiPanel)),
            ("thicknessText", Text("Thickness Text", uiPanel)), ("targetThickText", Text("Target Thick Text", uiPanel)),
            ("thickScoreText", Score("Thick Score Text")), ("thickGaugeScript", Gauge("Thickness Gauge", uiPanel)),
            ("guardText", Text("Guard Text", uiPanel)), ("totalScoreText", Score("Total Score Text")),
            ("powerGauge", Add<PowerGaugeScript>(Ui("Power Gauge", uiPanel), ("maskTransform", Mask("Power Mask", uiPanel)))),
            ("finishSlider", finishSlider), ("fpsText", Text("FPS Text", canvas, "FPS").gameObject),
            ("gameModeText", Text("Game Mode Text", uiPanel)), ("timerText", Text("Timer Text", uiPanel)),
            ("timerDecimalText", Text("Timer Decimal Text", uiPanel)), ("totalPointText", Score("Total Point Text")),
            ("uiPanel", uiPanel), ("gameStartPanel", startPanel), ("gameoverPanel", overPanel), ("finishPanel", finishPanel),
            ("finishText", Text("Finish Text", finishPanel)), ("sandTexture", new Texture2D(64, 64)), ("touchCube", touchCube),
            ("HorizontalGuide", guide), ("horizontalGuideScript", guideScript), ("seSanding", Source(ctrl, "Sanding", true)),
            ("seButton1", Source(ctrl, "Button 1")), ("seButton2", Source(ctrl, "Button 2")), ("seLight", Source(ctrl, "Light")),
            ("audioSystem", Source(ctrl, "System")), ("clipGameOver", Clip("Game Over")), ("clipGameFinish", Clip("Finish")),
            ("guideLimitText", Text("Guide Limit Text", uiPanel)), ("sds", sds), ("gss", gss), ("debugText", Text("Debug Log Text", canvas)),
            ("transition", ScriptableObject.CreateInstance<TransitionSettings>()));
        // Up to 10 pooled sparks under Spark Pool.
        Add<SparkEffectScript>(ctrl, ("poolObject", pool), ("sparkEffectParticle", spark), ("poolMax", 10));
        Add<SpotLightScript>(ctrl, ("spotLight1", Obj("Spot Light 1", null)), ("spotLight2", Obj("Spot Light 2", null)),
            ("led1", Ui("LED 1", uiPanel).AddComponent<Image>()), ("led2", Ui("LED 2", uiPanel).AddComponent<Image>()),
            ("ledOn", ledOn), ("ledOff", ledOff), ("smm", smm), ("seLight", smm.seLight));
        // The image lives on the inactive Guard Effect object, which AnimStart activates.
        Add<GuardEffectScript>(ctrl, ("guardImage", guard.AddComponent<Image>()));
        // The countdown text sits on the start panel and the game-over text on the game-over
        // panel, so each shows only while its panel is active.
        Add<GameStartFinishScript>(ctrl, ("countText", Text("Count Text", startPanel)), ("gameoverText", Text("Gameover Text", overPanel)));
        ctrl.AddComponent<Inputevents>();
    }

    // The settings panel of both scenes; GameSettingsScript sits on the scene's controller.
    static GameSettingsScript Settings(GameObject ctrl, GameObject canvas, SaveDataScript sds, Camera cam, GameObject volume,
                                       GameObject probe, TMP_Dropdown subLocale, out GameObject panel)
    {
        // Inactive until opened.
        panel = Ui("Settings Panel", canvas, false);
        // An out parameter cannot be used inside a local function, so the local functions below
        // work on this copy.
        GameObject p = panel;
        Toggle Toggle(string name) => Ui(name, p).AddComponent<Toggle>();
        Slider Volume(string name)
        {
            var s = Ui(name, p).AddComponent<Slider>();
            // Volume sliders run from 0 to 100.
            s.maxValue = 100;
            return s;
        }
        // LocaleDropdown runs from the start, so the title's language dropdown works before the panel opens.
        TMP_Dropdown locale = Dropdown("Locale Dropdown", panel);
        Add<LocaleDropdown>(ctrl, ("dropdown", locale));
        var tabScrolls = new GameObject[3];
        var tabButtons = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Only the first tab's scroll starts active. The captions are GAME, AUDIO and
            // GRAPHICS.
            tabScrolls[i] = Ui("Tab Scroll " + i, panel, i == 0);
            tabButtons[i] = Ui("Tab Button " + i, panel);
            tabButtons[i].AddComponent<Image>();
            Text("Tab Caption " + i, tabButtons[i], new[] { "GAME", "AUDIO", "GRAPHICS" }[i]);
        }
        // The nine toggles are listed in the order of CommonConst.SettingsToggleID. The antialias
        // dropdown has five options, as AntialiasID has five values.
        return Add<GameSettingsScript>(ctrl, ("sds", sds), ("shadowToggle", Toggle("Shadow Toggle")), ("deformToggle", Toggle("Deform Toggle")),
            ("sparkToggle", Toggle("Spark Toggle")), ("muteSandToggle", Toggle("Mute Sand Toggle")), ("muteUiToggle", Toggle("Mute UI Toggle")),
            ("fullScreenToggle", Toggle("Full Screen Toggle")), ("showFpsToggle", Toggle("Show FPS Toggle")), ("bloomToggle", Toggle("Bloom Toggle")),
            ("refrectToggle", Toggle("Reflect Toggle")), ("uiVolume", Volume("UI Volume")), ("sandVolume", Volume("Sand Volume")),
            ("masterVolume", Volume("Master Volume")), ("localeDropdown", locale), ("subLocaleDropdown", subLocale),
            ("antialiasDropdown", Dropdown("Antialias Dropdown", panel, "FXAA", "SMAA High", "SMAA Medium", "SMAA Low", "None")),
            ("resolutionDropdown", Dropdown("Resolution Dropdown", panel, "1920x1080", "1600x900", "1280x720")),
            ("keyBindObject", Ui("Key Bind", panel, false)), ("tabScrolls", tabScrolls), ("tabButtons", tabButtons),
            ("tabTextures", new[] { Blank(), Blank() }), ("audioMixer", new AudioMixer()), ("mainCamera", cam),
            ("glovalVolumeObject", volume), ("refrectionProbe", probe), ("seAudioSource", Source(ctrl, "Settings SE")),
            ("sandAudioSource", Source(ctrl, "Settings Sand")), ("seClip", Clip("SE")), ("sandClip", Clip("Sand")));
    }

    /// <summary>
    /// Each scene gets its own EventSystem and a Global Volume; the volume is returned for
    /// glovalVolumeObject.
    /// </summary>
    static GameObject Common()
    {
        Obj("EventSystem", null).AddComponent<EventSystem>();
        GameObject volume = Obj("Global Volume", null);
        volume.AddComponent<Volume>();
        return volume;
    }

    static Camera MainCamera(GameObject parent)
    {
        GameObject cam = Obj("Main Camera", parent);
        // The MainCamera tag is what Camera.main looks for.
        cam.tag = "MainCamera";
        cam.AddComponent<UniversalAdditionalCameraData>();
        return cam.AddComponent<Camera>();
    }

    /// <summary>
    /// A gauge with its mask, target marker and fill as children.
    /// </summary>
    static GaugeScript Gauge(string name, GameObject parent)
    {
        GameObject gauge = Ui(name, parent);
        GameObject marker = Ui(name + " Target", gauge);
        return Add<GaugeScript>(gauge, ("maskTransform", Mask(name + " Mask", gauge)), ("targetMarker", (RectTransform)marker.transform),
            ("fillImage", Ui(name + " Fill", gauge).AddComponent<Image>()));
    }

    static RectTransform Mask(string name, GameObject parent)
    {
        var mask = (RectTransform)Ui(name, parent).transform;
        // 300 × 20. GaugeScript reads this width in Awake as its full-scale width.
        mask.sizeDelta = new Vector2(300, 20);
        return mask;
    }

    // A square plate 1 × 1: 11 × 11 top vertices at y = 1 over a bottom at y = 0; the side walls
    // repeat the top's border vertices, as a modelled plate's hard edges do.
    static Mesh Plate()
    {
        // The result has 2 × 121 face vertices plus 4 × 22 wall vertices = 330, and 2 × 200 face
        // triangles plus 4 × 20 wall triangles = 480.
        var v = new List<Vector3>();
        var tri = new List<int>();
        foreach (float y in new[] { 1f, 0f })
        {
            // b is the first index of this face: 0 for the top, 121 for the bottom.
            int b = v.Count;
            // Vertex (i, j) has index b + i × 11 + j and lies at x = i / 10 − 0.5, z = j / 10 −
            // 0.5. For example, i = 10, j = 0 gives x 0.5, z −0.5.
            for (int i = 0; i <= 10; i++)
                for (int j = 0; j <= 10; j++) v.Add(new Vector3(i / 10f - 0.5f, y, j / 10f - 0.5f));
            for (int i = 0; i < 10; i++)
                for (int j = 0; j < 10; j++)
                {
                    // Each grid cell gives two triangles; for a = 0 they are (0, 1, 11) and (1,
                    // 12, 11).
                    int a = b + i * 11 + j;
                    tri.AddRange(new[] { a, a + 1, a + 11, a + 1, a + 12, a + 11 });
                }
        }
        // Each wall starts at a corner and runs 1 along one axis: from (−0.5, −0.5) along +x, then
        // +z, −x and −z, going round the plate.
        foreach ((float x, float z, float dx, float dz) in new[] { (-0.5f, -0.5f, 1f, 0f), (0.5f, -0.5f, 0f, 1f), (0.5f, 0.5f, -1f, 0f), (-0.5f, 0.5f, 0f, -1f) })
        {
            int b = v.Count;
            for (int k = 0; k <= 10; k++)
            {
                // Each step adds a top vertex and then a bottom vertex, so top k is b + 2k and
                // bottom k is b + 2k + 1.
                v.Add(new Vector3(x + dx * k / 10f, 1, z + dz * k / 10f));
                v.Add(new Vector3(x + dx * k / 10f, 0, z + dz * k / 10f));
            }
            // Ten quads per wall between neighbouring vertex pairs, two triangles each.
            for (int k = 0; k < 10; k++) tri.AddRange(new[] { b + 2 * k, b + 2 * k + 1, b + 2 * k + 2, b + 2 * k + 2, b + 2 * k + 1, b + 2 * k + 3 });
        }
        return new Mesh { vertices = v.ToArray(), triangles = tri.ToArray() };
    }

    /// <summary>
    /// All metals share one grey colour and differ only by name.
    /// </summary>
    static Material Metal(string name) => new Material { name = name, color = new Color(0.7f, 0.7f, 0.75f) };
    static Sprite Blank() => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
    /// <summary>
    /// 8820 mono samples at 44100 Hz make a 0.2 second clip.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 8820, 1, 44100, false);

    static AudioSource Source(GameObject owner, string clip, bool loop = false)
    {
        // Each call adds another AudioSource, with its own clip, to the owner. Every source in
        // these scenes sits on the controller.
        var source = owner.AddComponent<AudioSource>();
        source.clip = Clip(clip);
        source.loop = loop;
        return source;
    }

    static GameObject Obj(string name, GameObject parent, bool active = true) => Place(new GameObject(name), parent, active);
    /// <summary>
    /// Created with a RectTransform, which is why the builders' casts to RectTransform hold.
    /// </summary>
    static GameObject Ui(string name, GameObject parent, bool active = true) => Place(new GameObject(name, typeof(RectTransform)), parent, active);

    static GameObject Place(GameObject go, GameObject parent, bool active)
    {
        // With worldPositionStays false, the new object keeps its default local position, rotation
        // and scale under the parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // An object set active under an inactive parent is still inactive in the hierarchy.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The text defaults to empty, and Screen skips empty texts.
    /// </summary>
    static TMP_Text Text(string name, GameObject parent, string text = "")
    {
        var t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    static Button Button(string name, GameObject parent)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    static TMP_Dropdown Dropdown(string name, GameObject parent, params string[] options)
    {
        var d = Ui(name, parent).AddComponent<TMP_Dropdown>();
        // Options are appended; with none given, the dropdown stays empty.
        foreach (string o in options) d.options.Add(new TMP_Dropdown.OptionData(o));
        return d;
    }

    // A component with its serialized fields, as the scene file sets them before Awake.
    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        // Returns the component so calls can be nested as values in other field lists.
        T c = go.AddComponent<T>();
        SetFields(c, fields);
        return c;
    }

    static void SetFields(object target, params (string field, object value)[] fields)
    {
        // Values are assigned as given, unlike the string conversion in Commands.SetMember. A
        // missing field name throws MissingFieldException.
        foreach ((string field, object value) in fields) Commands.Field(target, field).SetValue(target, value);
    }
}
