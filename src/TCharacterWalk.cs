/*
 * Moves the character's parent transform and poses the leg, hip, chest, shoulder and head joints
 * in mandata for walking, stepping, stopping, sitting, standing and jumping. Walk and Step set the
 * gait and call StartWalk. UpdateWalk then advances walkU by one unit per step time, plants each
 * swung foot at a WalkPoint, and lets PoseWalk place the body, the swinging foot, the hip bob and
 * the arm swing until EndWalk. Sit and Stand blend hipOffset through PoseSit, and Jump runs
 * PoseJump over a 0..1 time. Every leg pose goes through SetLegs and Leg, which reach with leg
 * lengths read from bobmaryparam.
 */
using UnityEngine;

/// <summary>
/// Locomotion: walk, step, stop, sit, stand and jump. The parent object carries the character; the
/// legs reach from the hips to the feet, which stay where they were put down.
/// </summary>
public partial class TCharacter
{
	const float STEPTIME = 0.5f;
	const float SITTIME = 1.0f;
	const float JUMPTIME = 1.0f;
	const float RAD2DEG = 180.0f / Mathf.PI;

	Vector3 walkFrom, walkTo;
	int walkN, walkK, walkLead;
	float walkU, walkTime, walkFromRy, walkToRy;
	string walkType;
	float gaitRaise, gaitUpdown, gaitWaist, gaitBody, gaitArm, gaitHead;
	Vector3[] footAt = new Vector3[2];
	Vector3 hipFrom, hipTo, hipOffset;
	float sitU, sitTime;
	Vector3 jumpFrom, jumpTo;
	float jumpU, jumpTime, jumpFromRy, jumpTurn, jumpHeight;

	public void Walk(int step, float speed, float stride, float raise, float updown, float bodyswing, float armswing, float headswing,
		float waistlevel, bool skip, bool rstride, bool rraise, bool rupdown, bool rbodyswing, bool rarmswing, bool rheadswing,
		bool rwaistlevel)
	{
		Transform p = transform.parent;
		// The parent's forward is flattened to the ground, so a tilted parent still walks level;
		// for example stride 0.5 and step 4 give a target 2 units ahead in 4 steps.
		Vector3 f = p.rotation * Vector3.forward;
		f.y = 0;
		float s = rstride ? Own("walk_stride") : stride;
		Gait(raise, updown, bodyswing, armswing, headswing, waistlevel, rraise, rupdown, rbodyswing, rarmswing, rheadswing, rwaistlevel);
		walkStatus = step > 0;
		stepStatus = false;
		StartWalk(p.position + f.normalized * (s * step), step, 0, false, "uniform", speed, skip);
	}

	public void Walk(float x, float y, float z, float speed, float stride, float raise, float updown, float bodyswing, float armswing,
		float headswing, float waistlevel, bool skip, bool rstride, bool rraise, bool rupdown, bool rbodyswing, bool rarmswing,
		bool rheadswing, bool rwaistlevel)
	{
		Vector3 d = new Vector3(x, y, z) - transform.parent.position;
		d.y = 0;
		float s = rstride ? Own("walk_stride") : stride;
		// For example, a distance of 1.3 with stride 0.5 rounds 2.6 to 3 steps; a stride of 0 or
		// less gives one step.
		int n = s > 0 ? System.Math.Max(1, (int)System.Math.Round(d.magnitude / s)) : 1;
		Gait(raise, updown, bodyswing, armswing, headswing, waistlevel, rraise, rupdown, rbodyswing, rarmswing, rheadswing, rwaistlevel);
		// A target within 1 mm leaves walkStatus false, so UpdateWalk never runs the walk.
		walkStatus = d.magnitude > 0.001f;
		stepStatus = false;
		StartWalk(new Vector3(x, y, z), n, 0, true, "uniform", speed, skip);
	}

	public void Step(float x, float y, float z, float speed, float raise, string type, float updown, float bodyswing, float armswing,
		float headswing, float waistlevel, bool skip, bool rraise, bool rupdown, bool rbodyswing, bool rarmswing, bool rheadswing,
		bool rwaistlevel)
	{
		Transform p = transform.parent;
		// The target is taken into the character's frame; a target on the +x side or straight
		// ahead puts foot 0 (the left leg in SetLegs) first.
		Vector3 d = Quaternion.Inverse(p.rotation) * (new Vector3(x, y, z) - p.position);
		Gait(raise, updown, bodyswing, armswing, headswing, waistlevel, rraise, rupdown, rbodyswing, rarmswing, rheadswing, rwaistlevel);
		stepStatus = new Vector3(d.x, 0, d.z).magnitude > 0.001f;
		walkStatus = false;
		StartWalk(new Vector3(x, y, z), 1, d.x >= 0 ? 0 : 1, false, type, speed, skip);
	}

