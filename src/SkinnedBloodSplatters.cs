/*
 * Places blood decals on units through the Edelweiss skinned decal system from one scene-wide
 * instance. GenerateBloodSplatters aims a ray from the source toward a random point on the
 * receiver. GenerateSplatter raycasts it, checks that the hit belongs to the receiver, enforces a
 * 50-projector cap and computes a projector pose pulled back along the ray with a random spin.
 * Projectors are tracked both in creation order and per unit so RemoveBloodSplatters can clear one
 * unit. Start must have run first, since it instantiates decalsPrefab and creates the mesh and
 * cutter.
 */
using Edelweiss.DecalSystem;
using System.Collections.Generic;
using UnityEngine;

public class SkinnedBloodSplatters : MonoBehaviour 
{
  
    public GameObject 	decalsPrefab;
    public float 		decalProjectorOffset = 0.5f;
    public Vector3 		decalProjectorScale = new Vector3(0.2f, 2f, 0.2f);
	public float 		cullingAngle = 90f;
    public float 		meshOffset = 0.001f;

    /// <summary>
    /// Every projector in creation order, which is also the eviction order for the cap.
    /// </summary>
    List<SkinnedDecalProjector>	_decalProjectors = new List<SkinnedDecalProjector>();
    DS_SkinnedDecals			_decals;
    SkinnedDecalsMesh 			_decalsMesh;
    SkinnedDecalsMeshCutter		_decalsMeshCutter;
    /// <summary>
    /// UV rectangle index for the next projector, cycled by NextUVRectangleIndex.
    /// </summary>
    int 						_UVRectangleIndex;
    /// <summary>
    /// Created in Start only when decalsPrefab is set, so it stays null otherwise.
    /// </summary>
    Dictionary<UnitColliders, List<SkinnedDecalProjector>> _unitProjectors;

	static SkinnedBloodSplatters _instance;

    #region Public Methods	
    void NextUVRectangleIndex()
    {
        _UVRectangleIndex++;

        // Wraps to the first rectangle, e.g. with four rectangles index 3 advances to 0.
        if(_UVRectangleIndex >= _decals.CurrentUvRectangles.Length)
        {
            _UVRectangleIndex = 0;
        }
    }
    #endregion Public Methods



    #region MonoBehaviour Functions

    void Awake()
    {
        // Awake claims the static instance, so the component that awakens last wins.
        _instance = this;
    }

    void Start () 
	{
        // Without a prefab nothing is set up, and the public methods return early on the null
        // prefab or dictionary.
        if (decalsPrefab == null)
        {
            return;
        }
           
        GameObject decalsInstance = Instantiate(decalsPrefab);
        _decals = decalsInstance.GetComponentInChildren<DS_SkinnedDecals>();

        // If the prefab lacks DS_SkinnedDecals an error is logged and the mesh and cutter stay
        // unset.
        if (_decals == null)
        {
            Debug.LogError("The 'decalsPrefab' does not contain a 'DS_SkinnedDecals' instance!");
        }
        else
        {
            _decalsMesh = new SkinnedDecalsMesh(_decals);
            _decalsMeshCutter = new SkinnedDecalsMeshCutter();
        }

        _unitProjectors = new Dictionary<UnitColliders, List<SkinnedDecalProjector>>();
    }

    void OnDestroy()
    {
		_instance = null;
    }
    #endregion MonoBehaviour Functions



	#region Public Functions
	public void GenerateBloodSplatters(UnitColliders reciever, Transform from)
	{
        if(decalsPrefab == null || reciever == null || from == null)
        {
            return;
        }

		Vector3 recieverPos = reciever.transform.position;
		// Aiming at a random point inside the receiver's collider bounds scatters hits over the
		// body; without a collider the ray aims at its pivot.
		if(reciever.GetComponent<Collider>() != null)
		{
			Bounds recieverBounds = reciever.GetComponent<Collider>().bounds;
			recieverPos = Vector3.zero;
			recieverPos.x = Random.Range(recieverBounds.min.x, recieverBounds.max.x);
			recieverPos.y = Random.Range(recieverBounds.min.y, recieverBounds.max.y);
			recieverPos.z = Random.Range(recieverBounds.min.z, recieverBounds.max.z);
		}

		Vector3 fromPos = from.position;
		// The ray starts at the source's collider centre when it has a collider.
		if(from.GetComponent<Collider>() != null)
		{
			fromPos = from.GetComponent<Collider>().bounds.center;
		}

		Vector3 direction = recieverPos - fromPos;
		direction.Normalize();

		Ray ray = new Ray(fromPos, direction);
		GenerateSplatter(ray, reciever);
	}

