using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Values of one joint in a named pose: rx, ry, rz, mx, my, mz, and which of them the script gave.
/// </summary>
struct PoseJoint
{
	public int node;
	public float[] value;
	public bool[] given;
	public bool relative;
}

struct PoseStep
{
	public string pose;
	public float speed;
	public string type;
}

/// <summary>
/// Poses, pose sequences and motion capture.
/// </summary>
public partial class TCharacter
{
	const float POSE_DURATION = 1.0f;
	static readonly E_NODE[] mocapNodes = {
		E_NODE.Hips, E_NODE.Chest, E_NODE.LeftCollar, E_NODE.LeftShoulder, E_NODE.LeftElbow, E_NODE.LeftWrist,
		E_NODE.RightCollar, E_NODE.RightShoulder, E_NODE.RightElbow, E_NODE.RightWrist, E_NODE.LeftHip, E_NODE.LeftKnee,
		E_NODE.LeftAnkle, E_NODE.RightHip, E_NODE.RightKnee, E_NODE.RightAnkle, E_NODE.Neck, E_NODE.Head
	};

	Hashtable poses = new Hashtable();		// pose name -> List<PoseJoint>
	Hashtable sequences = new Hashtable();	// sequence name -> List<PoseStep>

	// The running pose: one entry a joint axis, from its start value to its end value.
	List<int> poseNode = new List<int>();
	List<int> poseAxis = new List<int>();
	List<float> poseFrom = new List<float>();
	List<float> poseTo = new List<float>();
	float poseTime, poseDuration;
	string poseType;
	List<PoseStep> sequenceSteps;
	int sequenceIndex;
	float sequenceSpeed;

	TMocap mocapSource;
	int mocapId, mocapFrom, mocapTo;
	ManData mocapData;
	Node[] mocapStart = new Node[50];
	bool[] mocapJoint = new bool[50];
	float mocapTime, mocapPre, mocapReset, mocapPlay, mocapTotal, mocapSpeed, mocapYscale, mocapXzscale, mocapLeg;
	bool mocapYdiff, mocapHold;

	static float GetAxis(Node n, int axis)
	{
		switch (axis) {
		case 0: return n.rx;
		case 1: return n.ry;
		case 2: return n.rz;
		case 3: return n.mx;
		case 4: return n.my;
		default: return n.mz;
		}
	}

	static void SetAxis(ref Node n, int axis, float v)
	{
		switch (axis) {
		case 0: n.rx = v; break;
		case 1: n.ry = v; break;
		case 2: n.rz = v; break;
		case 3: n.mx = v; break;
		case 4: n.my = v; break;
		default: n.mz = v; break;
		}
	}

	/// <summary>
	/// Records the values the script gave (pis 0) for one joint of the pose; relative values are
	/// added to the joint's values when the pose is taken.
	/// </summary>
	public void Definepose(string pose, string joint, float rx, float ry, float rz, float mx, float my, float mz,
		int rxPis, int ryPis, int rzPis, int mxPis, int myPis, int mzPis, bool relative)
	{
		E_NODE node;
		if (!System.Enum.TryParse(joint, out node) || !System.Enum.IsDefined(typeof(E_NODE), node)) {
			TError.Log(gameObject, string.Format("definepose: {0} is not a joint", joint));
			return;
		}
		List<PoseJoint> list = (List<PoseJoint>)poses[pose];
		if (list == null) {
			list = new List<PoseJoint>();
			poses[pose] = list;
		}
		PoseJoint pj;
		pj.node = (int)node;
		pj.value = new float[] { rx, ry, rz, mx, my, mz };
		pj.given = new bool[] { rxPis == 0, ryPis == 0, rzPis == 0, mxPis == 0, myPis == 0, mzPis == 0 };
		pj.relative = relative;
		list.Add(pj);
	}