	/// <summary>
	/// The step under way is the last that goes forward; one more brings the feet together.
	/// </summary>
	public void Stop(float speed, bool skip)
	{
		if (!walkStatus && !stepStatus) {
			return;
		}
		// WalkPoint must be read before walkN shrinks, because it divides by walkN. For example,
		// with N 6 and K 2, walkTo becomes the old step-3 point and the walk ends after that step
		// and the closing one.
		if (walkK + 1 < walkN) {
			walkTo = WalkPoint(walkK + 1);
			walkN = walkK + 1;
		}
		// A speed of 0 or less keeps the current step time.
		if (speed > 0) {
			walkTime = STEPTIME / speed;
		}
		stopStatus = true;
		if (skip) {
			EndWalk();
		}
	}

	public void Sit(float speed, float hiplevel, float hipposition, bool skip, bool rhiplevel, bool rhipposition)
	{
		float level = rhiplevel ? Own("sit_hiplevel") : hiplevel;
		float position = rhipposition ? Own("sit_hipposition") : hipposition;
		sitStatus = true;
		// The hip target is relative to the standing hip level, so sitting at hip level 0.3
		// against a standing 0.9 lowers the hips by 0.6.
		StartSit(new Vector3(0, level - Own("initpose_hiplevel"), position), speed, skip);
	}

	public void Stand(float speed, bool skip)
	{
		standStatus = true;
		StartSit(Vector3.zero, speed, skip);
	}

	/// <summary>
	/// Jumps to the point (by it when mode is "relative") along an arc, turning by d and spinning.
	/// </summary>
	public void Jump(float x, float y, float z, float d, float height, float speed, float spin, string mode, bool skip)
	{
		Transform p = transform.parent;
		jumpFrom = p.position;
		jumpTo = mode == "relative" ? jumpFrom + new Vector3(x, y, z) : new Vector3(x, y, z);
		jumpFromRy = p.eulerAngles.y;
		// Each spin adds a full turn: d 90 with spin 1 turns 450 degrees.
		jumpTurn = d + 360.0f * spin;
		jumpHeight = height;
		jumpTime = TMath.Duration(JUMPTIME, speed);
		// In skip mode the pose is drawn at its end, and no frame update follows.
		jumpU = skip ? 1.0f : 0.0f;
		jumpStatus = !skip;
		PoseJump(jumpU);
	}

	float Own(string key)
	{
		// A missing parameter table or key reads as 0.
		object v = model.bobmaryparam == null ? null : model.bobmaryparam[key];
		return v == null ? 0.0f : (float)v;
	}

	// An r... flag is true when the script left the value out (the dispatcher's pis != 0): the character's own stands.
	void Gait(float raise, float updown, float bodyswing, float armswing, float headswing, float waistlevel, bool rraise, bool rupdown,
		bool rbodyswing, bool rarmswing, bool rheadswing, bool rwaistlevel)
	{
		gaitRaise = rraise ? Own("walk_raise") : raise;
		gaitUpdown = rupdown ? Own("walk_updown") : updown;
		gaitBody = rbodyswing ? Own("walk_bodyswing") : bodyswing;
		gaitArm = rarmswing ? Own("walk_armswing") : armswing;
		gaitHead = rheadswing ? Own("walk_headswing") : headswing;
		// The waist level is stored relative to the standing hip level, as a hip offset.
		gaitWaist = (rwaistlevel ? Own("walk_waistlevel") : waistlevel) - Own("initpose_hiplevel");
	}

	void StartWalk(Vector3 to, int n, int lead, bool turn, string type, float speed, bool skip)
	{
		Transform p = transform.parent;
		walkFrom = p.position;
		walkTo = to;
		walkN = n;
		walkK = 0;
		walkU = 0;
		walkLead = lead;
		walkType = type;
		walkTime = TMath.Duration(STEPTIME, speed);
		footAt[0] = footAt[1] = walkFrom;
		walkFromRy = walkToRy = p.eulerAngles.y;
		if (turn) {
			// Atan2(dx, dz) gives the yaw with 0 along +z, which is the way Unity's euler y turns.
			walkToRy = (float)System.Math.Atan2(to.x - walkFrom.x, to.z - walkFrom.z) * RAD2DEG;
		}
		stopStatus = false;
		if (skip && (walkStatus || stepStatus)) {
			EndWalk();
		}
	}

