using UnityEngine;

/// <summary>
/// Motions of the head and body: gaze, look, turn, tumble, bow, shake, swing, gestures, actions and moves.
/// </summary>
public partial class TCharacter
{
	// The head's angles (gaze and look), shared between the neck and the head.
	Vector3 headAngles, headFrom, headTo;
	float headTime, headDuration;
	string headType;
	object lookTarget;

	float turnFrom, turnBy, turnTime, turnDuration;
	string turnType;
	Vector3 tumbleFrom, tumbleTo;
	float tumbleTime, tumbleDuration;
	float bowBase, bowLevel, bowTime, bowDuration;
	string bowType;

	Vector3 movePosFrom, movePosTo, moveRotFrom, moveRotTo;
	bool[] moveAxis = new bool[6];
	float moveTime, moveDuration;
	E_CHARACTER_MOVE_TYPE moveType;
	bool throwing;
	Vector3 throwVelocity;
	float throwYlevel, throwBounce, throwGravity;

	bool shakeOn, swingOn, gestureOn, autogestureOn;
	float shakeDegree, shakeTime, swingSpeed, swingDegree, swingTime, gestureSpeed, gestureDegree, gestureTime;
	string swingType, gestureType, autogestureType;
	// The offsets of the on/off motions now added to mandata.
	Node[] motionOffset = new Node[50];

	string actionClip;

	static float DeltaAngle(float from, float to)
	{
		float d = (to - from) % 360.0f;
		if (d > 180.0f) {
			d -= 360.0f;
		} else if (d < -180.0f) {
			d += 360.0f;
		}
		return d;
	}

	// Writes a joint's angles with the on/off motions' offset on top.
	void SetJointAngles(E_NODE n, float rx, float ry, float rz)
	{
		Node o = motionOffset[(int)n];
		mandata.node[(int)n].rx = rx + o.rx;
		mandata.node[(int)n].ry = ry + o.ry;
		mandata.node[(int)n].rz = rz + o.rz;
	}

	public void Gaze(float rx, float ry, float rz, float speed, string type, bool skip)
	{
		lookTarget = null;
		lookStatus = false;
		gazeStatus = true;
		StartHead(new Vector3(rx, ry, rz), TMath.Duration(0.5f, speed), type, skip);
	}

	public void Look(object target, float speed, string type, bool track, bool skip)
	{
		gazeStatus = false;
		lookStatus = true;
		if (target is string) {
			lookTarget = null;
			StartHead(Vector3.zero, TMath.Duration(0.5f, speed), type, skip);
		} else {
			lookTarget = track ? target : null;
			StartHead(LookAngles(target), TMath.Duration(0.5f, speed), type, skip);
		}
	}

	void StartHead(Vector3 to, float duration, string type, bool skip)
	{
		headFrom = headAngles;
		headTo = to;
		headTime = 0;
		headDuration = duration;
		headType = type;
		if (skip) {
			StepHead(duration);
		}
	}

	void StepHead(float dt)
	{
		if (lookTarget != null) {
			if ((Object)lookTarget == null) {
				lookTarget = null;
			} else {
				headTo = LookAngles(lookTarget);
			}
		}
		headTime += dt;
		float p = headDuration > 0 ? TMath.Ease(headType, headTime / headDuration) : 1.0f;
		headAngles = new Vector3(Mathf.Lerp(headFrom.x, headTo.x, p), Mathf.Lerp(headFrom.y, headTo.y, p), Mathf.Lerp(headFrom.z, headTo.z, p));
		SetJointAngles(E_NODE.Neck, headAngles.x * 0.4f, headAngles.y * 0.4f, headAngles.z * 0.4f);
		SetJointAngles(E_NODE.Head, headAngles.x * 0.6f, headAngles.y * 0.6f, headAngles.z * 0.6f);
		if (headTime >= headDuration) {
			gazeStatus = lookStatus = false;
		}
	}

	// The head angles, relative to the body, that face the target: a character's head, or a camera's
	// or a prop's position.
	Vector3 LookAngles(object target)
	{
		Vector3 to;
		TCharacter tc = target as TCharacter;
		if (tc != null) {
			Transform head = tc.getBone(E_NODE.Head);
			to = head != null ? head.position : tc.transform.position;
		} else {
			to = ((Component)target).transform.position;
		}
		Transform myhead = getBone(E_NODE.Head);
		Vector3 d = Quaternion.Inverse(transform.rotation) * (to - (myhead != null ? myhead.position : transform.position));
		float ry = (float)System.Math.Atan2(d.x, d.z) / TMath.DEGTORAD;
		float rx = -(float)System.Math.Atan2(d.y, Mathf.Sqrt(d.x * d.x + d.z * d.z)) / TMath.DEGTORAD;
		return new Vector3(rx, ry, 0);
	}

