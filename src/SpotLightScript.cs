/*
 * Drives two spot lights and their LED sprites from a two-bit flag: bit 1 controls light 1 and bit
 * 0 controls light 2.
 */
using UnityEngine;
using UnityEngine.UI;


public class SpotLightScript : MonoBehaviour
{
	uint lightFlags;

	[SerializeField] GameObject spotLight1;
	[SerializeField] GameObject spotLight2;
	[SerializeField] Image led1;
	[SerializeField] Image led2;
	[SerializeField] Sprite ledOn;
	[SerializeField] Sprite ledOff;
	[SerializeField] SandingMainMesh smm;
	[SerializeField] AudioSource seLight;

	void Start()
	{
		lightFlags = 3;	// 11	
	}
	
	void Update()
	{
	}


	public void OnLightButton()
	{
		if (smm.gameStatus == CommonConst.GlovalGameStatus.GameStatus.PLAYING)
		{
			// Each press while playing steps 3 (both on) → 2 (light 1 only) → 1 (light 2 only) → 0
			// (both off) → back to 3.
			if (lightFlags == 0) lightFlags = 3;
			else lightFlags--;

			if ((lightFlags & 0x02) == 0x02)
			{
				spotLight1.SetActive(true);
				led1.sprite = ledOn;
			}
			else
			{
				spotLight1.SetActive(false);
				led1.sprite = ledOff;
			}

			if ((lightFlags & 0x01) == 0x01)
			{
				spotLight2.SetActive(true);
				led2.sprite = ledOn;
			}
			else
			{
				spotLight2.SetActive(false);
				led2.sprite = ledOff;
			}

			if (!seLight.isPlaying && smm.muteSE == false) seLight.Play();
		}
	}


	/// <summary>
	/// Resets both lights with no game-status check and no sound.
	/// </summary>
	public void AllLightOn()
	{
		lightFlags = 3;	// 11	
		spotLight1.SetActive(true);
		spotLight2.SetActive(true);
		led1.sprite = ledOn;
		led2.sprite = ledOn;
	}
}
