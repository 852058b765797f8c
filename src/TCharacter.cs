/*
 * Drives a character model from a pose table indexed by joint slot, and defines the joint slots
 * and pose data it uses. initialize wraps the model in a new parent object, matches each joint
 * named in model.bonename to a bone of the model and records that bone's rest pose. Position,
 * Visible and Update rely on the parent, the renderers and mandata.node it sets, so it must run
 * first. Each Update lets the speech, motion, walk and pose parts fill mandata, then sets every
 * mapped bone from its rest pose. Each motion has an Async flag for a line's wait and a Status
 * flag for whether it runs.
 */
using System.Collections;
using UnityEngine;

public enum E_CHARACTER_MOVE_TYPE
{
	ECMT_SERVO,
	ECMT_UNIFORM,
	ECMT_GRAVITY,
	ECMT_THROW
}

/// <summary>
/// Joint slots. Hips to Head keep the slots that TMocap writes.
/// </summary>
public enum E_NODE
{
	/// <summary>
	/// Each value is an index into bones, restRotation, restPosition and mandata.node; all are
	/// below 50, the length of those arrays, so slots 40 to 49 never receive a bone.
	/// </summary>
	Hips = 0, Spine = 1, Chest = 2,
	LeftCollar = 3, LeftShoulder = 4, LeftElbow = 5, LeftWrist = 6,
	RightCollar = 7, RightShoulder = 8, RightElbow = 9, RightWrist = 10,
	LeftHip = 11, LeftKnee = 12, LeftAnkle = 13, LeftToe = 14,
	RightHip = 15, RightKnee = 16, RightAnkle = 17, RightToe = 18,
	UpperChest = 19, Neck = 20, Head = 21,
	Jaw = 22, LeftEye = 23, RightEye = 24,
	LeftEyelidUpper = 25, LeftEyelidLower = 26, RightEyelidUpper = 27, RightEyelidLower = 28,
	LeftEyebrowInner = 29, LeftEyebrowOuter = 30, RightEyebrowInner = 31, RightEyebrowOuter = 32,
	LipUpper = 33, LipLower = 34, LeftLipCorner = 35, RightLipCorner = 36,
	LeftCheek = 37, RightCheek = 38, Tongue = 39
}

/// <summary>
/// Joints a prop can be attached to.
/// </summary>
public enum E_JOINT
{
	Hips, Chest, Neck, Head,
	LeftShoulder, LeftElbow, LeftWrist,
	RightShoulder, RightElbow, RightWrist,
	LeftHip, LeftKnee, LeftAnkle,
	RightHip, RightKnee, RightAnkle
}

public enum E_BLINK
{
	open,
	close
}

/// <summary>
/// Update adds mx, my and mz to the bone's rest local position and applies rx, ry and rz as Euler
/// degrees after its rest rotation.
/// </summary>
public struct Node
{
	public float mx, my, mz;
	public float rx, ry, rz;
}

public struct ManData
{
	/// <summary>
	/// Fifty entries once initialize has run, one per E_NODE slot, and null before it.
	/// </summary>
	public Node[] node;
	public string name;
}

public struct SBlinkData
{
	public Hashtable bonename;
}

public struct SExpressionData
{
	public Node[] bonename;
}

public struct ManMoveAction
{
	public bool ActIsWaitingForSkpScptOff;
	public string action;
	public float layer;
	public string wrapmode;
	public float speed;
	public float degree;
}

public struct ManMove
{
	public ManMoveAction action;
}

/// <summary>
/// A character on a model instance, made by TCharacterDB.addCharacter.
/// </summary>
public partial class TCharacter : MonoBehaviour
{
	/// <summary>
	/// initialize reads model.bonename, so model must be filled in before initialize is called.
	/// </summary>
	public ModelDB model;
	public SExpressionData[] expressionNode;
	public SBlinkData[] blinkNode;
	public ManData mandata;
	public ManMove manmove;
	/// <summary>
	/// Taken from the model's own TTS component, or added to it, by initialize; delete stops and
	/// closes it.
	/// </summary>
	public TTS tts;

	/// <summary>
	/// The Async flags hold what the matching setXAsync call is given; the Status flags are what
	/// getStatusX returns.
	/// </summary>
	bool talkAsync, gazeAsync, actionAsync, openMouthAsync, turnAsync, tumbleAsync, bowAsync, expressionAsync, talkfileAsync, lookAsync;
	bool walkAsync, stepAsync, stopAsync, sitAsync, standAsync, jumpAsync, poseAsync, sequenceposeAsync, mocapAsync, moveAsync;
	bool talkStatus, gazeStatus, actionStatus, openMouthStatus, turnStatus, tumbleStatus, bowStatus, expressionStatus, talkfileStatus, lookStatus;
	bool walkStatus, stepStatus, stopStatus, sitStatus, standStatus, jumpStatus, poseStatus, sequenceposeStatus, mocapStatus, moveStatus;

