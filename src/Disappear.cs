/*
 * Makes an object vanish by swapping its renderers' materials for per-slot copies of
 * disappearMaterial, which subclasses animate each frame from _timer over disappearTime. Restore
 * puts the recorded shared materials back. StartDisappear and Restore alternate, guarded by
 * _canRestore, and the copies are destroyed on each swap and on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Disappear : MonoBehaviour
{
	public float disappearTime = 1;
	public Material disappearMaterial;

	protected List<Renderer> _renderers 		= null;
	protected List<Material> _materials 		= null;
	private List<Material> _originalMaterials 	= null;
	
	protected float _timer 						= 0f;  
	private bool 	_canRestore					= false;  
	private Animator _meshAnimator 				= null;
	private Transform _root 						= null;

	abstract protected void OnAwake();
	abstract protected void OnUpdate();
	abstract protected void OnSetupNewMaterial(Material oldMaterila, Material newMaterial);

	// Use this for initialization
	void Awake () 
	{
		// Idle until StartDisappear; the renderer grab here skips inactive and particle renderers.
		enabled = false;
		_meshAnimator = transform.GetComponentInChildren<Animator>();
		if(_meshAnimator == null)
			_root = transform;
		GrabRenderers();
		OnAwake();
	}

	// Update is called once per frame
	void Update () 
	{
		_timer += Time.deltaTime;
		OnUpdate();

		// OnUpdate still runs on the frame where _timer first passes disappearTime, so subclasses
		// see a ratio slightly above 1 once.
		if(_timer > disappearTime)
			enabled = false;
	}

	void OnDestroy()
	{
		DestroyMaterials();
	}

	public void StartDisappear()
	{
		// Does nothing without renderers or while already disappeared; Restore must run before it
		// can start again.
		if(_renderers == null || _canRestore)
			return;

		// Re-gathers renderers, now including particle renderers but switching them off, and
		// re-records their shared materials for Restore.
		GrabRenderers(true);
		DestroyMaterials();
	
		_materials.Clear();
		for(int i = 0; i < _renderers.Count; ++i)
		{
			Renderer renderer = _renderers[i];
			if(!renderer.gameObject.activeSelf)
				continue;

            Material[] currentMaterials = new Material[renderer.materials.Length];
            for (int j = 0; j < currentMaterials.Length; ++j)
            {
                // Each slot gets its own copy of disappearMaterial carrying the old texture,
                // offset and scale before the subclass adjusts it.
                currentMaterials[j] = Instantiate(disappearMaterial);
                currentMaterials[j].mainTexture = renderer.materials[j].mainTexture;
                currentMaterials[j].mainTextureOffset = renderer.materials[j].mainTextureOffset;
                currentMaterials[j].mainTextureScale = renderer.materials[j].mainTextureScale;

                OnSetupNewMaterial(renderer.materials[j], currentMaterials[j]);

            }
            renderer.materials = currentMaterials;
            _materials.AddRange(renderer.materials);
		}

		_timer = 0f;
		_canRestore = true;
		enabled = true;
	}

	public virtual void StartDisappearByIndex(int meshIndex)
	{
	}

	public void Restore()
	{
		if(_renderers == null || !_canRestore)
			return;

		DestroyMaterials();

		// _originalMaterials is flat in renderer order, so each renderer consumes as many entries
		// as it currently has slots.
		int index = 0;
		for(int i = 0; i < _renderers.Count; ++i)
		{
			Renderer renderer = _renderers[i];
			Material[] currentMaterials = new Material[renderer.materials.Length];
			for(int j = 0; j < currentMaterials.Length; ++j)
			{
				currentMaterials[j] = _originalMaterials[index++];
			}
			
			renderer.materials = currentMaterials;
		}

		_canRestore = false;
		enabled = false;
		// Reactivates the animator's object, or the root when no animator was found.
		if(_meshAnimator != null)
            _meshAnimator.gameObject.SetActive(true);
        else if(_root != null)
            _root.gameObject.SetActive(true);
    }

	public virtual void RestoreByIndex(int meshIndex)
	{
	}

	private void GrabRenderers(bool turnOffParticles = false)
	{
		if(_meshAnimator == null && _root == null)
			return;
		// Renderers come from everything under the first child Animator, or only from this object
		// when there is none.
		Renderer[] renderers = (_meshAnimator != null) ? _meshAnimator.transform.GetComponentsInChildren<Renderer>() : _root.GetComponents<Renderer>();

		if(renderers != null && renderers.Length > 0)
		{
			_renderers = new List<Renderer>();
			_originalMaterials = new List<Material>();
			foreach(Renderer r in renderers)
			{
				if(!r.gameObject.activeSelf || (!turnOffParticles && r.GetComponent<ParticleSystem>() != null))
					continue;

				if(turnOffParticles && r.GetComponent<ParticleSystem>() != null)
				{
					r.enabled = false;
				}
				_renderers.Add(r);
				_originalMaterials.AddRange(r.sharedMaterials);
			}

			_materials = new List<Material>();
		}
	}

	private void DestroyMaterials()
	{
		if(_materials == null)
			return;

		foreach(Material material in _materials)
		{
			Destroy(material);
		}
		_materials.Clear();
	}
}
