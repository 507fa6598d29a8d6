using UnityEngine;

/// <summary>
/// Moves the grit list to page vIndex when asked.
/// </summary>
public class ScrollSnapSelector : MonoBehaviour
{
    public int vIndex;
    public int verticalPages;   // ページ数（番手の数）
    public bool forcePositionUpdate;

    [SerializeField] RectTransform content;
    [SerializeField] float pageHeight;

    void Update()
    {
        if (!forcePositionUpdate) return;

        Vector3 pos = content.localPosition;
        pos.y = vIndex * pageHeight;
        content.localPosition = pos;
        forcePositionUpdate = false;
    }
}
