/*
 * Swaps each skinned mesh between its own material and a copy without the metallic gloss map,
 * instead of switching its GameObject on or off. The choice follows the availability flag for the
 * current quality level.
 */
using UnityEngine;

public class QualityReflectionsMaterial : QualityDependedObject {

    public enum Type
    {
        Reflections
    }

	private SkinnedMeshRenderer[] _meshRenderers;
	private Material[] _reflectionsMaterials;
	private Material[] _noReflectionsMaterials;

	/// <summary>
	/// Runs only in play mode; a level index past the end of the flags counts as no reflections.
	/// </summary>
	public override void OnQualityLevelChange()
	{
		if (!Quality.IsExists() || !Application.isPlaying)
			return;

		if (!InitMeshRenderers())
			return;

		int qual = QualitySettings.GetQualityLevel();
		bool reflection = qual < availabilityFlags.Length && availabilityFlags[qual];
		for (int i = 0; i < _meshRenderers.Length; i++)
		{
			_meshRenderers[i].material = reflection ? _reflectionsMaterials[i] : _noReflectionsMaterials[i];
		}
	}

	/// <summary>
	/// Built once, on the first call, so renderers added later are not included. Reading .material
	/// gives each renderer its own instance. Where the shader has the Standard-shader metallic
	/// gloss property, the copy has that texture and keyword removed.
	/// </summary>
	private bool InitMeshRenderers()
	{
		if (_meshRenderers != null)
			return true;
		_meshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		if (_meshRenderers == null || _meshRenderers.Length == 0)
			return false;
		_reflectionsMaterials = new Material[_meshRenderers.Length];
		_noReflectionsMaterials = new Material[_meshRenderers.Length];
		for (int i = 0; i < _meshRenderers.Length; i++)
		{
			_reflectionsMaterials[i] = _meshRenderers[i].material;
			_noReflectionsMaterials[i] = new Material(_reflectionsMaterials[i]);
			if (_noReflectionsMaterials[i].HasProperty("_MetallicGlossMap"))
			{
				_noReflectionsMaterials[i].SetTexture("_MetallicGlossMap", null);
				_noReflectionsMaterials[i].DisableKeyword("_METALLICGLOSSMAP");
			}
		}
		return true;
	}



}
