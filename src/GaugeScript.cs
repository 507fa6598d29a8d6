/*
 * Sizes a mask to show where a value lies between min and max, and places a target marker on the
 * same scale. Awake takes the mask's starting width as the full scale. Each value setter redraws
 * through Refresh, while the warning and clear flags only recolour the fill.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows where a value lies between min and max by the mask width, with a target marker.
/// </summary>
public class GaugeScript : MonoBehaviour
{
    [SerializeField] RectTransform maskTransform;
    [SerializeField] RectTransform targetMarker;
    [SerializeField] Image fillImage;
    [SerializeField] Color normalColor = Color.white;
    [SerializeField] Color warningColor = Color.red;
    [SerializeField] Color clearColor = Color.green;

    float maskWidthMax;
    float maxValue = 1f;
    float minValue;
    float levelValue;
    float targetValue;
    bool isWarning;
    bool isClear;

    void Awake()
    {
        // Refresh scales from this width, so the mask's width in the scene is the gauge's full
        // width.
        maskWidthMax = maskTransform.sizeDelta.x;
    }

    public void SetMax(float val) { maxValue = val; Refresh(); }

    public void SetMin(float val) { minValue = val; Refresh(); }

    public void SetValue(float val) { levelValue = val; Refresh(); }

    public void SetTarget(float val) { targetValue = val; Refresh(); }

    public void SetWarning(bool val) { isWarning = val; RefreshColor(); }

    public void SetClear(bool val) { isClear = val; RefreshColor(); }

    // min..max の中の位置 (0..1)
    float Place(float val)
    {
        // With min 0, max 200 and a value of 50, the position is 0.25, i.e. 75 of a 300 width.
        // Values outside the range clamp to 0 or 1.
        return Mathf.Clamp01((val - minValue) / (maxValue - minValue));
    }

    void Refresh()
    {
        Vector2 size = maskTransform.sizeDelta;
        size.x = Place(levelValue) * maskWidthMax;
        maskTransform.sizeDelta = size;

        Vector3 pos = targetMarker.localPosition;
        // The marker is placed from the gauge's left edge on the same scale as the fill.
        pos.x = Place(targetValue) * maskWidthMax;
        targetMarker.localPosition = pos;
    }

    void RefreshColor()
    {
        // クリアが警告より優先
        fillImage.color = isClear ? clearColor : (isWarning ? warningColor : normalColor);
    }
}
