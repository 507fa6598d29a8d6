/*
 * AnimStart shows the overlay at full opacity, then Update fades it linearly over fadeTime and
 * hides it once the time is used up.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flashes the guard overlay and fades it out.
/// </summary>
public class GuardEffectScript : MonoBehaviour
{
    [SerializeField] Image guardImage;
    [SerializeField] float fadeTime = 0.5f;

    float fadeT;

    public void AnimStart()
    {
        fadeT = fadeTime;
        SetAlpha(1f);
        guardImage.gameObject.SetActive(true);
    }

    void Update()
    {
        if (fadeT <= 0f) return;

        fadeT -= Time.deltaTime;
        // With fadeTime 0.5, the alpha is 0.5 after 0.25 s.
        SetAlpha(Mathf.Clamp01(fadeT / fadeTime));
        if (fadeT <= 0f)
        {
            guardImage.gameObject.SetActive(false);
        }
    }

    void SetAlpha(float a)
    {
        Color c = guardImage.color;
        c.a = a;
        guardImage.color = c;
    }
}
