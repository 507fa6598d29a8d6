/*
 * Moves the guide plane to a height and shows it, hides it with an optional sound that respects
 * SandingMainMesh's muteSE, and cycles the plane's material through guideMaterials.
 */
using UnityEngine;

/// <summary>
/// The see-through plane that marks a height over the plate.
/// </summary>
public class HorizontalGuideScript : MonoBehaviour
{
    [SerializeField] GameObject guidePlane;
    [SerializeField] Material[] guideMaterials;
    [SerializeField] AudioSource seGuide;
    [SerializeField] SandingMainMesh smm;

    int materialIndex;

    public void ShowGuide(float height)
    {
        Vector3 pos = guidePlane.transform.localPosition;
        // The height is local to the guide, since the plane is its child.
        pos.y = height;
        guidePlane.transform.localPosition = pos;
        guidePlane.SetActive(true);
    }

    public void HideGuide(bool playSound)
    {
        guidePlane.SetActive(false);
        // ボタンで消したときだけ音を鳴らす
        if (playSound && !seGuide.isPlaying && smm.muteSE == false) seGuide.Play();
    }

    // 次のマテリアルに切り替える
    public void ChangeColor()
    {
        // With three materials the index goes 1, 2, 0, and so on, so the first call picks the
        // second material.
        materialIndex = (materialIndex + 1) % guideMaterials.Length;
        guidePlane.GetComponent<MeshRenderer>().material = guideMaterials[materialIndex];
    }
}