	/// <summary>
	/// Turns the parent object about Y: to d when mode is "absolute", else by d.
	/// </summary>
	public void Turn(float d, float speed, string type, string mode, bool skip)
	{
		turnFrom = transform.parent.eulerAngles.y;
		turnBy = mode == "absolute" ? DeltaAngle(turnFrom, d) : d;
		turnTime = 0;
		turnDuration = TMath.Duration(1.0f, speed);
		turnType = type;
		turnStatus = true;
		if (skip) {
			StepTurn(turnDuration);
		}
	}

	void StepTurn(float dt)
	{
		turnTime += dt;
		Vector3 e = transform.parent.eulerAngles;
		e.y = turnFrom + turnBy * TMath.Ease(turnType, turnTime / turnDuration);
		transform.parent.eulerAngles = e;
		if (turnTime >= turnDuration) {
			turnStatus = false;
		}
	}

	/// <summary>
	/// Tilts the parent object to rx and rz.
	/// </summary>
	public void Tumble(float rx, float rz, float speed, bool skip)
	{
		Vector3 e = transform.parent.eulerAngles;
		tumbleFrom = new Vector3(e.x, 0, e.z);
		tumbleTo = new Vector3(e.x + DeltaAngle(e.x, rx), 0, e.z + DeltaAngle(e.z, rz));
		tumbleTime = 0;
		tumbleDuration = TMath.Duration(1.0f, speed);
		tumbleStatus = true;
		if (skip) {
			StepTumble(tumbleDuration);
		}
	}

	void StepTumble(float dt)
	{
		tumbleTime += dt;
		float p = TMath.Ease("servo", tumbleTime / tumbleDuration);
		Vector3 e = transform.parent.eulerAngles;
		e.x = Mathf.Lerp(tumbleFrom.x, tumbleTo.x, p);
		e.z = Mathf.Lerp(tumbleFrom.z, tumbleTo.z, p);
		transform.parent.eulerAngles = e;
		if (tumbleTime >= tumbleDuration) {
			tumbleStatus = false;
		}
	}

	/// <summary>
	/// Bends forward at the waist (the spine) by level degrees over the first half, and back up over
	/// the second.
	/// </summary>
	public void Bow(float speed, float level, string type, bool skip)
	{
		if (!bowStatus) {
			bowBase = mandata.node[(int)E_NODE.Spine].rx - motionOffset[(int)E_NODE.Spine].rx;
		}
		bowLevel = level;
		bowTime = 0;
		bowDuration = TMath.Duration(2.0f, speed);
		bowType = type;
		bowStatus = true;
		if (skip) {
			StepBow(bowDuration);
		}
	}

	void StepBow(float dt)
	{
		bowTime += dt;
		float t = bowTime / bowDuration;
		float p = t < 0.5f ? TMath.Ease(bowType, t * 2.0f) : 1.0f - TMath.Ease(bowType, t * 2.0f - 1.0f);
		Node n = mandata.node[(int)E_NODE.Spine];
		SetJointAngles(E_NODE.Spine, bowBase + bowLevel * p, n.ry - motionOffset[(int)E_NODE.Spine].ry, n.rz - motionOffset[(int)E_NODE.Spine].rz);
		if (bowTime >= bowDuration) {
			bowStatus = false;
		}
	}

	public void Shake(bool on, float degree)
	{
		shakeOn = on;
		shakeDegree = degree;
		shakeTime = 0;
	}

	public void Swing(bool on, float speed, float degree, string type)
	{
		swingOn = on;
		swingSpeed = speed;
		swingDegree = degree;
		swingType = type;
		swingTime = 0;
	}

	public void Gesture(bool on, string type, float speed, float degree)
	{
		gestureOn = on;
		gestureType = type;
		gestureSpeed = speed;
		gestureDegree = degree;
		gestureTime = 0;
	}

	/// <summary>
	/// While on, the character gestures whenever it talks.
	/// </summary>
	public void Autogesture(bool on, string type)
	{
		autogestureOn = on;
		autogestureType = type;
	}

	// A wave from 0 up to 1 and back over each period: linear for "uniform", else smooth.
	static float Wave(float phase, string type)
	{
		phase -= (float)System.Math.Floor(phase);
		if (type == "uniform") {
			return 1.0f - Mathf.Abs(1.0f - 2.0f * phase);
		}
		return (1.0f - Mathf.Cos(2.0f * Mathf.PI * phase)) * 0.5f;
	}

