/*
 * Changes game speed in 0.1 steps with the mouse wheel, between about 0.1 and 1.0, and keeps the
 * physics step in proportion. It shows the rounded value in a text label on the same object, and
 * restores normal speed on quit.
 */
using UnityEngine;
using TMPro;
using System;

public class AdjustTimeScale : MonoBehaviour
{
    TextMeshProUGUI textMesh;
    // Start is called before the first frame update
    void Start()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetAxis("Mouse ScrollWheel") > 0)
		{
			if(Time.timeScale < 1.0f)Time.timeScale += 0.1f;
            // The physics step shrinks with the scale, so 0.5 gives 0.01 seconds.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;

			if(textMesh != null) textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2);
		}
		else if(Input.GetAxis("Mouse ScrollWheel") < 0)
		{
			if(Time.timeScale > 0.15f)Time.timeScale -= 0.1f;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;

			if(textMesh != null)textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2);
		}
    }

    void OnApplicationQuit()
	{
		Time.timeScale = 1.0f;
		Time.fixedDeltaTime = 0.02f; 
	}
}
