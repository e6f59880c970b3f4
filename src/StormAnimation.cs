/*
 * Scrolls the renderer's main texture by dustVelocity per second. The scrolling is applied to a
 * material copy made at Start, so the shared material is left unchanged.
 */
using UnityEngine;

public class StormAnimation : MonoBehaviour
{
    public Renderer effectRenderer;

    public Vector2 dustVelocity;
    public float fadeTime;

    private Material material;

    private Vector2 dustOffset;

    private bool isPlaying;
    private float alpha;

    void Start()
    {
        material = Object.Instantiate(effectRenderer.material);
        effectRenderer.material = material;
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        if (deltaTime > 0.0f)
        {
            dustOffset += dustVelocity * deltaTime;
            material.mainTextureOffset = dustOffset;
        }
    }
}
