using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// カメラのデータベース管理クラス
/// </summary>
public class TCameraDB : MonoBehaviour
{
	/// <summary>
	/// Parallel lists, as in TLightDB: index i of each refers to the same camera.
	/// </summary>
	List<string> cname;
	List<GameObject> cameraobject;
	List<TCamera> camerainstance;
	public int numcam;

	TCamera activeCamera = null;
	private string _layername = "Default";

	/// <summary>
	/// The player's viewport, as fractions of the screen. Setting CameraRectIsChanged applies it to
	/// every camera at once; it stays set to the end of the frame, so the captions' Update sees it.
	/// </summary>
	public float X = 0.0f;
	public float Y = 0.0f;
	public float Width = 1.0f;
	public float Height = 1.0f;
	bool rectIsChanged;
	public bool CameraRectIsChanged
	{
		get { return rectIsChanged; }
		set {
			rectIsChanged = value;
			if (value) {
				foreach (GameObject cobj in cameraobject) {
					cobj.GetComponent<Camera>().rect = new Rect(X, Y, Width, Height);
				}
				StartCoroutine(ClearRectIsChanged());
			}
		}
	}

	void Awake()
	{
		initialize();
	}

	public void initialize()
	{
		cname = new List<string>();
		cameraobject = new List<GameObject>();
		camerainstance = new List<TCamera>();
		numcam = 0;
		activeCamera = null;
	}

	IEnumerator ClearRectIsChanged()
	{
		yield return new WaitForEndOfFrame();
		rectIsChanged = false;
	}

	public void deleteAllCameras()
	{
		foreach (GameObject cobj in cameraobject) {
			Destroy(cobj);
		}
		cameraobject.Clear();
		camerainstance.Clear();
		cname.Clear();
		numcam = 0;
		activeCamera = null;
	}

	public void Delete(string name)
	{
		int pos = cname.IndexOf(name);
		if (pos != -1) {
			if (activeCamera == camerainstance[pos]) {
				activeCamera = null;
			}
			Destroy(cameraobject[pos]);
			cname.RemoveAt(pos);
			camerainstance.RemoveAt(pos);
			cameraobject.RemoveAt(pos);
			numcam--;
		}
	}

	public TCamera getCameraByname(string tname)
	{
		int pos = cname.IndexOf(tname);
		return (pos != -1) ? camerainstance[pos] : null;
	}

	public TCamera getCameraByid(int id)
	{
		return camerainstance[id];
	}

	public TCamera getActiveCamera()
	{
		return activeCamera;
	}

	/// <summary>
	/// A new camera is off, unless it is the first, which becomes the active camera.
	/// </summary>
	public void addCamera(string tname)
	{
		GameObject cobj = new GameObject(tname);
		Camera cam = cobj.AddComponent<Camera>();
		cam.rect = new Rect(X, Y, Width, Height);
		TCamera tcam = cobj.AddComponent<TCamera>();
		if (LayerMask.LayerToName(0) != _layername) {
			cobj.layer = LayerMask.NameToLayer(_layername);
		}
		cname.Add(tname);
		cameraobject.Add(cobj);
		camerainstance.Add(tcam);
		numcam++;
		cam.enabled = (activeCamera == null);
		if (activeCamera == null) {
			activeCamera = tcam;
		}
	}

	/// <summary>
	/// Makes the named camera the only one on. In skip mode every camera stays off until
	/// activateCamera.
	/// </summary>
	public void switchCamera(string tname, bool skip)
	{
		TCamera tcam = getCameraByname(tname);
		if (tcam == null) {
			return;
		}
		activeCamera = tcam;
		foreach (GameObject cobj in cameraobject) {
			cobj.GetComponent<Camera>().enabled = false;
		}
		if (!skip) {
			activateCamera();
		}
	}

	public void activateCamera()
	{
		if (activeCamera != null) {
			activeCamera.GetComponent<Camera>().enabled = true;
		}
	}

	public void SetLayerName(string layername)
	{
		_layername = layername;
	}
}
