/*
 * Fades the copied materials' colour from opaque white to transparent linearly; halfway through
 * disappearTime the alpha is 0.5.
 */
using UnityEngine;

public class DisappearAlpha : Disappear
{
	private Color _color;

	protected override void OnAwake ()
	{
		_color = new Color(1,1,1,1);
	}

	protected override void OnUpdate ()
	{
		_color.a = 1f - _timer / disappearTime;
		
		foreach(Material material in _materials)
			material.color = _color;
	}

	protected override void OnSetupNewMaterial (Material oldMaterila, Material newMaterial)
	{

	}
}
