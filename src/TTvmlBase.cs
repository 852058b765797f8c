/*
 * Base component whose Awake adds a TFrameRate and stores the object named "tvml" and its
 * tvmlengine in static fields shared by every subclass.
 */
using UnityEngine;

public class TTvmlBase : MonoBehaviour
{
	protected static GameObject TvmlEngineObject;
	protected static tvmlengine TvmlEngine;
	protected static string TvmlEngineObjectName	= "tvml";
	protected static TFrameRate FrameRate;

	protected virtual void Awake() {
		FrameRate = this.gameObject.AddComponent<TFrameRate>();
		TvmlEngineObject	= GameObject.Find( TvmlEngineObjectName );
		TvmlEngine			= TvmlEngineObject.GetComponent<tvmlengine>();
	}
}
