/*
 * Switches between a collapsed sand button with up and down controls and an expanded scroll list;
 * picking a list entry writes its label onto the button and collapses the list.
 */
using UnityEngine;
using TMPro;


public class SandSelectScript : MonoBehaviour
{
    public GameObject sandScrollView;
    public GameObject sandSelectButton;
    public GameObject sandUp;
    public GameObject sandDown;
    public AudioSource seButton2;
    public SandingMainMesh smm;


    public void OnSandSelectButton()
    {
        sandScrollView.SetActive(true);
        sandSelectButton.SetActive(false);
        sandUp.SetActive(false);
        sandDown.SetActive(false);

        // The click sound plays only when it is not already playing and smm.muteSE is false.
        if (!seButton2.isPlaying && smm.muteSE == false) seButton2.Play();
    }

    public void OnSandSelectScroll(string str)
    {
        sandSelectButton.SetActive(true);
        sandSelectButton.GetComponentInChildren<TMP_Text>().text = str;
        sandUp.SetActive(true);
        sandDown.SetActive(true);
        sandScrollView.SetActive(false);
    }
}