	public void Definesequencepose(string sequencepose, string pose, float speed, string type)
	{
		List<PoseStep> list = (List<PoseStep>)sequences[sequencepose];
		if (list == null) {
			list = new List<PoseStep>();
			sequences[sequencepose] = list;
		}
		PoseStep step;
		step.pose = pose;
		step.speed = speed > 0 ? speed : 1.0f;
		step.type = type;
		list.Add(step);
	}

	public void Pose(string pose, float speed, string type, bool skip)
	{
		sequenceposeStatus = false;
		poseStatus = StartPose(pose, TMath.Duration(POSE_DURATION, speed), type);
		if (poseStatus && skip) {
			poseTime = poseDuration;
			MovePose();
			poseStatus = false;
		}
	}

	public void Sequencepose(string sequencepose, float speed, bool skip)
	{
		poseStatus = false;
		sequenceSteps = (List<PoseStep>)sequences[sequencepose];
		if (sequenceSteps == null) {
			TError.Log(gameObject, string.Format("sequencepose: no sequence {0}", sequencepose));
			sequenceposeStatus = false;
			return;
		}
		sequenceIndex = -1;
		sequenceSpeed = speed > 0 ? speed : 1.0f;
		sequenceposeStatus = true;
		NextPose();
		while (skip && sequenceposeStatus) {
			poseTime = poseDuration;
			MovePose();
			NextPose();
		}
	}

	/// <summary>
	/// Sets the joint axes the pose names to move from their current values; false when there is no such pose.
	/// </summary>
	bool StartPose(string pose, float duration, string type)
	{
		List<PoseJoint> list = (List<PoseJoint>)poses[pose];
		if (list == null) {
			TError.Log(gameObject, string.Format("pose: no pose {0}", pose));
			return false;
		}
		poseNode.Clear();
		poseAxis.Clear();
		poseFrom.Clear();
		poseTo.Clear();
		foreach (PoseJoint pj in list) {
			for (int axis = 0; axis < 6; axis++) {
				if (!pj.given[axis]) {
					continue;
				}
				float from = GetAxis(mandata.node[pj.node], axis);
				poseNode.Add(pj.node);
				poseAxis.Add(axis);
				poseFrom.Add(from);
				poseTo.Add(pj.relative ? from + pj.value[axis] : pj.value[axis]);
			}
		}
		poseTime = 0;
		poseDuration = duration;
		poseType = type;
		return true;
	}

	/// <summary>
	/// Writes the running pose at poseTime; true when it has reached its end.
	/// </summary>
	bool MovePose()
	{
		float k = poseDuration > 0 ? TMath.Ease(poseType, poseTime / poseDuration) : 1.0f;
		for (int i = 0; i < poseNode.Count; i++) {
			SetAxis(ref mandata.node[poseNode[i]], poseAxis[i], poseFrom[i] + (poseTo[i] - poseFrom[i]) * k);
		}
		return poseTime >= poseDuration;
	}

	void NextPose()
	{
		while (++sequenceIndex < sequenceSteps.Count) {
			PoseStep step = sequenceSteps[sequenceIndex];
			if (StartPose(step.pose, POSE_DURATION / step.speed / sequenceSpeed, step.type)) {
				return;
			}
		}
		sequenceposeStatus = false;
	}

