using System.Collections;
using UnityEngine;

/// <summary>
/// A character model: its prefab and what its property XML says.
/// </summary>
public struct ModelDB
{
	public string name;
	public GameObject prefab;
	public Hashtable bonename;
	public Hashtable bobmaryparam;
	public bool t_pose;
	public bool lipsync_jaw_move;
	public bool dont_use_bobmary_engine;
	public bool blend_shape;
	public Hashtable commandAnimations;
	public ArrayList blendShapesIndex;
	public ArrayList blendShapesName;
	public int IndexOfClosedEyesBlendShape;
	public SBlinkData[] blinkNode;
	public SExpressionData[] expressionNode;
}
