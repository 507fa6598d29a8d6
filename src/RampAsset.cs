using UnityEngine;

// This class holds the gradient you configure in the Inspector and saves it as an asset.
// - up: whether the gradient goes from bottom to top.
// - gradient: the gradient to encode in the ramp texture.
// - size: the width of the ramp texture, should be power of 2.
// - overwriteExisting: toggle to false to store each ramp on its own asset.
[CreateAssetMenu]
public class RampAsset : ScriptableObject
{
	public bool up = false;
    /// <summary>
    /// Created here so a new asset starts with a gradient instead of null.
    /// </summary>
    public Gradient gradient = new Gradient();
    public int size = 16;
    public bool overwriteExisting = true;
}
