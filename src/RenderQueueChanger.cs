/*
 * On Awake, sets renderQueue on every material of every Renderer on this object and its children.
 * It reads Renderer.materials, so the change lands on per-renderer material instances.
 */
using UnityEngine;

public class RenderQueueChanger : MonoBehaviour
{
    public int renderQueue;
    public bool sharedMaterials;
    
    void Awake()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer rendererComponent in renderers) {
            Material[] materials = rendererComponent.materials;
            foreach (Material material in materials) {
                material.renderQueue = renderQueue;
            }
        }
    }
}
