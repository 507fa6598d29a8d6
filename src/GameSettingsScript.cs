/*
 * Keeps a settings panel's controls in step with the saved preferences in sds.gamePrefs and
 * applies them to the camera, the post-processing volume, the reflection probe and the audio
 * mixer. Awake prepares the preference data, and Start loads it into the controls and applies the
 * visual and audio effects. UI callbacks write each change back and save it. Volume sliders are
 * debounced: each move restarts a one-second countdown, and Update saves all three volumes once it
 * runs out, then stops the preview sounds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Rendering.Universal;
using UnityEngine.Audio;
using UnityEngine.Events;


public class GameSettingsScript : MonoBehaviour
{
	/// <summary>
	/// Source of the shared preference data; PrefsDataInit runs in Awake so gamePrefs is filled
	/// before Start reads it.
	/// </summary>
	public SaveDataScript sds;

	[SerializeField] Toggle shadowToggle;
	[SerializeField] Toggle deformToggle;
	[SerializeField] Toggle sparkToggle;
	[SerializeField] Toggle muteSandToggle;
	[SerializeField] Toggle muteUiToggle;
	[SerializeField] Toggle fullScreenToggle;
	[SerializeField] Toggle showFpsToggle;
	[SerializeField] Toggle bloomToggle;
	[SerializeField] Toggle refrectToggle;
	[SerializeField] Slider uiVolume;
	[SerializeField] Slider sandVolume;
	[SerializeField] Slider masterVolume;
	[SerializeField] TMP_Dropdown localeDropdown;
	[SerializeField] TMP_Dropdown subLocaleDropdown;
	[SerializeField] TMP_Dropdown antialiasDropdown;
	[SerializeField] TMP_Dropdown resolutionDropdown;

	[SerializeField] GameObject keyBindObject;
	[SerializeField] GameObject[] tabScrolls;
	[SerializeField] GameObject[] tabButtons;
	[SerializeField] Sprite[] tabTextures;

	[SerializeField] AudioMixer audioMixer;
	[SerializeField] Camera mainCamera;
	[SerializeField] GameObject glovalVolumeObject;
	[SerializeField] GameObject refrectionProbe;
	[SerializeField] AudioSource seAudioSource;
	[SerializeField] AudioSource sandAudioSource;
	[SerializeField] AudioClip seClip;
	[SerializeField] AudioClip sandClip;

	/// <summary>
	/// Seconds left before the pending volume save; 0 means nothing is pending. Every slider move
	/// sets it back to 1, so the save happens one second after the last move.
	/// </summary>
	float saveDelay;
	/// <summary>
	/// Stays false until LoadPrefs finishes, so OnSlider plays no preview clips while the loaded
	/// values are being pushed into the sliders.
	/// </summary>
	bool sliderReady;

	/// <summary>
	/// Raised at the end of LoadPrefs and by the deform, spark, both mute and FPS toggles, but not
	/// by the shadow, full screen, bloom or reflection toggles.
	/// </summary>
	public UnityEvent onChangePrefs = new UnityEvent();
	public UnityEvent onCloseSettings = new UnityEvent();



	void Awake()
    {
		sliderReady = false;
		sds.PrefsDataInit();
	}

	void Start()
	{
		// Replaces any serialized camera with the object named "Main Camera"; if no such object
		// exists, this line throws.
		mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		saveDelay = 0.0f;

		LoadPrefs();

		sliderReady = true;
	}

	void Update()
	{
		// Counts down only while a save is pending; crossing zero saves the three slider values in
		// one PrefsSave and silences both preview sources.
		if (saveDelay > 0.0f)
        {
			saveDelay -= Time.deltaTime;
			if (saveDelay <= 0.0f)
            {
				saveDelay = 0.0f;
				sds.gamePrefs.MASTER_VOL = masterVolume.value;
				sds.gamePrefs.SE_VOL = uiVolume.value;
				sds.gamePrefs.SAND_VOL = sandVolume.value;
				sds.PrefsSave();
				seAudioSource.Stop();
				sandAudioSource.Stop();
			}
		}
	}


	public void LoadPrefs()
	{
		// A stored index of -1 means no locale was saved, so the dropdown keeps its current value.
		if (sds.gamePrefs.LOCALE_INDEX > -1) localeDropdown.value = sds.gamePrefs.LOCALE_INDEX;

		masterVolume.value = sds.gamePrefs.MASTER_VOL;
		sandVolume.value = sds.gamePrefs.SAND_VOL;
		uiVolume.value = sds.gamePrefs.SE_VOL;

		shadowToggle.isOn = sds.gamePrefs.LIGHT_SHADOWS;
		deformToggle.isOn = sds.gamePrefs.DROP_FRAME;
		sparkToggle.isOn = sds.gamePrefs.SPARK_ENABLE;
		muteSandToggle.isOn = sds.gamePrefs.SAND_MUTE;
		muteUiToggle.isOn = sds.gamePrefs.SE_MUTE;
		fullScreenToggle.isOn = sds.gamePrefs.FULL_SCREEN;
		showFpsToggle.isOn = sds.gamePrefs.SHOW_FPS;

		antialiasDropdown.value = sds.gamePrefs.ANTIALIAS_INDEX;
		bloomToggle.isOn = sds.gamePrefs.BLOOM_ENABLE;
		refrectToggle.isOn = sds.gamePrefs.REFRECT_ENABLE;

		if (sds.gamePrefs.RESOLUTION_INDEX > -1) resolutionDropdown.value = sds.gamePrefs.RESOLUTION_INDEX;

		// Runs after the locale dropdown is set, so the sub dropdown copies the loaded index.
		InitSubLocaleDropdown();

		// Id -1 pushes all three volumes to the mixer with no preview sound and no save countdown.
		OnSlider(-1);
		// The loaded values are applied to the camera, the volume object and the probe here,
		// because setting the controls above does not apply them.
		AntialiasSelect(antialiasDropdown.value);
		mainCamera.GetComponent<UniversalAdditionalCameraData>().renderShadows = shadowToggle.isOn;
		glovalVolumeObject.SetActive(bloomToggle.isOn);
		if (refrectionProbe != null) refrectionProbe.SetActive(refrectToggle.isOn);
		onChangePrefs.Invoke();
	}


	/// <summary>
	/// Both locale dropdowns share one index; each handler mirrors the value into the other
	/// dropdown and saves it.
	/// </summary>
	public void OnLocaleChange(int index)
	{
		if (subLocaleDropdown != null) subLocaleDropdown.value = index;
		sds.gamePrefs.LOCALE_INDEX = index;
		sds.PrefsSave();
	}


	public void OnSubLocaleChange(int index)
	{
		localeDropdown.value = index;
		sds.gamePrefs.LOCALE_INDEX = index;
		sds.PrefsSave();
	}


	void InitSubLocaleDropdown()
	{
		if (subLocaleDropdown != null) subLocaleDropdown.value = localeDropdown.value;
	}


	public void ShowKeyBind(bool val)
	{
		keyBindObject.SetActive(val);
	}


	/// <summary>
	/// The id is a CommonConst.SettingsToggleID value; each case reads the matching toggle's
	/// current isOn. PrefsSave runs after the switch even when no case matches.
	/// </summary>
	public void OnToggle(int id)
	{
		switch (id)
		{
			case (int)CommonConst.SettingsToggleID.SHADOW:
				{
					sds.gamePrefs.LIGHT_SHADOWS = shadowToggle.isOn;
					mainCamera.GetComponent<UniversalAdditionalCameraData>().renderShadows = shadowToggle.isOn;
				}
				break;

			case (int)CommonConst.SettingsToggleID.DEFORM:
				{
					sds.gamePrefs.DROP_FRAME = deformToggle.isOn;
					onChangePrefs.Invoke();
				}
				break;

			case (int)CommonConst.SettingsToggleID.SPARK:
				{
					sds.gamePrefs.SPARK_ENABLE = sparkToggle.isOn;
					onChangePrefs.Invoke();
				}
				break;

			case (int)CommonConst.SettingsToggleID.MUTE_SAND:
				{
					sds.gamePrefs.SAND_MUTE = muteSandToggle.isOn;
					if (muteSandToggle.isOn) sandAudioSource.Stop();
					onChangePrefs.Invoke();
				}
				break;

			case (int)CommonConst.SettingsToggleID.MUTE_UI:
				{
					sds.gamePrefs.SE_MUTE = muteUiToggle.isOn;
					if (muteUiToggle.isOn) seAudioSource.Stop();
					onChangePrefs.Invoke();
				}
				break;

			case (int)CommonConst.SettingsToggleID.FULL_SCREEN:
				{
					// Full screen is only stored here; nothing in this method applies it to the
					// window.
					sds.gamePrefs.FULL_SCREEN = fullScreenToggle.isOn;
				}
				break;

			case (int)CommonConst.SettingsToggleID.SHOW_FPS:
				{
					sds.gamePrefs.SHOW_FPS = showFpsToggle.isOn;
					onChangePrefs.Invoke();
				}
				break;

			case (int)CommonConst.SettingsToggleID.BLOOM:
				{
					glovalVolumeObject.SetActive(bloomToggle.isOn);
					sds.gamePrefs.BLOOM_ENABLE = bloomToggle.isOn;
				}
				break;

			case (int)CommonConst.SettingsToggleID.REFRECT:
				{
					if (refrectionProbe != null) refrectionProbe.SetActive(refrectToggle.isOn);
					sds.gamePrefs.REFRECT_ENABLE = refrectToggle.isOn;
				}
				break;
		}

		sds.PrefsSave();
	}


	/// <summary>
	/// Id -1 applies all three volumes (used by LoadPrefs), 0 the sand channel, 1 the UI channel
	/// and 2 master. Master previews the sand clip because it has no clip of its own.
	/// </summary>
	public void OnSlider(int id)
	{
		switch (id)
		{
			case -1:
				audioMixer.SetFloat("Master", SliderToDB(masterVolume.value));
				audioMixer.SetFloat("SandSE", SliderToDB(sandVolume.value));
				audioMixer.SetFloat("UISE", SliderToDB(uiVolume.value));
				break;

			case 0:
				audioMixer.SetFloat("SandSE", SliderToDB(sandVolume.value));
				if (!muteSandToggle.isOn && sliderReady)
				{
					sandAudioSource.clip = sandClip;
					sandAudioSource.Play();
				}
				// Restarts the debounce that Update turns into a single save.
				saveDelay = 1.0f;
				break;

			case 1:
				audioMixer.SetFloat("UISE", SliderToDB(uiVolume.value));
				if (!muteUiToggle.isOn && sliderReady)
				{
					seAudioSource.clip = seClip;
					seAudioSource.Play();
				}
				saveDelay = 1.0f;
				break;

			case 2:
				audioMixer.SetFloat("Master", SliderToDB(masterVolume.value));
				if (sliderReady)
				{
					sandAudioSource.clip = sandClip;
					sandAudioSource.Play();
				}
				saveDelay = 1.0f;
				break;
		}
	}


	/// <summary>
	/// Maps a 0–100 slider to mixer decibels as 20·log10(v/100), clamped to [-80, 0]: 100 gives 0
	/// dB, 50 gives about -6.02 dB, 0 gives log10(0) = -infinity, which clamps to -80.
	/// </summary>
	float SliderToDB(float val)
	{
		return Mathf.Clamp(Mathf.Log10(val / 100) * 20, -80, 0);
	}


	/// <summary>
	/// tabScrolls and tabButtons are matched by index: the chosen tab gets tabTextures[0] and black
	/// text, and the rest get tabTextures[1] and white text. An id outside the arrays hides every
	/// scroll.
	/// </summary>
	public void OnTabButton(int id)
	{
		int index = 0;
		foreach (GameObject g in tabScrolls)
		{
			if (index == id) g.SetActive(true);
			else g.SetActive(false);
			index++;
		}
		index = 0;

		foreach (GameObject g in tabButtons)
		{
			if (index == id)
			{
				g.GetComponent<Image>().sprite = tabTextures[0];
				g.GetComponentInChildren<TMP_Text>().color = Color.black;
			}
			else
			{
				g.GetComponent<Image>().sprite = tabTextures[1];
				g.GetComponentInChildren<TMP_Text>().color = Color.white;
			}
			index++;
		}
	}


	/// <summary>
	/// Applies the choice to the camera before storing and saving it.
	/// </summary>
	public void OnAntialiasChange(int index)
	{
		AntialiasSelect(index);
		sds.gamePrefs.ANTIALIAS_INDEX = index;
		sds.PrefsSave();
	}


	/// <summary>
	/// Index values come from CommonConst.AntialiasID. The FXAA and none cases leave
	/// antialiasingQuality unchanged, and an unmatched index leaves the camera as it was.
	/// </summary>
	void AntialiasSelect(int index)
	{
		switch (index)
		{
			case (int)CommonConst.AntialiasID.AA_LOW:
				mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasing = AntialiasingMode.FastApproximateAntialiasing;
				break;

			case (int)CommonConst.AntialiasID.SMAA_HIGH:
				mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
				mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasingQuality = AntialiasingQuality.High;
				break;

			case (int)CommonConst.AntialiasID.SMAA_MEDIUM:
				mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
				mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasingQuality = AntialiasingQuality.Medium;
				break;

			case (int)CommonConst.AntialiasID.SMAA_LOW:
				mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
				mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasingQuality = AntialiasingQuality.Low;
				break;

			case (int)CommonConst.AntialiasID.NONE:
				mainCamera.GetComponent<UniversalAdditionalCameraData>().antialiasing = AntialiasingMode.None;
				break;
		}
	}


	/// <summary>
	/// The resolution index is only stored; nothing here changes the screen resolution.
	/// </summary>
	public void OnResolutionChange(int index)
	{
		sds.gamePrefs.RESOLUTION_INDEX = index;
		sds.PrefsSave();
	}


	public void OnClose()
	{
		onCloseSettings.Invoke();
	}


	public void OnQuit()
	{
		Application.Quit();
	}
}
