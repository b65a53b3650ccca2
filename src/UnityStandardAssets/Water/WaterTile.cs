/*
 * Forwards each render of a water tile to the PlanarReflection and WaterBase components, taken
 * from the tile's parent, or from the tile itself when it has no parent. ExecuteInEditMode makes
 * this also run in the editor.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    public class WaterTile : MonoBehaviour
    {
        public PlanarReflection reflection;
        public WaterBase waterBase;

        public void Start()
        {
            AcquireComponents();
        }

        /// <summary>
        /// Only fills references that are not already assigned; when a parent exists, the parent is
        /// preferred, so tiles under one water object share its components.
        /// </summary>
        void AcquireComponents()
        {
            if (!reflection)
            {
                if (transform.parent)
                {
                    reflection = transform.parent.GetComponent<PlanarReflection>();
                }
                else
                {
                    reflection = transform.GetComponent<PlanarReflection>();
                }
            }
            if (!waterBase)
            {
                if (transform.parent)
                {
                    waterBase = transform.parent.GetComponent<WaterBase>();
                }
                else
                {
                    waterBase = transform.GetComponent<WaterBase>();
                }
            }
        }

        public void OnWillRenderObject()
        {
            // Each component is called only when present, so a tile works with either component
            // alone.
            if (reflection)
            {
                // Camera.current is the camera currently rendering this tile, letting the
                // component react to each camera that sees it.
                reflection.WaterTileBeingRendered(transform, Camera.current);
            }
            if (waterBase)
            {
                waterBase.WaterTileBeingRendered(transform, Camera.current);
            }
        }
    }
}
