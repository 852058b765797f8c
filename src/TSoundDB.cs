/*
 * Keeps the list of TSound players. Each player is added as a component on one hidden
 * TSoundGenerator object and owns its own audio GameObject. CreateNewAudio first destroys any
 * player with the same name, then adds a new one with the current layer name. Search, Delete and
 * Reset find or destroy players by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class TSoundDB : MonoBehaviour {

	private GameObject TSoundGenerator;

	public List<TSound> AudioServer;

	/* For Layer Name */
	private string _layername="Default";
	
	/// <summary>
	/// The list is created in Start, so it is still null before this runs; Reset checks for that
	/// case.
	/// </summary>
	void Start () {
	 initialize();
	}
	
	void Update () {
	
	}
	
	private void initialize(){
		AudioServer = new List<TSound>();
		TSoundGenerator = new GameObject("TSoundGenerator");
		TSoundGenerator.hideFlags = HideFlags.HideInHierarchy;
	}
	
	public  void CreateNewAudio(string Name,string FileName){
		CheckDuplicatedName(Name);
		TSound tmp = TSoundGenerator.AddComponent<TSound>().Initialize(Name,FileName,_layername);
		AudioServer.Add(tmp);
	}
	
	public TSound Search(string Name){
		for(int i = 0 ; i < AudioServer.Count ;i++ ){
			if(AudioServer[i].Name == Name){
				return AudioServer[i];
			}
		}
		return null;
	}
	
	private void CheckDuplicatedName(string Name){
		for(int i = 0 ; i < AudioServer.Count ; i++){
			if(AudioServer[i].Name == Name){
				// The audio GameObject is destroyed separately because Initialize creates it
				// unparented, outside the player's object.
				DestroyImmediate(AudioServer[i].AudioObject);
				DestroyImmediate(AudioServer[i]);
				AudioServer.RemoveAt(i);
			}
		}
	}
	
	public void Reset(){
		if(AudioServer == null)return;
		foreach(TSound obj in AudioServer){
			obj.Stop();
			DestroyImmediate(obj.AudioObject);
			DestroyImmediate(obj);
		}
		AudioServer.Clear();
	}
	
	public void Delete(string name){
		
		for(int i = 0 ; i < AudioServer.Count ; i++){
			if(AudioServer[i].Name == name){
				AudioServer[i].Stop();
				DestroyImmediate(AudioServer[i].AudioObject);
				DestroyImmediate(AudioServer[i]);
				AudioServer.RemoveAt(i);
			}
		}
	}
	
	//-------------------------
	// Set layer name 
	//-------------------------	
	public void SetLayerName(string layername){
		_layername = layername;
	}
} // End of file