	// The on/off motions as offsets over the joints: a head shake, a sideways sway of the spine and
	// the forearms moving forward in turn.
	void StepOffsets(float dt)
	{
		Node[] offset = new Node[50];
		if (shakeOn) {
			shakeTime += dt;
			offset[(int)E_NODE.Head].ry = 10.0f * shakeDegree * (2.0f * Wave(shakeTime * 2.5f + 0.25f, "servo") - 1.0f);
		}
		if (swingOn) {
			swingTime += dt;
			offset[(int)E_NODE.Spine].rz = 5.0f * swingDegree * (2.0f * Wave(swingTime / TMath.Duration(2.0f, swingSpeed) + 0.25f, swingType) - 1.0f);
		}
		bool auto = autogestureOn && talkStatus;
		if (gestureOn || auto) {
			gestureTime += dt;
			float period = gestureOn ? TMath.Duration(1.5f, gestureSpeed) : 1.5f;
			string type = gestureOn ? gestureType : autogestureType;
			float a = 30.0f * (gestureOn ? gestureDegree : 1.0f);
			offset[(int)E_NODE.RightElbow].ry = a * Wave(gestureTime / period, type);
			offset[(int)E_NODE.LeftElbow].ry = -a * Wave(gestureTime / period + 0.5f, type);
			offset[(int)E_NODE.RightShoulder].rz = a * 0.3f * Wave(gestureTime / period, type);
			offset[(int)E_NODE.LeftShoulder].rz = -a * 0.3f * Wave(gestureTime / period + 0.5f, type);
		} else {
			gestureTime = 0;
		}
		for (int i = 0; i < offset.Length; i++) {
			mandata.node[i].rx += offset[i].rx;
			mandata.node[i].ry += offset[i].ry;
			mandata.node[i].rz += offset[i].rz;
		}
		motionOffset = offset;
	}

	/// <summary>
	/// Plays the model's clip for the action (the property XML's Animations map, else a clip of that
	/// name). In skip mode the action is held and played when skip mode ends.
	/// </summary>
	public void Action(string action, float layer, string wrapmode, float speed, float degree, bool skip)
	{
		if (skip) {
			manmove.action.ActIsWaitingForSkpScptOff = true;
			manmove.action.action = action;
			manmove.action.layer = layer;
			manmove.action.wrapmode = wrapmode;
			manmove.action.speed = speed;
			manmove.action.degree = degree;
			return;
		}
		manmove.action.ActIsWaitingForSkpScptOff = false;
		string clip = action;
		if (model.commandAnimations != null && model.commandAnimations.ContainsKey(action)) {
			clip = (string)model.commandAnimations[action];
		}
		Animation anim = GetComponent<Animation>();
		if (anim == null || anim[clip] == null) {
			TError.Log(transform.parent.gameObject, string.Format("action {0}: the model has no clip {1}", action, clip));
			return;
		}
		AnimationState state = anim[clip];
		state.layer = (int)layer;
		state.wrapMode = wrapmode == "loop" ? WrapMode.Loop : wrapmode == "pingpong" ? WrapMode.PingPong
			: wrapmode == "clampforever" ? WrapMode.ClampForever : WrapMode.Once;
		state.speed = speed > 0 ? speed : 1.0f;
		anim.Play(clip);
		state.weight = degree;
		actionClip = clip;
		actionStatus = true;
	}

	/// <summary>
	/// Moves the parent object to the given position and rotation, each axis only where the script
	/// gave it.
	/// </summary>
	public void Move(float x, float y, float z, float rx, float ry, float rz, float speed, E_CHARACTER_MOVE_TYPE type,
		E_PARSER_PARAMETER_IS xPis, E_PARSER_PARAMETER_IS yPis, E_PARSER_PARAMETER_IS zPis, E_PARSER_PARAMETER_IS rxPis,
		E_PARSER_PARAMETER_IS ryPis, E_PARSER_PARAMETER_IS rzPis, bool skip)
	{
		E_PARSER_PARAMETER_IS[] pis = { xPis, yPis, zPis, rxPis, ryPis, rzPis };
		for (int i = 0; i < 6; i++) {
			moveAxis[i] = pis[i] != E_PARSER_PARAMETER_IS.EPPI_SYSTEM;
		}
		movePosFrom = transform.parent.position;
		movePosTo = new Vector3(x, y, z);
		moveRotFrom = transform.parent.eulerAngles;
		moveRotTo = new Vector3(moveRotFrom.x + DeltaAngle(moveRotFrom.x, rx), moveRotFrom.y + DeltaAngle(moveRotFrom.y, ry),
			moveRotFrom.z + DeltaAngle(moveRotFrom.z, rz));
		moveType = type;
		moveTime = 0;
		moveDuration = TMath.Duration(1.0f, speed);
		// With gravity the fall from rest takes its own time.
		if (type == E_CHARACTER_MOVE_TYPE.ECMT_GRAVITY && yPis != E_PARSER_PARAMETER_IS.EPPI_SYSTEM && y < movePosFrom.y) {
			moveDuration = Mathf.Sqrt(2.0f * (movePosFrom.y - y) / 9.8f);
		}
		throwing = false;
		moveStatus = true;
		if (skip) {
			StepMove(moveDuration);
		}
	}