	/// <summary>
	/// A slot stays null when the property XML names no bone for it or the model lacks that bone;
	/// Update skips null slots.
	/// </summary>
	Transform[] bones = new Transform[50];
	/// <summary>
	/// Captured once in initialize; every Update rebuilds each bone from these rest values, so
	/// repeated frames with the same mandata never drift.
	/// </summary>
	Quaternion[] restRotation = new Quaternion[50];
	Vector3[] restPosition = new Vector3[50];
	/// <summary>
	/// Collected in initialize, so Visible affects only renderers that existed at that moment.
	/// </summary>
	Renderer[] renderers;

	/// <summary>
	/// Puts the model under a parent object named after the character, maps each joint that the
	/// property XML's Bones name to the model's bone of that name and keeps its rest pose.
	/// </summary>
	public void initialize(string name)
	{
		GameObject parent = new GameObject(name);
		transform.parent = parent.transform;
		// Sized to match bones, so Update can read both arrays with the same slot index.
		mandata.node = new Node[50];
		if (model.bonename != null) {
			foreach (DictionaryEntry entry in model.bonename) {
				E_NODE node;
				// Keys that are not E_NODE names, which are matched case-sensitively, are skipped
				// without a log entry, unlike bones that cannot be found.
				if (!System.Enum.TryParse((string)entry.Key, out node)) {
					continue;
				}
				// The search starts at the model's root, so a root named like the bone also
				// matches.
				Transform bone = FindBone(transform, (string)entry.Value);
				if (bone == null) {
					TError.Log(gameObject, string.Format("{0}: bone {1} of joint {2} is not in the model", name, entry.Value, entry.Key));
					continue;
				}
				bones[(int)node] = bone;
				restRotation[(int)node] = bone.localRotation;
				restPosition[(int)node] = bone.localPosition;
			}
		}
		renderers = GetComponentsInChildren<Renderer>();
		// An existing TTS or AudioSource on the model is kept, and only a missing one is added.
		tts = gameObject.GetComponent<TTS>();
		if (tts == null) {
			tts = gameObject.AddComponent<TTS>();
		}
		if (gameObject.GetComponent<AudioSource>() == null) {
			gameObject.AddComponent<AudioSource>();
		}
	}

