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

public struct Node
{
	public float mx, my, mz;
	public float rx, ry, rz;
}

public struct ManData
{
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
	public string warpmode;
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
public class TCharacter : MonoBehaviour
{
	public ModelDB model;
	public SExpressionData[] expressionNode;
	public SBlinkData[] blinkNode;
	public ManData mandata;
	public ManMove manmove;
	public TTS tts;

	bool talkAsync, gazeAsync, actionAsync, openMouthAsync, turnAsync, tumbleAsync, bowAsync, expressionAsync, talkfileAsync, lookAsync;
	bool walkAsync, stepAsync, stopAsync, sitAsync, standAsync, jumpAsync, poseAsync, sequenceposeAsync, mocapAsync, moveAsync;
	bool talkStatus, gazeStatus, actionStatus, openMouthStatus, turnStatus, tumbleStatus, bowStatus, expressionStatus, talkfileStatus, lookStatus;
	bool walkStatus, stepStatus, stopStatus, sitStatus, standStatus, jumpStatus, poseStatus, sequenceposeStatus, mocapStatus, moveStatus;

	public void initialize(string name)
	{
		tts = gameObject.GetComponent<TTS>();
		if (tts == null) {
			tts = gameObject.AddComponent<TTS>();
		}
	}

	public void delete()
	{
	}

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

	public void Position(float x, float y, float z, float rx, float ry, float rz, float scale, string posture) { }
	public void Visible(bool visible) { }
	public void setActive(bool active) { }
	public void Talk(string name, string text, float lipsync, float speed, float pitch, float intonation, float volume, float param0,
		string paramtype, float texttype, short voiceprofile, float voicequality, float styleid, float lpause, float mpause, float spause,
		float npause, string dicid) { }
	public void Gaze(float rx, float ry, float rz, float speed, string type, bool skip) { }
	public void Action(string action, float layer, string wrapmode, float speed, float degree, bool skip) { }
	public void Shake(bool on, float degree) { }
	public void Swing(bool on, float speed, float degree, string type) { }
	public void OpenMouth(bool on, float degree, float speed, bool skip) { }
	public void Turn(float d, float speed, string type, string mode, bool skip) { }
	public void Tumble(float rx, float rz, float speed, bool skip) { }
	public void Bow(float speed, float level, string type, bool skip) { }
	public void Expression(string type, float degree, float speed, bool skip) { }
	public void SetVoice(string name, string voicetype, float adjlevel, float adjlpf, bool adjLevelIsDefault, bool adjLpfIsDefault,
		float speed, float pitch, float intonation, float volume, float param0, float param1, float param2, string paramtype,
		float voicequality, float styleid, float lpause, float mpause, float spause, float npause, string dicid) { }
	public void Talkfile(string filename, float lipsync) { }
	public void Look(object target, float speed, string type, bool track, bool skip) { }
	public void Walk(int step, float speed, float stride, float raise, float updown, float bodyswing, float armswing, float headswing,
		float waistlevel, bool skip, bool rstride, bool rraise, bool rupdown, bool rbodyswing, bool rarmswing, bool rheadswing,
		bool rwaistlevel) { }
	public void Walk(float x, float y, float z, float speed, float stride, float raise, float updown, float bodyswing, float armswing,
		float headswing, float waistlevel, bool skip, bool rstride, bool rraise, bool rupdown, bool rbodyswing, bool rarmswing,
		bool rheadswing, bool rwaistlevel) { }
	public void Step(float x, float y, float z, float speed, float raise, string type, float updown, float bodyswing, float armswing,
		float headswing, float waistlevel, bool skip, bool rraise, bool rupdown, bool rbodyswing, bool rarmswing, bool rheadswing,
		bool rwaistlevel) { }
	public void Stop(float speed, bool skip) { }
	public void Sit(float speed, float hiplevel, float hipposition, bool skip, bool rhiplevel, bool rhipposition) { }
	public void Stand(float speed, bool skip) { }
	public void Jump(float x, float y, float z, float d, float height, float speed, float spin, string mode, bool skip) { }
	public void Pose(string pose, float speed, string type, bool skip) { }
	public void Definepose(string pose, string joint, float rx, float ry, float rz, float mx, float my, float mz,
		int rxPis, int ryPis, int rzPis, int mxPis, int myPis, int mzPis, bool relative) { }
	public void Sequencepose(string sequencepose, float speed, bool skip) { }
	public void Definesequencepose(string sequencepose, string pose, float speed, string type) { }
	public void Mocap(TMocap db, string motion, float preresettime, float resettime, string stopmode, float yscale, float xzscale,
		float speed, int repeat, int from, int to, bool ydiff, string jointignored, bool skip) { }
	public void Blink(bool on, float frequency) { }
	public void Gesture(bool on, string type, float speed, float degree) { }
	public void MoveThrow(float vx, float vy, float vz, float v0, float ylevel, float bounce, float gravity) { }
	public void Move(float x, float y, float z, float rx, float ry, float rz, float speed, E_CHARACTER_MOVE_TYPE type,
		E_PARSER_PARAMETER_IS xPis, E_PARSER_PARAMETER_IS yPis, E_PARSER_PARAMETER_IS zPis, E_PARSER_PARAMETER_IS rxPis,
		E_PARSER_PARAMETER_IS ryPis, E_PARSER_PARAMETER_IS rzPis, bool skip) { }
	public void Autogesture(bool on, string type) { }
}