	void StartSit(Vector3 to, float speed, bool skip)
	{
		hipFrom = hipOffset;
		hipTo = to;
		sitTime = TMath.Duration(SITTIME, speed);
		sitU = 0;
		if (skip) {
			sitU = 1;
			PoseSit();
		}
	}

	partial void UpdateWalk()
	{
		if (walkStatus || stepStatus) {
			// walkU counts steps. The loop lets one long frame finish several steps, and it runs
			// through k == n, whose pass is the closing step that brings the feet together at
			// walkTo.
			walkU += Time.deltaTime / walkTime;
			while (walkU >= 1.0f && walkK <= walkN) {
				footAt[(walkK + walkLead) % 2] = WalkPoint(System.Math.Min(walkK + 1, walkN));
				walkK++;
				walkU -= 1.0f;
			}
			if (walkK > walkN) {
				EndWalk();
			} else {
				PoseWalk();
			}
		}
		if (sitStatus || standStatus) {
			sitU += Time.deltaTime / sitTime;
			PoseSit();
		}
		if (jumpStatus) {
			jumpU += Time.deltaTime / jumpTime;
			PoseJump(Mathf.Clamp01(jumpU));
			jumpStatus = jumpU < 1.0f;
		}
	}

	// The body's place after s steps; the feet stand on whole steps, the body half a step behind.
	Vector3 WalkPoint(float s)
	{
		// The body's place moves linearly with s; for example s = walkN gives walkTo.
		return walkFrom + (walkTo - walkFrom) * (s / walkN);
	}

	void PoseWalk()
	{
		int k = walkK, n = walkN, foot = (k + walkLead) % 2;
		// The body moves between half-step points. With n = 3 it goes 0→0.5, 0.5→1.5, 1.5→2.5 and
		// then 2.5→3 on the closing step.
		float b0 = k == 0 ? 0 : k - 0.5f, b1 = k < n ? k + 0.5f : n;
		Vector3 body = WalkPoint(b0 + (b1 - b0) * TMath.Ease(walkType, walkU));
		Transform p = transform.parent;
		p.position = body;
		if (k == 0) {
			// The turn is wrapped into -180..180 and is made only during the first step; for
			// example 350 to 10 gives (-340 % 360 + 540) % 360 - 180 = 20.
			float turn = ((walkToRy - walkFromRy) % 360.0f + 540.0f) % 360.0f - 180.0f;
			Face(walkFromRy + turn * TMath.Ease("humanlike", walkU));
		}
		Quaternion inv = Quaternion.Inverse(p.rotation);
		float sm = TMath.Ease("humanlike", walkU);
		Vector3[] f = new Vector3[2];
		Vector3 swing = footAt[foot] + (WalkPoint(System.Math.Min(k + 1, n)) - footAt[foot]) * sm;
		// The swinging foot lifts by raise·sin(πu), which peaks at mid-step. Both feet are taken
		// relative to the body in the character's frame.
		f[foot] = inv * (swing - body) + Vector3.up * (gaitRaise * Mathf.Sin(Mathf.PI * walkU));
		f[1 - foot] = inv * (footAt[1 - foot] - body);
		// env fades the hip bob and arm swing in over the first step and out over the closing
		// step.
		float env = k == 0 ? sm : k == n ? 1.0f - sm : 1.0f;
		// The bob is 0 at the start and end of a step and gaitUpdown at mid-step.
		float hip = gaitWaist + gaitUpdown * 0.5f * (1.0f - Mathf.Cos(2.0f * Mathf.PI * walkU));
		SetLegs(new Vector3(0, hip * env, 0), f[0], f[1]);
		Swing((foot == 0 ? 1.0f : -1.0f) * (2.0f * sm - 1.0f) * env);
	}

	void EndWalk()
	{
		transform.parent.position = walkTo;
		Face(walkToRy);
		footAt[0] = footAt[1] = walkTo;
		// Zero offsets give the straight standing legs.
		SetLegs(Vector3.zero, Vector3.zero, Vector3.zero);
		Swing(0);
		walkStatus = stepStatus = stopStatus = false;
	}

	void PoseSit()
	{
		// hipOffset keeps the reached value, so a later Sit or Stand starts from where the hips
		// are.
		hipOffset = hipFrom + (hipTo - hipFrom) * TMath.Ease("humanlike", sitU);
		SetLegs(hipOffset, Vector3.zero, Vector3.zero);
		if (sitU >= 1.0f) {
			sitStatus = standStatus = false;
		}
	}

