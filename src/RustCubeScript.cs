/*
 * Flashes a rust collider red whenever its height is set and fades it back to its starting colour
 * over half a second.
 */
using UnityEngine;

public class RustCubeScript : MonoBehaviour
{
    public int rustId;

    private Color32 sourceColor;
    private Color32 targetColor;

    private bool isChangeColor;
    private float changeColorT;
    private float changeColorMsec;

    // Start is called before the first frame update
    void Start()
    {
        sourceColor = GetComponent<Renderer>().material.color;
        targetColor = new Color32(255, 0, 0, 255);

        isChangeColor = false;
        changeColorT = 0.0f;
        changeColorMsec = 0.5f;
    }

    // Update is called once per frame
    void Update()
    {
        if(isChangeColor)
        {
            // changeColorMsec holds 0.5 and divides Time.deltaTime seconds, so T falls from 1 to 0
            // in 0.5 s while Lerp runs from red back to sourceColor.
            changeColorT -= (Time.deltaTime / changeColorMsec);

            if (changeColorT <= 0.0f)
            {
                changeColorT = 0.0f;
                isChangeColor = false;
            }

            GetComponent<Renderer>().material.color = Color32.Lerp(sourceColor, targetColor, changeColorT);
        }
    }

    /// <summary>
    /// Sets the y scale, not the position, and restarts the fade from full red.
    /// </summary>
    public void SetHight(float h)
    {
        Vector3 v = transform.localScale;
        v.y = h;
        transform.localScale = v;
        ChangeColor();
    }

    private void ChangeColor()
    {
        changeColorT = 1.0f;
        isChangeColor = true;
        GetComponent<Renderer>().material.color = Color32.Lerp(sourceColor, targetColor, changeColorT);
    }
}
