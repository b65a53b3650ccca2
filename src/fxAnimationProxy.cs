/*
 * Copies the public param field into a named float on one or more materials every frame. With
 * Recursive set, the renderers in this object and its children are collected once at Start;
 * otherwise only this object's own material is used.
 */
using System.Collections.Generic;
using UnityEngine;
				
public class fxAnimationProxy : MonoBehaviour 
{
	[SerializeField]string paramName;
	public float param = 0.0f;
	
	[SerializeField]bool Recursive = false;
	
	Material m;
	
	List<Renderer> ListOfRenderer;
	// Use this for initialization
	void Start () 
	{
		if(Recursive == true)
		{
			ListOfRenderer = new List<Renderer>();
			GetComponentsInChildren<Renderer>(ListOfRenderer);
		}
		else
		{
			m = GetComponent<Renderer>().material;
		}
	}
	
	void setParam(Material m)
	{
		if(m!=null)
		{
			m.SetFloat(paramName, param);
		}
	}
	
	void Update () 
	{
		if(Recursive == true)
		{
			foreach(Renderer r in ListOfRenderer)
			{
				// Renderer.material returns this renderer's own material instance, so the value
				// does not change a shared material asset.
				m = r.material;
				setParam(m);
			}
		}
		else
		{
			setParam(m);
		}
	}
}
