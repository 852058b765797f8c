/*
 * Keeps a registry of background sets spawned from the "Set" resource prefab. They sit in three
 * parallel lists (names, objects and TSet components) that share one index, with numset as their
 * count. addSet makes the first set added active and every later one inactive, and passes the
 * stored layer name along. Lookups go by name, by index or by the isActive flag, and deleteAllSets
 * destroys every object and resets the count to zero.
 */
using UnityEngine;
using System.Collections.Generic;


public class TSetDB : MonoBehaviour {

	private GameObject prefabset;
	private List<string> sname;
	private List<GameObject> setobject;
	private List<TSet> setinstance;
	[HideInInspector]public int numset;

	/* For Layer Name */
	private string _layername="Default";

	//---- initialize ----/
	void Awake (){
		initialize();
	}

	public void initialize(){
		
		prefabset = (GameObject) Resources.Load("Set");
		
		sname= new List<string>();
		setobject = new List<GameObject>();
		setinstance = new List<TSet>();
		
	}

	//--------------------
	//All Sets Delete 
	//--------------------
	public void deleteAllSets(){
		
		foreach(GameObject Set in setobject){
			Destroy(Set);
		}
		
		setobject.Clear();
		setinstance.Clear();
		sname.Clear();
		numset=0;
	}

	//--------------------
	//Search Set by name 
	//--------------------

	public TSet getSetByname(string tname){

		for(int i=0; i<numset; i++){
			if(sname[i]==tname){
				return setinstance[i];
			}
		}

		return null;
	}

	//--------------------
	//Search Set by id 
	//--------------------
	public TSet getSetByid(int id){


		try{
			// An out-of-range id returns null instead of throwing.
			return setinstance[id];	
		}catch{
			return null;
		}

	}

	//--------------------
	//Search Active Set 
	//--------------------
	public TSet getActiveSet(){
		
		
		// Returns the first active set in insertion order, or null when none is active.
		for(int i=0; i<numset; i++){
			if(setinstance[i].isActive){
				return setinstance[i];
			}
		}
		
		return null;
	}
	
	//-------------------
	//Add Set 
	//-------------------
	public void addSet(string tname){

		sname.Add(tname);
		setobject.Add(Instantiate(prefabset) as GameObject);
		setinstance.Add(setobject[numset].GetComponent<TSet>());
		setinstance[numset].initialize(tname);
		
		// Only the first set added after a reset starts active; for example, adding A and then B
		// leaves A active and B inactive.
		if(numset==0){
			setinstance[numset].isActive=true;
		}else{
			setinstance[numset].isActive=false;
		}

		//-----for layer process----//
		if(LayerMask.LayerToName(0) != _layername){
			setinstance[numset].SetLayerName(_layername);
	        } 
		//------------------------//

		numset=numset+1;
	}


	//-------------------------
	// Set layer name 
	//-------------------------	
	public void SetLayerName(string layername){
		_layername = layername;
	}
} // End of file 
