// Stand-in for the Edelweiss Decal System (skinned decals): not that library. It keeps the projectors and the
// UV rectangles the game reads back; no decal geometry is built.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    /// <summary>The decals object of a decals prefab.</summary>
    public class DS_SkinnedDecals : MonoBehaviour
    {
        /// <summary>Rectangles of the decal atlas, one per decal image (set in the prefab).</summary>
        public Rect[] CurrentUvRectangles = { new Rect(0f, 0f, 1f, 1f) };
        /// <summary>The projectors shown since the last update.</summary>
        public readonly List<SkinnedDecalProjector> ShownProjectors = new List<SkinnedDecalProjector>();

        public void UpdateDecalsMeshes(SkinnedDecalsMesh decalsMesh)
        {
            ShownProjectors.Clear();
            ShownProjectors.AddRange(decalsMesh.Projectors);
        }
    }

    public class SkinnedDecalProjector
    {
        public readonly Vector3 Position;
        public readonly Quaternion Rotation;
        public readonly Vector3 Scale;
        public readonly float CullingAngle, MeshOffset;
        public readonly int UV1RectangleIndex, UV2RectangleIndex;

        public SkinnedDecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uv1RectangleIndex, int uv2RectangleIndex)
        {
            Position = position; Rotation = rotation; Scale = scale;
            CullingAngle = cullingAngle; MeshOffset = meshOffset;
            UV1RectangleIndex = uv1RectangleIndex; UV2RectangleIndex = uv2RectangleIndex;
        }
    }

    /// <summary>The projectors of one decals object.</summary>
    public class SkinnedDecalsMesh
    {
        public readonly List<SkinnedDecalProjector> Projectors = new List<SkinnedDecalProjector>();

        public SkinnedDecalsMesh(DS_SkinnedDecals decals) { }

        public void AddProjector(SkinnedDecalProjector projector) { Projectors.Add(projector); }
        public void RemoveProjector(SkinnedDecalProjector projector) { Projectors.Remove(projector); }
        /// <summary>Takes a skinned mesh to project on (mesh, bones, skin quality, matrices); no geometry here.</summary>
        public void Add(UnityEngine.Object mesh, Transform[] bones, Enum quality, Matrix4x4 worldToLocal, Matrix4x4 localToWorld) { }
        public void OffsetActiveProjectorVertices() { }
    }

    public class SkinnedDecalsMeshCutter
    {
        /// <summary>No geometry to cut in the stand-in.</summary>
        public void CutDecalsPlanes(SkinnedDecalsMesh decalsMesh) { }
    }
}