	/// <summary>
	/// Depth-first search that tests a node before its children and returns the first match in
	/// child order, or null when no node has that name.
	/// </summary>
	static Transform FindBone(Transform t, string bonename)
	{
		if (t.name == bonename) {
			return t;
		}
		foreach (Transform child in t) {
			Transform found = FindBone(child, bonename);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// The model's bone mapped to a joint; null when the model has none.
	/// </summary>
	public Transform getBone(E_NODE node)
	{
		return bones[(int)node];
	}

	/// <summary>
	/// The motions of each part write mandata; then mandata is applied to the bones, as rotations in
	/// degrees and offsets about the rest pose.
	/// </summary>
	void Update()
	{
		// These run before the bone loop so the bones show the mandata written in this same frame.
		UpdateSpeech();
		UpdateMotion();
		UpdateWalk();
		UpdatePose();
		for (int i = 0; i < bones.Length; i++) {
			if (bones[i] == null) {
				continue;
			}
			Node n = mandata.node[i];
			// For example, a node with rx of 30 turns the bone 30 degrees about its own rest x
			// axis; a node of all zeros leaves the bone in its rest pose.
			bones[i].localRotation = restRotation[i] * Quaternion.Euler(n.rx, n.ry, n.rz);
			bones[i].localPosition = restPosition[i] + new Vector3(n.mx, n.my, n.mz);
		}
	}

	partial void UpdateSpeech();
	partial void UpdateMotion();
	partial void UpdateWalk();
	partial void UpdatePose();

	/// <summary>
	/// Stops any speech before closing TTS; it destroys no objects.
	/// </summary>
	public void delete()
	{
		if (tts != null) {
			tts.stopTTS();
			tts.closeTTS();
		}
	}

	/// <summary>
	/// The Async flags keep their values.
	/// </summary>
	public void clearStatus()
	{
		talkStatus = gazeStatus = actionStatus = openMouthStatus = turnStatus = tumbleStatus = bowStatus = expressionStatus = talkfileStatus = lookStatus = false;
		walkStatus = stepStatus = stopStatus = sitStatus = standStatus = jumpStatus = poseStatus = sequenceposeStatus = mocapStatus = moveStatus = false;
	}

	public void setTalkAsync(bool wait) { talkAsync = wait; }
	public bool getTalkAsync() { return talkAsync; }
	public bool getStatusTalk() { return talkStatus; }
	public void setGazeAsync(bool wait) { gazeAsync = wait; }
	public bool getGazeAsync() { return gazeAsync; }
	public bool getStatusGaze() { return gazeStatus; }
	public void setActionAsync(bool wait) { actionAsync = wait; }
	public bool getActionAsync() { return actionAsync; }
	public bool getStatusAction() { return actionStatus; }
	public void setOpenMouthAsync(bool wait) { openMouthAsync = wait; }
	public bool getOpenMouthAsync() { return openMouthAsync; }
	public bool getStatusOpenMouth() { return openMouthStatus; }
	public void setTurnAsync(bool wait) { turnAsync = wait; }
	public bool getTurnAsync() { return turnAsync; }
	public bool getStatusTurn() { return turnStatus; }
	public void setTumbleAsync(bool wait) { tumbleAsync = wait; }
	public bool getTumbleAsync() { return tumbleAsync; }
	public bool getStatusTumble() { return tumbleStatus; }
	public void setBowAsync(bool wait) { bowAsync = wait; }
	public bool getBowAsync() { return bowAsync; }
	public bool getStatusBow() { return bowStatus; }
	public void setExpressionAsync(bool wait) { expressionAsync = wait; }
	public bool getExpressionAsync() { return expressionAsync; }
	public bool getStatusExpression() { return expressionStatus; }
	public void setTalkfileAsync(bool wait) { talkfileAsync = wait; }
	public bool getTalkfileAsync() { return talkfileAsync; }
	public bool getStatusTalkfile() { return talkfileStatus; }
	public void setLookAsync(bool wait) { lookAsync = wait; }
	public bool getLookAsync() { return lookAsync; }
	public bool getStatusLook() { return lookStatus; }
	public void setWalkAsync(bool wait) { walkAsync = wait; }
	public bool getWalkAsync() { return walkAsync; }
	public bool getStatusWalk() { return walkStatus; }
	public void setStepAsync(bool wait) { stepAsync = wait; }
	public bool getStepAsync() { return stepAsync; }
	public bool getStatusStep() { return stepStatus; }
	public void setStopAsync(bool wait) { stopAsync = wait; }
	public bool getStopAsync() { return stopAsync; }
	public bool getStatusStop() { return stopStatus; }
	public void setSitAsync(bool wait) { sitAsync = wait; }
	public bool getSitAsync() { return sitAsync; }
	public bool getStatusSit() { return sitStatus; }
	public void setStandAsync(bool wait) { standAsync = wait; }
	public bool getStandAsync() { return standAsync; }
	public bool getStatusStand() { return standStatus; }
	public void setJumpAsync(bool wait) { jumpAsync = wait; }
	public bool getJumpAsync() { return jumpAsync; }
	public bool getStatusJump() { return jumpStatus; }
	public void setPoseAsync(bool wait) { poseAsync = wait; }
	public bool getPoseAsync() { return poseAsync; }
	public bool getStatusPose() { return poseStatus; }
	public void setSequenceposeAsync(bool wait) { sequenceposeAsync = wait; }
	public bool getSequenceposeAsync() { return sequenceposeAsync; }
	public bool getStatusSequencepose() { return sequenceposeStatus; }
	public void setMocapAsync(bool wait) { mocapAsync = wait; }
	public bool getMocapAsync() { return mocapAsync; }
	public bool getStatusMocap() { return mocapStatus; }
	public void setMoveAsync(bool wait) { moveAsync = wait; }
	public bool getMoveAsync() { return moveAsync; }
	public bool getStatusMove() { return moveStatus; }

	/// <summary>
	/// Places the character's parent object.
	/// </summary>
	public void Position(float x, float y, float z, float rx, float ry, float rz, float scale, string posture)
	{
		// Moves the parent created by initialize, so initialize must have run first; the model
		// keeps its local offset under that parent, and scale is applied equally on all three
		// axes.
		transform.parent.position = new Vector3(x, y, z);
		transform.parent.eulerAngles = new Vector3(rx, ry, rz);
		transform.parent.localScale = new Vector3(scale, scale, scale);
	}

	/// <summary>
	/// Hides the character through its renderers only, so its Update keeps running, unlike
	/// setActive.
	/// </summary>
	public void Visible(bool visible)
	{
		foreach (Renderer r in renderers) {
			r.enabled = visible;
		}
	}

	public void setActive(bool active)
	{
		// Deactivates the model's own object, which also stops its Update; the parent object made
		// in initialize stays active.
		gameObject.SetActive(active);
	}
}