	void StepMove(float dt)
	{
		moveTime += dt;
		float t = Mathf.Clamp01(moveTime / moveDuration);
		float p = moveType == E_CHARACTER_MOVE_TYPE.ECMT_SERVO ? TMath.Ease("servo", t) : t;
		float py = moveType == E_CHARACTER_MOVE_TYPE.ECMT_GRAVITY ? t * t : p;
		Vector3 pos = transform.parent.position;
		if (moveAxis[0]) { pos.x = Mathf.Lerp(movePosFrom.x, movePosTo.x, p); }
		if (moveAxis[1]) { pos.y = Mathf.Lerp(movePosFrom.y, movePosTo.y, py); }
		if (moveAxis[2]) { pos.z = Mathf.Lerp(movePosFrom.z, movePosTo.z, p); }
		transform.parent.position = pos;
		if (moveAxis[3] || moveAxis[4] || moveAxis[5]) {
			Vector3 e = transform.parent.eulerAngles;
			if (moveAxis[3]) { e.x = Mathf.Lerp(moveRotFrom.x, moveRotTo.x, p); }
			if (moveAxis[4]) { e.y = Mathf.Lerp(moveRotFrom.y, moveRotTo.y, p); }
			if (moveAxis[5]) { e.z = Mathf.Lerp(moveRotFrom.z, moveRotTo.z, p); }
			transform.parent.eulerAngles = e;
		}
		if (moveTime >= moveDuration) {
			moveStatus = false;
		}
	}

	/// <summary>
	/// Throws the parent object with the velocity (scaled to v0 when v0 is above 0); it falls under
	/// gravity to ylevel and bounces, losing the bounce factor of its speed each time, until at rest.
	/// </summary>
	public void MoveThrow(float vx, float vy, float vz, float v0, float ylevel, float bounce, float gravity)
	{
		throwVelocity = new Vector3(vx, vy, vz);
		if (v0 > 0) {
			throwVelocity = throwVelocity.normalized * v0;
		}
		throwYlevel = ylevel;
		throwBounce = bounce;
		throwGravity = gravity;
		throwing = true;
		moveStatus = true;
	}

	void StepThrow(float dt)
	{
		throwVelocity.y -= throwGravity * dt;
		Vector3 pos = transform.parent.position + throwVelocity * dt;
		if (pos.y <= throwYlevel && throwVelocity.y < 0) {
			pos.y = throwYlevel;
			throwVelocity = new Vector3(throwVelocity.x, -throwVelocity.y, throwVelocity.z) * throwBounce;
			if (throwVelocity.y < throwGravity * dt) {
				throwing = false;
				moveStatus = false;
			}
		}
		transform.parent.position = pos;
	}

	partial void UpdateMotion()
	{
		float dt = Time.deltaTime;
		for (int i = 0; i < motionOffset.Length; i++) {
			mandata.node[i].rx -= motionOffset[i].rx;
			mandata.node[i].ry -= motionOffset[i].ry;
			mandata.node[i].rz -= motionOffset[i].rz;
		}
		motionOffset = new Node[50];
		if (gazeStatus || lookStatus || lookTarget != null) {
			StepHead(dt);
		}
		if (turnStatus) {
			StepTurn(dt);
		}
		if (tumbleStatus) {
			StepTumble(dt);
		}
		if (bowStatus) {
			StepBow(dt);
		}
		if (moveStatus) {
			if (throwing) {
				StepThrow(dt);
			} else {
				StepMove(dt);
			}
		}
		StepOffsets(dt);
		if (actionStatus) {
			Animation anim = GetComponent<Animation>();
			actionStatus = anim != null && anim[actionClip] != null && anim[actionClip].enabled;
		}
	}
}
