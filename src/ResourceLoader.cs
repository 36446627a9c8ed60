using UnityEngine;

public class ResourceLoader : MonoBehaviour
{
    public Texture2D[] importedPNGs;
    public Sprite[] sprites;

    /// <summary>
    /// Keeps the portrait textures and sprites (sprites[i] is portrait "P_(i+1)") for this scene.
    /// </summary>
    public void InsertSprites(PortraitLoader portraitLoader)
    {
        importedPNGs = portraitLoader.importedPNGs;
        sprites = portraitLoader.sprites;
    }
}