	// Crouch, fly along the arc, crouch on landing.
	void PoseJump(float t)
	{
		// f is the flight fraction. It stays 0 until t 0.2, reaches 1 at t 0.8, and at t 0.5 is
		// 0.5, where the arc height 4·h·0.25 is the full jumpHeight.
		float f = Mathf.Clamp01((t - 0.2f) / 0.6f);
		Vector3 pos = jumpFrom + (jumpTo - jumpFrom) * f;
		pos.y += 4.0f * jumpHeight * f * (1.0f - f);
		transform.parent.position = pos;
		Face(jumpFromRy + jumpTurn * f);
		// The crouch is a sine bump in the take-off window (t < 0.2) and in the landing window (t
		// > 0.8).
		float crouch = t < 0.2f ? Mathf.Sin(Mathf.PI * t / 0.2f) : t > 0.8f ? Mathf.Sin(Mathf.PI * (t - 0.8f) / 0.2f) : 0;
		float legs = Own("length_legUpper") + Own("length_legLower");
		// At most the hips sink by 20% of the full leg length.
		SetLegs(new Vector3(0, -0.2f * legs * crouch, 0), Vector3.zero, Vector3.zero);
	}

	void Face(float ry)
	{
		Transform p = transform.parent;
		Vector3 e = p.eulerAngles;
		p.eulerAngles = new Vector3(e.x, ry, e.z);
	}

	void Swing(float w)
	{
		if (gaitArm != 0) {
			mandata.node[(int)E_NODE.LeftShoulder].rx = gaitArm * w;
			mandata.node[(int)E_NODE.RightShoulder].rx = -gaitArm * w;
		}
		if (gaitBody != 0) {
			mandata.node[(int)E_NODE.Chest].ry = gaitBody * w;
		}
		if (gaitHead != 0) {
			mandata.node[(int)E_NODE.Head].ry = -gaitHead * w;
		}
	}

	/// <summary>
	/// Hips offset from the standing pose, and each foot's offset from where it stands under the hip,
	/// in the character's frame.
	/// </summary>
	void SetLegs(Vector3 hip, Vector3 left, Vector3 right)
	{
		Node h = mandata.node[(int)E_NODE.Hips];
		h.mx = hip.x;
		h.my = hip.y;
		h.mz = hip.z;
		// The hips' rotation is cleared, and the local copy is stored back into the array.
		h.rx = h.ry = h.rz = 0;
		mandata.node[(int)E_NODE.Hips] = h;
		// Each foot is passed relative to the hip offset, because Leg reaches from the hip joint.
		Leg((int)E_NODE.LeftHip, left - hip);
		Leg((int)E_NODE.RightHip, right - hip);
	}

	// Two-bone reach from the hip joint to the ankle: the knee bends forward, the foot kept about flat.
	void Leg(int j, Vector3 v)
	{
		float u = Own("length_legUpper"), l = Own("length_legLower");
		// Without both leg lengths, the leg joints are left as they are.
		if (u <= 0 || l <= 0) {
			return;
		}
		// v becomes the hip-to-ankle vector; in the standing pose the ankle lies u + l below the
		// hip.
		v.y -= u + l;
		// The reach is clamped to what the two bones can span: just above |u - l| and at most full
		// extension.
		float d = Mathf.Clamp(v.magnitude, Mathf.Abs(u - l) + 0.001f, u + l);
		// The knee bend comes from the law of cosines and is 0 when the leg is straight. For
		// example u = l = 0.4 with d = 0.4 gives acos(-0.5), a 120 degree bend.
		float k = Mathf.Acos(Mathf.Clamp((d * d - u * u - l * l) / (2 * u * l), -1, 1));
		float m = u + l * Mathf.Cos(k);
		// c is the sideways hip angle from v.x over the bent leg's length m, and a is the forward
		// hip pitch that points the bent leg along v.
		float c = (float)System.Math.Asin(Mathf.Clamp(v.x / m, -1, 1));
		float wy = -m * Mathf.Cos(c), wz = -l * Mathf.Sin(k);
		float a = (float)System.Math.Atan2(wy * v.z - wz * v.y, wy * v.y + wz * v.z) * RAD2DEG;
		SetJoint(j, a, c * RAD2DEG);
		SetJoint(j + 1, k * RAD2DEG, 0);
		// The ankle takes back the hip and knee pitch and the sideways angle, so hip, knee and
		// ankle sum to 0 and the foot stays about flat.
		SetJoint(j + 2, -a - k * RAD2DEG, -c * RAD2DEG);
	}

	void SetJoint(int j, float rx, float rz)
	{
		mandata.node[j].rx = rx;
		mandata.node[j].ry = 0;
		mandata.node[j].rz = rz;
	}
}
