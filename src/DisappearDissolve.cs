/*
 * Drives the dissolve shader's _ProgressTime from 0 to 1 over disappearTime, and carries colour,
 * specular and rim settings over from each old material when preparing its copy.
 */
using UnityEngine;

public class DisappearDissolve : Disappear
{
	public Shader fallbackShader;
	public bool shaderSupportSpecAndRim = true;

	protected override void OnAwake ()
	{

	}

	protected override void OnUpdate ()
	{
        float t = _timer / disappearTime;

		foreach(Material material in _materials)
			material.SetFloat("_ProgressTime", t);	
	}

	protected override void OnSetupNewMaterial (Material oldMaterila, Material newMaterial)
	{
		// With this off, copies keep only the texture settings.
		if(!shaderSupportSpecAndRim)
			return;
		
		// An old material with _RimColor keeps the dissolve shader; one without it gets
		// fallbackShader with only _Color copied and black specular, and with no fallbackShader
		// nothing more is copied.
		if(oldMaterila.HasProperty("_RimColor"))
		{
			if(oldMaterila.HasProperty("_Color"))
			{
				newMaterial.SetColor("_Color", oldMaterila.GetColor("_Color"));
			}		

			if(oldMaterila.HasProperty("_SpecColor"))
			{
				newMaterial.SetColor("_SpecColor", oldMaterila.GetColor("_SpecColor"));
				newMaterial.SetFloat("_Shininess", oldMaterila.GetFloat("_Shininess"));
			}

			if(oldMaterila.HasProperty("_RimColor"))
			{
				newMaterial.SetColor("_RimColor", oldMaterila.GetColor("_RimColor"));
				newMaterial.SetFloat("_RimPower", oldMaterila.GetFloat("_RimPower"));
			}

		}
		else if(fallbackShader != null)
		{
            // Fallback: Old hack
            newMaterial.shader = fallbackShader;			
			if(oldMaterila.HasProperty("_Color"))
			{
				newMaterial.SetColor("_Color", oldMaterila.GetColor("_Color"));
			}					
			newMaterial.SetColor("_SpecColor", Color.black);	
		}
	}
}
