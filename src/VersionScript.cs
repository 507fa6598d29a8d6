/*
 * Shows the application version after "ver. " in a text field at start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VersionScript : MonoBehaviour
{
    [SerializeField] TMP_Text versionText;
    void Start()
    {
        versionText.text = "ver. " + Application.version;
    }
}
