/*
 * Keeps a registry of lights made from the "Light" prefab in Resources, held in three parallel
 * lists (name, GameObject, TLight component) that share one index per light. addLight appends to
 * all three and Delete removes the same index from each, so a light's id shifts down when an
 * earlier light is deleted.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// データベース管理用クラス
/// </summary>
public class TLightDB : MonoBehaviour 
{	
	List<string> lname;						//ライト名
	List<GameObject> lightobject;			//ライトオブジェクト名
	List<TLight> lightinstance;				//ライトインスタンス
	int numlight;							//ライト数
	
	GameObject prefablight =null;			//プレハブ
	
	private string _layername="Default";		
	
	void Awake()
	{	
		initialize();
	}

	/// <summary>
	/// ライトを全て削除して、初期化
	/// </summary>
	public void initialize()
	{
		prefablight = (GameObject)Resources.Load("Light");
		lname= new List<string>();
		lightobject = new List < GameObject>();
		lightinstance= new List<TLight>();
	}

	/// <summary>
	/// ライトを全て削除
	/// </summary>
	public void deleteAllLights()
	{	
		// Clearing also resets the scene's ambient light to a fixed dark grey (0.2, 0.2, 0.2).
		RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1.0f); 
		foreach(GameObject  tlobj in lightobject){
			UnityEngine.Object.Destroy(tlobj);
		}
		lightobject.Clear();
		lightinstance.Clear();
		lname.Clear();
		numlight=0;
	}

	/// <summary>
	/// ライトを削除する。
	/// </summary>
	public void Delete(string name)
	{		
		int pos=lname.IndexOf(name);
		if( pos!= -1){		
			UnityEngine.Object.Destroy(lightobject[pos]);
			lightinstance[pos]=null;
			lname.RemoveAt(pos);
			lightinstance.RemoveAt(pos);
			lightobject.RemoveAt(pos);
			numlight--;
		}	
	}
	
	
	/// <summary>
	/// 名称から該当するライトクラスを返す
	/// </summary>
	public TLight getLightByname(string tname)
	{
		for(int i=0;i<numlight;i++){
			if(lname[i]==tname){
				return 	lightinstance[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// IDから該当するライトクラスを返す
	/// </summary>
	public TLight getLightByid(int id) 
	{
		// id must lie in 0..count-1, otherwise the list indexer throws.
		return 	lightinstance[id];
	}

	/// <summary>
	/// 新規にライトを作成
	/// </summary>
	public void addLight(string tname)
	{
		lname.Add(tname);
		lightobject.Add(UnityEngine.Object.Instantiate(prefablight) as GameObject);
		// numlight still equals the old count here, so it indexes the entry just appended.
		lightinstance.Add( lightobject[numlight].GetComponent<TLight>());
		lightinstance[numlight].initialize(tname);	
		// The layer is set only when layer 0 is not named _layername; SetLayerName affects only
		// lights added afterwards.
		if(LayerMask.LayerToName(0)!=_layername){
			int _LayerNumber=LayerMask.NameToLayer(_layername);
			lightobject[numlight].layer =_LayerNumber;
		}
		numlight++;
	}
	public void SetLayerName(string layername){
		_layername=layername;
	}
} 
