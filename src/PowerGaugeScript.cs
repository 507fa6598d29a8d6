using UnityEngine;

/// <summary>
/// Shows a value from 0 to 1 by scaling a mask width, taking the width at Start as full.
/// </summary>
public class PowerGaugeScript : MonoBehaviour
{
    [SerializeField] private RectTransform maskTransform;
    private float maskWidthMax;
    private float levelValue;

    // Start is called before the first frame update
    void Start()
    {
        maskWidthMax = maskTransform.sizeDelta.x;
        levelValue = 0.0f;

        SetValue(levelValue);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetValue(float val)
    {
        // Input is clamped, so 1.5 shows full and -0.2 shows empty.
        levelValue = Mathf.Clamp01(val);
        Vector2 size = maskTransform.sizeDelta;
        size.x = levelValue * maskWidthMax;
        maskTransform.sizeDelta = size;
    }
}
