/*
 * Loads a model GameObject either from Resources or from an asset bundle fetched by URL or local
 * path, and exposes the result and an error flag to a caller that yields on LoadModel. SetPath
 * must run first: it normalizes the path and type through TFilePath and records the model name and
 * whether the model is animatable. LoadModel_core starts one loader coroutine without waiting on
 * it, then polls each frame until that loader has set m_gameObject or loadmodelerror. Animatable
 * models are returned as the loaded asset itself, while static ones are instantiated into the
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(TFilePath))]
public class TLoadModels : MonoBehaviour {
	
	TFilePath m_fileScript;
	GameObject m_gameObject;
	string m_modelName;
	WWW m_www;

	string m_filepath;
	TFILE_TYPE	m_filetype;
	E_MODELTYPE m_modeltype;
	
	static ArrayList m_assetNames;

	/// <summary>
	/// 0 while loading or after success, 1 once a load fails; read through CheckLoadmodelerror
	/// after LoadModel has finished.
	/// </summary>
	int loadmodelerror;

	void Awake () {
		m_fileScript = gameObject.AddComponent<TFilePath>();
		m_filetype = TFILE_TYPE.ANOTHER;

		m_assetNames = new ArrayList ();
		loadmodelerror = 0;
	}
	
	public void SetPath (string filepath, TFILE_TYPE filetype, string modelname, E_MODELTYPE modeltype) {
		m_fileScript.FILENAME_PATH (ref filepath, ref filetype);
		
		m_filepath = filepath;
		m_filetype = filetype;
		m_modelName = modelname;
		m_modeltype = modeltype;
	}
	
	public void GetPath (ref string filepath) {
		filepath = m_filepath;
	}
	
	public void GetFilePathType (ref TFILE_TYPE filetype) {
		filetype = m_filetype;
	}
	
	public IEnumerator LoadModel () {
		yield return StartCoroutine (LoadModel_core ());
	}
	
	public GameObject GetModel () {
		return m_gameObject;
	}

	public int CheckLoadmodelerror(){
		return loadmodelerror;
	}
		
	IEnumerator LoadModel_core () {
		m_gameObject = null;
		loadmodelerror = 0;
		switch (m_filetype) {
		case TFILE_TYPE.RESOURCE:
			if(m_modeltype== E_MODELTYPE.ANIMATABLE){
				StartCoroutine (LoadModelFromRelativePath (m_filepath));
			}else{
				StartCoroutine (LoadModelFromRelativePath_StaticObj (m_filepath));
			}
			break;
		case TFILE_TYPE.LOCALFILE:
			if(m_modeltype== E_MODELTYPE.ANIMATABLE){
				// For local files and URLs the bundle name gets ".unity3d" appended, so
				// "models/robot" becomes "models/robot.unity3d".
				StartCoroutine (LoadModelFromURL (SetAssetBundleExtension (m_filepath)));	
			}else{
				StartCoroutine (LoadModelFromURL_StaticObj (SetAssetBundleExtension (m_filepath)));	
			}
			break;
		case TFILE_TYPE.URL:
			if(m_modeltype== E_MODELTYPE.ANIMATABLE){
				StartCoroutine (LoadModelFromURL (SetAssetBundleExtension (m_filepath)));
			}else{
				StartCoroutine (LoadModelFromURL_StaticObj (SetAssetBundleExtension (m_filepath)));
			}
			break;
		// With ANOTHER or an unknown type there is nothing to load, which counts as a failure.
		case TFILE_TYPE.ANOTHER:
			loadmodelerror=1;
			yield return null;
			break;
		default:
			loadmodelerror=1;
			yield return null;
			break;
		}
		
		// Waits until the loader has the model or has failed.
		while (m_gameObject == null && loadmodelerror == 0) {
			yield return 0;
		}
	
		yield return null;
	}
	
	string SetStreamingAssetBundlePath (string filepath) {
		m_filetype = TFILE_TYPE.STREAMINGASSET;
		m_filepath = "file:///" + Application.dataPath + "/StreamingAssets/" + filepath;
		return SetAssetBundleExtension (m_filepath);
	}
	
	string SetAssetBundleExtension (string filepath) {
		filepath = filepath + ".unity3d";
		return filepath;
	}
	
	IEnumerator LoadModelFromRelativePath (string filepath) {
		m_gameObject = Resources.Load (filepath, typeof (GameObject)) as GameObject;
		// A Resources miss falls back to a bundle of the same name in StreamingAssets.
		if (m_gameObject == null) {
			filepath = SetStreamingAssetBundlePath (filepath);
			yield return StartCoroutine (LoadModelFromURL (filepath));
		}

		yield return new WaitForEndOfFrame ();
	}
	
	IEnumerator LoadModelFromRelativePath_StaticObj (string filepath) {
		GameObject tempGameObject = Resources.Load (filepath, typeof (GameObject)) as GameObject;
		if (tempGameObject == null) {
			filepath = SetStreamingAssetBundlePath (filepath);
			yield return StartCoroutine (LoadModelFromURL_StaticObj (filepath));
		}else{
			m_gameObject =Instantiate (tempGameObject) as GameObject;
		}
		

		yield return new WaitForEndOfFrame ();
	}
	
	
	IEnumerator LoadModelFromURL (string url) {
		while (!Caching.ready) {
			yield return null;
		}
		
		// The cache is keyed by URL and version 1, so a bundle already cached with that version is
		// reused instead of downloaded again.
		using (WWW www = WWW.LoadFromCacheOrDownload (url, 1)) {
			yield return(www);
			if (www.error != null) {
				loadmodelerror=1;
			} else {

				AssetBundle bundle = www.assetBundle; 

				// m_assetNames holds the models whose bundle is loaded now, until Unload below.
				if (m_assetNames.Contains (m_modelName) == false) {
					// If the name is already listed, m_gameObject stays null and the check after
					// the using block reports a failure.
					m_gameObject=bundle.mainAsset as GameObject;
					m_assetNames.Add (m_modelName);
				}

				// Unload(false) frees the bundle itself but leaves objects already taken from it,
				// so the returned model survives.
				bundle.Unload (false);
				m_assetNames.Remove (m_modelName);
			}
		} 
		// Also reached after a download error, which therefore logs as well as setting the flag.
		if (m_gameObject == null) {
			loadmodelerror=1;
			TError.Log (gameObject,"ERROR: faild loading model from url!");
		}
	}
	
	IEnumerator LoadModelFromURL_StaticObj (string url) {
		while (!Caching.ready) {
			yield return null;
		}
		
		using (WWW www = WWW.LoadFromCacheOrDownload (url, 1)) {
			yield return(www);
			if (www.error != null) {
				loadmodelerror=1;
			} else {

				AssetBundle bundle = www.assetBundle; 

				if (m_assetNames.Contains (m_modelName) == false) {
					// Unlike LoadModelFromURL, the static variant instantiates the main asset into
					// the scene.
					m_gameObject= Instantiate(bundle.mainAsset) as GameObject;
					m_assetNames.Add (m_modelName);
				}
				
				bundle.Unload (false);
				m_assetNames.Remove (m_modelName);
			}
		} 
		if (m_gameObject == null) {
			loadmodelerror=1;
			TError.Log (gameObject, "ERROR: faild loading model from url!");
		}
	}
}
