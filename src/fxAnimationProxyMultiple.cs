/*
 * Writes the public param field into a named float on the materials of all renderers in this
 * object and its children every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class fxAnimationProxyMultiple : MonoBehaviour 
{
	[SerializeField]string paramName;
	List<Renderer> ListOfRenderer;

	public float param = 0.0f;
	Material m;
	// Use this for initialization
	void Start () 
	{
		ListOfRenderer = new List<Renderer>();
		GetComponentsInChildren<Renderer>(ListOfRenderer);
	}

	// Update is called once per frame
	void Update () 
	{
		// When no renderers were found, the search runs again each frame until some appear.
		if(ListOfRenderer.Count == 0)
		{
			GetComponentsInChildren<Renderer>(ListOfRenderer);
		}
		foreach(Renderer r in ListOfRenderer)
		{
			m = r.material;
			if(m!=null)
			{
				m.SetFloat(paramName, param);
			}
		}
	}
}
