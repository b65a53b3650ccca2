using UnityEngine;

/// <summary>The renderers of a model, listed on its prefab.</summary>
public class RenderersList : MonoBehaviour
{
    public Renderer[] renderers;
}