	public void RemoveBloodSplatters(UnitColliders reciever)
	{
		if(_unitProjectors == null)
			return;

		List<SkinnedDecalProjector> projectors;
		if(_unitProjectors.TryGetValue(reciever, out projectors))
		{
			foreach(SkinnedDecalProjector projector in projectors)
			{
				_decalProjectors.Remove(projector);
				_decalsMesh.RemoveProjector(projector);
			}

			// The decal meshes are rebuilt once, after all of the unit's projectors are removed.
			_decals.UpdateDecalsMeshes(_decalsMesh);
		}
	}

	void GenerateSplatter(Ray ray, UnitColliders reciever)
    {
		if(reciever == null)
			return;

		RaycastHit hit;
		// Only colliders on the BloodSplatters layer are hit, and the hit must belong to the
		// receiving unit.
		int layerMask = 1 << LayerMask.NameToLayer("BloodSplatters");
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            if(!reciever.IsUnitCollider(hit.collider))
                return;

			// At 50 projectors the oldest is dropped; its owner is not recorded, so it is removed
			// from every unit's list.
			if(_decalProjectors.Count >= 50)
			{	
				SkinnedDecalProjector projector = _decalProjectors[0];
                _decalProjectors.RemoveAt(0);
				
				foreach(KeyValuePair<UnitColliders, List<SkinnedDecalProjector>> pair in _unitProjectors)
				{
					pair.Value.Remove(projector);
				}

				_decalsMesh.RemoveProjector(projector);
			}

            // Get the point that the projector's mesh will be centered to.
			Vector3 center = hit.point;
			
            // If the 'decalProjectorOffset' is not equal to zero, we need to use the
            // projector's direction to calculate a new projector position:
			Vector3 position = center - (decalProjectorOffset * ray.direction.normalized);

			// Use the projector's direction and the skinned mesh's orientation to calculate a proper rotation for the
			// projector (ProjectorRotationUtility).
			Quaternion rotation = ProjectorRotationUtility.ProjectorRotation(ray.direction, Vector3.up);
            // Right-multiplying adds a random 0 to 360 degree turn about the projector's local Y
            // axis, so each splatter is oriented differently.
            rotation = rotation * Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0);//random 0-360
			
			SkinnedMeshRenderer renderer = null;

            if (renderer != null)
			{	
				Mesh mesh = renderer.sharedMesh;
                float t = Time.realtimeSinceStartup;
                if (mesh != null)
				{
					// Each projector is registered in the global list, the decals mesh and the
					// receiver's list, and that list is created on first use.
					SkinnedDecalProjector projector = new SkinnedDecalProjector(position, rotation, decalProjectorScale, cullingAngle, meshOffset, _UVRectangleIndex, _UVRectangleIndex);
					_decalProjectors.Add(projector);
					_decalsMesh.AddProjector(projector);

					List<SkinnedDecalProjector> projectors = null;
					if(!_unitProjectors.TryGetValue(reciever, out projectors))
					{
						projectors = new List<SkinnedDecalProjector>();
						_unitProjectors.Add(reciever, projectors);
					}
					projectors.Add(projector);

					Matrix4x4 worldToLocal = renderer.transform.worldToLocalMatrix;
					Matrix4x4 localToWorld = renderer.transform.localToWorldMatrix;

					// Add the cutted mesh and skinned mesh data to the decals-mesh:
					_decalsMesh.Add(mesh, renderer.bones, renderer.quality, worldToLocal, localToWorld);

					// Cut the decals planes:
					_decalsMeshCutter.CutDecalsPlanes(_decalsMesh);

					// Update the mesh:
					_decalsMesh.OffsetActiveProjectorVertices();

                    // After the mesh is added, the planes cut and the vertices offset, the
                    // rendered decal meshes are refreshed and the UV rectangle advances for the
                    // next splatter.
                    _decals.UpdateDecalsMeshes(_decalsMesh);

					NextUVRectangleIndex();
				}
				Debug.Log("Generate Blood Time: " + ((Time.realtimeSinceStartup - t) * 1000.0f));
            }
        }

    }

	/// <summary>
	/// Finds an existing component when none is registered, or else creates a bare one with no
	/// decalsPrefab, whose generate calls then return at once.
	/// </summary>
	public static SkinnedBloodSplatters Instance()
	{
		if(_instance == null)
		{
			_instance = FindObjectOfType(typeof(SkinnedBloodSplatters)) as SkinnedBloodSplatters;
			if(_instance == null)
			{
				GameObject obj = new GameObject("SkinnedBloodSplatters", typeof(SkinnedBloodSplatters));
				_instance = obj.GetComponent<SkinnedBloodSplatters>();
				Debug.LogWarning("Missing SkinnedBloodSplatters, create empty");
			}
		}
		return _instance;
	}
	#endregion Public Functions
}
