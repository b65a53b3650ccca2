/*
 * Gathers all child renderers on the first request and returns that same cached array after that.
 */
using UnityEngine;

public class CameraHideGroup : MonoBehaviour
{
	Renderer[] _cachedChildren;

	public Renderer[] GetChildren() 
	{ 
		if (_cachedChildren == null)
			_cachedChildren = GetComponentsInChildren<Renderer>();

		return _cachedChildren;
	} 
}
