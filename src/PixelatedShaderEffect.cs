/*
 * Passes each rendered camera frame through a shader-backed material, which is created once in
 * Awake, on its way to the destination.
 */
using UnityEngine;

public class PixelatedShaderEffect : MonoBehaviour
{
    private Material material;

    public PixelatedShaderEffect()
    {

    }

    void Awake()
    {
        material = new Material(Shader.Find("CameraShaders/Pixelated"));
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, material);
    }

}
