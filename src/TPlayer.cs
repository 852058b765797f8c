using System.IO;
using UnityEngine;

/// <summary>
/// The start: on Start it initializes the engine on this object and plays the script file.
/// </summary>
public class TPlayer : MonoBehaviour
{
	public string scriptFile;
	public string dataSearchPath;

	void Start()
	{
		tvmlengine engine = GetComponent<tvmlengine>();
		engine.initialize();
		if (!string.IsNullOrEmpty(dataSearchPath)) {
			engine.setDataSearchPath(dataSearchPath);
		}
		engine.playScript(File.ReadAllText(scriptFile));
	}
}
