/*
 * Every frame, copies param into the named float property on the material of each renderer that
 * was found under this object when Start ran.
 */
using UnityEngine;
using System.Collections.Generic;

	
public class fxAnimationProxyMultipleRange : MonoBehaviour {
	[SerializeField]
	private string paramName;
	private List<Renderer> ListOfRenderer;
	public float param=0f;
	private Material m=null;
	// Use this for initialization
	void Start () {
		ListOfRenderer=new List<Renderer>();
		this.GetComponentsInChildren(ListOfRenderer);
	}
	
	// Update is called once per frame
	void Update () {
		foreach(Renderer r in ListOfRenderer){
		   // Reading material gives each renderer its own instance to set.
		   m = r.material;
		   if(m!=null) m.SetFloat(paramName, param );
		}
	}
}
