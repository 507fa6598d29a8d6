/*
 * Binds the settings menu controls to the preferences held in sds and applies them to the audio
 * mixer and the main camera. Awake initialises the preference data before Start finds the camera
 * and LoadPrefs copies stored values into the controls. Toggle and resolution changes save at
 * once. Slider changes start a one second countdown that Update turns into a single save once the
 * slider stops moving.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.Audio;
using UnityEngine.Events;
using TMPro;

public class PauseMenuScript : MonoBehaviour
{
    public SaveDataScript sds;

    [SerializeField] private Toggle shadowToggle;
    [SerializeField] private Toggle deformToggle;
    [SerializeField] private Toggle sparkToggle;
    [SerializeField] private Toggle muteSandToggle;
    [SerializeField] private Toggle muteUiToggle;
    [SerializeField] private Toggle fullScreenToggle;
    [SerializeField] private Toggle showFpsToggle;
    [SerializeField] private Slider uiVolume;
    [SerializeField] private Slider sandVolume;
    [SerializeField] private TMP_Dropdown antialiasDropdown;
    [SerializeField] private TMP_Dropdown resolutionDropdown;

    [SerializeField] private AudioMixer audioMixer;

    [SerializeField] private Camera mainCamera;

    public UnityEvent onChangePrefs = new UnityEvent();
    public UnityEvent onCloseSettings = new UnityEvent();

    /// <summary>
    /// Seconds left before the slider values are saved; 0 means no save is pending.
    /// </summary>
    private float saveDelay;

    void Awake()
    {
        // Runs in Awake so gamePrefs holds data before LoadPrefs reads it in Start.
        sds.PrefsDataInit();
    }

    void Start()
    {
        // Replaces any camera set in the Inspector with the object named Main Camera.
        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        saveDelay = 0.0f;

        LoadPrefs();
    }

    void Update()
    {
        // Example: dragging a slider for three seconds keeps resetting the delay to 1, so one save
        // happens about a second after the last move.
        if (saveDelay > 0.0f)
        {
            saveDelay -= Time.deltaTime;

            if (saveDelay <= 0.0f)
            {
                saveDelay = 0.0f;
                sds.gamePrefs.SE_VOL = uiVolume.value;
                sds.gamePrefs.SAND_VOL = sandVolume.value;
                sds.PrefsSave();
            }
        }
    }

    public void LoadPrefs()
    {
        sandVolume.value = sds.gamePrefs.SAND_VOL;
        uiVolume.value = sds.gamePrefs.SE_VOL;
        shadowToggle.isOn = sds.gamePrefs.LIGHT_SHADOWS;
        deformToggle.isOn = sds.gamePrefs.DROP_FRAME;
        sparkToggle.isOn = sds.gamePrefs.SPARK_ENABLE;
        muteSandToggle.isOn = sds.gamePrefs.SAND_MUTE;
        muteUiToggle.isOn = sds.gamePrefs.SE_MUTE;
        fullScreenToggle.isOn = sds.gamePrefs.FULL_SCREEN;
        showFpsToggle.isOn = sds.gamePrefs.SHOW_FPS;
        // A stored index of -1 or below leaves the dropdown at its current choice.
        if (sds.gamePrefs.RESOLUTION_INDEX > -1)
        {
            resolutionDropdown.value = sds.gamePrefs.RESOLUTION_INDEX;
        }

        // Applies both volumes to the mixer; since OnSlider also sets saveDelay, loading schedules
        // one save a second later.
        OnSlider(0);
        OnSlider(1);
        mainCamera.GetComponent<UniversalAdditionalCameraData>().renderShadows = shadowToggle.isOn;
        onChangePrefs.Invoke();
    }

    /// <summary>
    /// id selects the toggle, 0 to 6 in case order; every call, whatever the id, ends in a save.
    /// </summary>
    public void OnToggle(int id)
    {
        switch (id)
        {
            case 0:
                sds.gamePrefs.LIGHT_SHADOWS = shadowToggle.isOn;
                mainCamera.GetComponent<UniversalAdditionalCameraData>().renderShadows = shadowToggle.isOn;
                break;

            case 1:
                sds.gamePrefs.DROP_FRAME = deformToggle.isOn;
                onChangePrefs.Invoke();
                break;

            case 2:
                sds.gamePrefs.SPARK_ENABLE = sparkToggle.isOn;
                onChangePrefs.Invoke();
                break;

            case 3:
                sds.gamePrefs.SAND_MUTE = muteSandToggle.isOn;
                onChangePrefs.Invoke();
                break;

            case 4:
                sds.gamePrefs.SE_MUTE = muteUiToggle.isOn;
                onChangePrefs.Invoke();
                break;

            // Only stores the choice; no screen mode is changed here.
            case 5:
                sds.gamePrefs.FULL_SCREEN = fullScreenToggle.isOn;
                break;

            case 6:
                sds.gamePrefs.SHOW_FPS = showFpsToggle.isOn;
                onChangePrefs.Invoke();
                break;
        }

        sds.PrefsSave();
    }

    public void OnSlider(int id)
    {
        float value;

        switch (id)
        {
            case 0:
                // Maps the 0 to 100 slider to decibels with 20·log10(v/100): 100 gives 0 dB, 50
                // about -6 dB, 10 gives -20 dB, and 0 gives negative infinity, which the clamp
                // turns into -80.
                value = Mathf.Clamp(Mathf.Log10(sandVolume.value / 100.0f) * 20.0f, -80.0f, 0.0f);
                audioMixer.SetFloat("SandSE", value);
                saveDelay = 1.0f;
                break;

            case 1:
                value = Mathf.Clamp(Mathf.Log10(uiVolume.value / 100.0f) * 20.0f, -80.0f, 0.0f);
                audioMixer.SetFloat("UISE", value);
                saveDelay = 1.0f;
                break;
        }
    }

    public void OnAntialiasChange()
    {
        // Index 0 is FXAA, 1 to 3 are SMAA at high, medium and low quality, 4 turns it off; the
        // choice is not stored in the preferences.
        switch (antialiasDropdown.value)
        {
            case 0:
                mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasing = AntialiasingMode.FastApproximateAntialiasing;
                break;

            case 1:
                mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
                mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasingQuality = AntialiasingQuality.High;
                break;

            case 2:
                mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
                mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasingQuality = AntialiasingQuality.Medium;
                break;

            case 3:
                mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
                mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasingQuality = AntialiasingQuality.Low;
                break;

            case 4:
                mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasing = AntialiasingMode.None;
                break;
        }
    }

    public void OnResolutionChange()
    {
        // Only stores and saves the index; the resolution is not applied here.
        sds.gamePrefs.RESOLUTION_INDEX = resolutionDropdown.value;
        sds.PrefsSave();
    }

    public void OnClose()
    {
        // Listeners run before deactivation; while inactive, Update stops, so a pending slider
        // save waits until the menu is shown again.
        onCloseSettings.Invoke();
        this.gameObject.SetActive(false);
    }

    public void OnQuit()
    {
        Application.Quit();
    }
}
