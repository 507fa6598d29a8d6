/*
 * Types a stored text into a TMP_Text. StartTextAnim stores the text and clears both flags;
 * AnimStart empties the display and restarts the clock; Update then shows floor(elapsed /
 * charInterval) characters each frame. Once the whole text is shown, Update stops and sets
 * isDescriptionAppeared.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Types the description into the text a character at a time.
/// </summary>
public class DescriptionAnimateScript : MonoBehaviour
{
    [SerializeField] TMP_Text descriptionText;
    [SerializeField] float charInterval = 0.02f;  // 1文字あたりの秒数

    public bool isTextAnim;
    public bool isDescriptionAppeared;

    string fullText = "";
    float animTime;

    // 表示する文字列を登録（MenuSceneScript.Update が AnimStart を呼ぶ）
    public void StartTextAnim(string text)
    {
        fullText = text;
        isDescriptionAppeared = false;
        isTextAnim = false;
    }

    public void AnimStart()
    {
        descriptionText.text = "";
        animTime = 0f;
        isTextAnim = true;
    }

    void Update()
    {
        if (!isTextAnim) return;

        animTime += Time.deltaTime;
        // At 0.02 s per character, 0.05 s shows floor(2.5) = 2 characters. The clamp stops at the
        // text's length, so an empty text finishes on the first frame.
        int count = Mathf.Clamp(Mathf.FloorToInt(animTime / charInterval), 0, fullText.Length);
        descriptionText.text = fullText.Substring(0, count);
        if (count == fullText.Length)
        {
            isTextAnim = false;
            isDescriptionAppeared = true;
        }
    }
}