	/// <summary>
	/// Plays frames from to to of the motion onto the joints that TMocap maps, less those in
	/// jointignored. The hips' movement, in leg heights in the motion, is taken in the model's hip
	/// level. Before the motion the pose blends in over preresettime; after it, with stopmode
	/// reset, it goes back to rest over resettime; otherwise the last frame is held.
	/// </summary>
	public void Mocap(TMocap db, string motion, float preresettime, float resettime, string stopmode, float yscale, float xzscale,
		float speed, int repeat, int from, int to, bool ydiff, string jointignored, bool skip)
	{
		mocapStatus = false;
		int id = db.getMocapID(motion);
		if (id == -1 || db.getFrameCount(id) < 1) {
			TError.Log(gameObject, string.Format("mocap: motion {0} is not open", motion));
			return;
		}
		int count = db.getFrameCount(id);
		mocapSource = db;
		mocapId = id;
		mocapFrom = from < 0 ? 0 : from > count - 1 ? count - 1 : from;
		mocapTo = (to <= 0 || to > count - 1) ? count - 1 : to;
		mocapSpeed = speed > 0 ? speed : 1.0f;
		mocapTotal = db.getTotaltime(id, mocapFrom, mocapTo);
		mocapPlay = mocapTotal * (repeat > 1 ? repeat : 1) / mocapSpeed;
		mocapPre = preresettime;
		mocapReset = resettime;
		mocapHold = stopmode != "reset";
		mocapYscale = yscale;
		mocapXzscale = xzscale;
		mocapYdiff = ydiff;
		mocapLeg = (float)model.bobmaryparam["initpose_hiplevel"];
		System.Array.Clear(mocapJoint, 0, mocapJoint.Length);
		foreach (E_NODE n in mocapNodes) {
			mocapJoint[(int)n] = true;
		}
		foreach (string name in (jointignored ?? "").Split(new char[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries)) {
			E_NODE node;
			if (System.Enum.TryParse(name, out node) && System.Enum.IsDefined(typeof(E_NODE), node)) {
				mocapJoint[(int)node] = false;
			} else {
				TError.Log(gameObject, string.Format("mocap: {0} is not a joint", name));
			}
		}
		if (mocapData.node == null) {
			mocapData.node = new Node[50];
		}
		System.Array.Copy(mandata.node, mocapStart, mocapStart.Length);
		mocapTime = skip ? mocapPre + mocapPlay + mocapReset : 0;
		mocapStatus = true;
		MoveMocap();
	}

	void MoveMocap()
	{
		float t = mocapTime - mocapPre;
		float mt = t <= 0 ? 0 : t >= mocapPlay ? mocapTotal : (t * mocapSpeed) % mocapTotal;
		int ret = mocapSource.getMotiondata(mocapId, ref mocapData, mt, mocapFrom, mocapTo + 1, mocapYdiff);
		float y = mocapData.node[(int)E_NODE.Hips].my;
		if (ret == 0 && mocapYdiff) {
			// getMotiondata gives the held frame's height absolute
			y -= ((mocapDb)mocapSource.mocapdb[mocapId]).m_pData[mocapFrom].node[(int)E_NODE.Hips].my;
		}
		float wPre = mocapPre > 0 ? Mathf.Clamp01(mocapTime / mocapPre) : 1.0f;
		float wReset = (mocapHold || t < mocapPlay) ? 0 : mocapReset > 0 ? Mathf.Clamp01((t - mocapPlay) / mocapReset) : 1.0f;
		foreach (E_NODE e in mocapNodes) {
			int i = (int)e;
			if (!mocapJoint[i]) {
				continue;
			}
			Node m = mocapData.node[i];
			if (e == E_NODE.Hips) {
				m.mx = m.mx * mocapLeg * mocapXzscale;
				m.mz = m.mz * mocapLeg * mocapXzscale;
				m.my = (mocapYdiff ? y : y - 1.0f) * mocapLeg * mocapYscale;
			}
			for (int axis = 0; axis < (e == E_NODE.Hips ? 6 : 3); axis++) {
				float s = GetAxis(mocapStart[i], axis);
				float v = s + (GetAxis(m, axis) - s) * wPre;
				SetAxis(ref mandata.node[i], axis, v * (1.0f - wReset));
			}
		}
		if (mocapTime >= mocapPre + mocapPlay + (mocapHold ? 0 : mocapReset)) {
			mocapStatus = false;
		}
	}

	partial void UpdatePose()
	{
		if (poseStatus || sequenceposeStatus) {
			poseTime += Time.deltaTime;
			if (MovePose()) {
				if (sequenceposeStatus) {
					NextPose();
				} else {
					poseStatus = false;
				}
			}
		}
		if (mocapStatus) {
			mocapTime += Time.deltaTime;
			MoveMocap();
		}
	}
}
