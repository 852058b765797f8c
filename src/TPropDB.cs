/*
 * Keeps a registry of props spawned from the "Prop" resource prefab. They sit in three parallel
 * lists (names, objects and TProp components) that share one index, with numprop as their count.
 * addProp appends to all three and applies the stored layer name. Delete and deleteAllProps shrink
 * all three together so the indexes stay aligned.
 */
using UnityEngine;
using System.Collections.Generic;

public class TPropDB : MonoBehaviour {
	private GameObject prefabprop;

	private List<string> pname;
	private List<GameObject> propobject;
	private List<TProp> propinstance;
	/// <summary>
	/// Must equal the list length, since the lookups loop up to it rather than to the list count.
	/// </summary>
	[HideInInspector]public int numprop;

	/* For Layer Name */
	private string _layername="Default";

	
	//----------------
	// Initialize
	//----------------
	void Awake () {

		initialize();

	}

	public void initialize(){
		try{
			prefabprop = (GameObject) Resources.Load("Prop", typeof(GameObject));
			pname= new List<string>();
			propobject = new List<GameObject>();
			propinstance = new List<TProp>();
		}
		catch{
			TError.Log(gameObject,"Error:GameObject Prop prefab could not load");
		}
	}

	//--------------------
	//All Props Delete 
	//--------------------
	public void deleteAllProps(){
		foreach(GameObject Prop in propobject){
			if(Prop!=null){ Destroy(Prop);}
			
		}

		propobject.Clear();
		propinstance.Clear();
		pname.Clear();
		numprop=0;		
	}

	public void Delete(string name){
		int num = pname.IndexOf(name);
		if (num != -1)
		{
		Destroy( propobject[num] );
		// The lists are trimmed right after, so every later entry shifts down by one; an id used
		// with getPropByid before this call may now point at a different prop.
		propobject[num]=null;
		propinstance[num]=null;
		pname[num]=null;

		
		propobject.RemoveAt(num);
		propinstance.RemoveAt(num);
		pname.RemoveAt(num);
		
		numprop--;
		}
	}
	//--------------------
	//Search Prop by name 
	//--------------------
	public TProp getPropByname(string tname){
		for(int i=0; i<numprop; i++){
			if(pname[i]==tname){
				// A matching name whose prop fails checkAvailability gives null, the same as an
				// unknown name.
				if(!propinstance[i].checkAvailability()) return null;
				return propinstance[i];
			}
		}
		return null;
	}
	//--------------------
	//Search Prop by id 
	//--------------------
	public TProp getPropByid(int id){
		if(!propinstance[id].checkAvailability()) return null;
		return propinstance[id];
	}
	
	//-------------------
	//Add Prop 
	//-------------------
	public void addProp(string tname){
		
		pname.Add(tname);
		propobject.Add(Instantiate(prefabprop) as GameObject);        
		// numprop still holds the old count here, so it indexes the entry appended just above.
		propinstance.Add(propobject[numprop].GetComponent<TProp>());
		propinstance[numprop].initialize(tname);
			
		//-----for layer process----//
		if(LayerMask.LayerToName(0) != _layername){
		 	int newLayer =  LayerMask.NameToLayer(_layername);
		       	propobject[numprop].gameObject.layer= newLayer;
	        } 
		propinstance[numprop].SetLayerName(_layername);
		//------------------------//
		
		numprop=numprop+1;
	
	}

	//-------------------------
	// Set layer name 
	//-------------------------	
	public void SetLayerName(string layername){
		_layername = layername;
	}
	
} // End of file
