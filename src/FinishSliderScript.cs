using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ends the run once the player pushes the slider to its end.
/// </summary>
public class FinishSliderScript : MonoBehaviour
{
    [SerializeField] Slider slider;
    [SerializeField] SandingMainMesh smm;

    bool isFinished;

    void Update()
    {
        if (!isFinished && slider.value >= slider.maxValue)
        {
            isFinished = true;
            smm.OnFinishSlider();
        }
    }

    public void OnReset()
    {
        slider.value = 0f;
        isFinished = false;
    }
}
