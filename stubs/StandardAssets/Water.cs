// Stand-in for Unity's standard-assets water (UnityStandardAssets.Water): not those assets. Nothing is
// rendered; each component keeps the tile and camera last reported to it.
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public class WaterBase : MonoBehaviour
    {
        public Transform lastTile;
        public Component lastCamera;
        public void WaterTileBeingRendered(Transform tr, Component currentCam) { lastTile = tr; lastCamera = currentCam; }
    }

    public class PlanarReflection : MonoBehaviour
    {
        public Transform lastTile;
        public Component lastCamera;
        public void WaterTileBeingRendered(Transform tr, Component currentCam) { lastTile = tr; lastCamera = currentCam; }
    }
}
