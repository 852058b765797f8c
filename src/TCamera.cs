using UnityEngine;

public enum E_CAMERA_TYPE
{
	ECT_SERVO,
	ECT_UNIFORM,
	ECT_HUMANLIKE
}

public enum E_CAMERA_TRANSITION
{
	ECT_IMMEDIATE,
	ECT_CONTINUOUS
}

public enum E_CAMERA_TARGET
{
	ECT_CHARACTER,
	ECT_PROP
}

/// <summary>
/// A camera made by TCameraDB.addCamera, on a GameObject with a Camera.
/// </summary>
public class TCamera : MonoBehaviour
{
	bool moveAsync, closeupAsync, twoshotAsync, catchAsync, revolveAsync;
	bool moveStatus, closeupStatus, twoshotStatus, catchStatus, revolveStatus;

	// Camera motions take STANDARD seconds at speed 1, a revolve a second for every 90 degrees.
	const float STANDARD = 2.0f;
	// Frame heights in metres: a head and shoulders for a closeup, a whole figure for a catch.
	const float CLOSEUP_SIZE = 0.5f;
	const float CATCH_SIZE = 2.0f;

	enum Job { None, Move, Closeup, Twoshot, Catch, Revolve }
	Job job = Job.None;
	bool track;
	float elapsed, duration;
	E_CAMERA_TYPE easing;
	Vector3 fromPos, toPos;
	Quaternion fromRot, toRot;
	float fromFov, toFov;

	object target0, target1;
	E_CAMERA_TARGET kind0, kind1;
	bool dolly;
	// adjx, adjy, adjz, adjrx, adjry, adjrz, adjvangle, adjpan, adjtilt, adjzoom
	float[] adj;
	Vector3 centre;
	float angle;

	/// <summary>
	/// Places the camera at once: position, euler rotation in degrees and vertical view angle.
	/// </summary>
	public void Position(float x, float y, float z, float rx, float ry, float rz, float vangle)
	{
		Stop();
		transform.position = new Vector3(x, y, z);
		transform.eulerAngles = new Vector3(rx, ry, rz);
		GetComponent<Camera>().fieldOfView = vangle;
	}

	public void clearStatus()
	{
		moveStatus = closeupStatus = twoshotStatus = catchStatus = revolveStatus = false;
	}

	public void setMoveAsync(bool wait) { moveAsync = wait; }
	public bool getMoveAsync() { return moveAsync; }
	public bool getStatusMove() { return moveStatus; }
	public void setCloseupAsync(bool wait) { closeupAsync = wait; }
	public bool getCloseupAsync() { return closeupAsync; }
	public bool getStatusCloseup() { return closeupStatus; }
	public void setTwoshotAsync(bool wait) { twoshotAsync = wait; }
	public bool getTwoshotAsync() { return twoshotAsync; }
	public bool getStatusTwoshot() { return twoshotStatus; }
	public void setCatchAsync(bool wait) { catchAsync = wait; }
	public bool getCatchAsync() { return catchAsync; }
	public bool getStatusCatch() { return catchStatus; }
	public void setRevolveAsync(bool wait) { revolveAsync = wait; }
	public bool getRevolveAsync() { return revolveAsync; }
	public bool getStatusRevolve() { return revolveStatus; }

	public void Move(float x, float y, float z, float rx, float ry, float rz, float vangle,
		E_PARSER_PARAMETER_IS xPis, E_PARSER_PARAMETER_IS yPis, E_PARSER_PARAMETER_IS zPis, E_PARSER_PARAMETER_IS rxPis,
		E_PARSER_PARAMETER_IS ryPis, E_PARSER_PARAMETER_IS rzPis, E_PARSER_PARAMETER_IS vanglePis,
		float speed, E_PARSER_PARAMETER_TYPE speedType, E_CAMERA_TYPE type, E_CAMERA_TRANSITION transition, bool skip)
	{
		Begin(Job.Move, speed, STANDARD, type, false);
		Vector3 p = transform.position;
		Vector3 r = transform.eulerAngles;
		toPos = new Vector3(Given(xPis) ? x : p.x, Given(yPis) ? y : p.y, Given(zPis) ? z : p.z);
		toRot = Quaternion.Euler(Given(rxPis) ? rx : r.x, Given(ryPis) ? ry : r.y, Given(rzPis) ? rz : r.z);
		toFov = Given(vanglePis) ? vangle : fromFov;
		Cut(skip || transition == E_CAMERA_TRANSITION.ECT_IMMEDIATE);
	}

	public void Stop()
	{
		job = Job.None;
		clearStatus();
	}

	public void Closeup(object target, E_CAMERA_TARGET targetType, float speed, E_PARSER_PARAMETER_TYPE speedType, bool dolly, bool track,
		E_CAMERA_TYPE type, E_CAMERA_TRANSITION transition, float adjx, float adjy, float adjz, float adjrx, float adjry, float adjrz,
		float adjvangle, float adjpan, float adjtilt, float adjzoom, bool skip)
	{
		Begin(Job.Closeup, speed, STANDARD, type, track);
		Aim(target, targetType, null, targetType, dolly, new float[] { adjx, adjy, adjz, adjrx, adjry, adjrz, adjvangle, adjpan, adjtilt, adjzoom });
		Cut(skip || transition == E_CAMERA_TRANSITION.ECT_IMMEDIATE);
	}

	public void Twoshot(object target0, object target1, E_CAMERA_TARGET targetType0, E_CAMERA_TARGET targetType1, float speed,
		E_PARSER_PARAMETER_TYPE speedType, bool dolly, bool track, E_CAMERA_TYPE type, E_CAMERA_TRANSITION transition,
		float adjx, float adjy, float adjz, float adjrx, float adjry, float adjrz, float adjvangle, float adjpan, float adjtilt,
		float adjzoom, bool skip)
	{
		Begin(Job.Twoshot, speed, STANDARD, type, track);
		Aim(target0, targetType0, target1, targetType1, dolly, new float[] { adjx, adjy, adjz, adjrx, adjry, adjrz, adjvangle, adjpan, adjtilt, adjzoom });
		Cut(skip || transition == E_CAMERA_TRANSITION.ECT_IMMEDIATE);
	}

	public void Catch(object target, E_CAMERA_TARGET targetType, bool dolly, float speed, E_PARSER_PARAMETER_TYPE speedType, bool track,
		float adjx, float adjy, float adjz, float adjrx, float adjry, float adjrz, float adjvangle, bool skip)
	{
		Begin(Job.Catch, speed, STANDARD, E_CAMERA_TYPE.ECT_SERVO, track);
		Aim(target, targetType, null, targetType, dolly, new float[] { adjx, adjy, adjz, adjrx, adjry, adjrz, adjvangle, 0, 0, 0 });
		Cut(skip);
	}

	public void Revolve2(object target, E_CAMERA_TARGET targetType, float ry, float speed, bool skip)
	{
		Revolve(target, targetType, Point(target, targetType), ry, speed, skip);
	}

	public void Revolve(float x, float y, float z, float ry, float speed, bool skip)
	{
		Revolve(null, E_CAMERA_TARGET.ECT_PROP, new Vector3(x, y, z), ry, speed, skip);
	}

	void Revolve(object target, E_CAMERA_TARGET targetType, Vector3 point, float ry, float speed, bool skip)
	{
		Begin(Job.Revolve, speed, Mathf.Abs(ry) / 90.0f, E_CAMERA_TYPE.ECT_UNIFORM, false);
		target0 = target;
		kind0 = targetType;
		centre = point;
		angle = ry;
		Cut(skip);
	}

	public void EditCamera(string mode, float size, float near, float far)
	{
		Camera cam = GetComponent<Camera>();
		cam.orthographic = (mode == "orthographic");
		cam.orthographicSize = size;
		cam.nearClipPlane = near;
		cam.farClipPlane = far;
	}

	void Update()
	{
		if (job != Job.None) {
			elapsed += Time.deltaTime;
			Step();
		}
	}

	static bool Given(E_PARSER_PARAMETER_IS pis)
	{
		return pis == E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
	}

	/// <summary>
	/// A new motion replaces the one running, from where the camera is now.
	/// </summary>
	void Begin(Job j, float speed, float standard, E_CAMERA_TYPE type, bool track)
	{
		clearStatus();
		job = j;
		target0 = target1 = null;
		this.track = track;
		easing = type;
		elapsed = 0;
		duration = TMath.Duration(standard, speed);
		fromPos = toPos = transform.position;
		fromRot = toRot = transform.rotation;
		fromFov = toFov = GetComponent<Camera>().fieldOfView;
	}

	void Cut(bool now)
	{
		if (now) {
			elapsed = duration;
		}
		setStatus(elapsed < duration);
		Step();
	}

	void setStatus(bool on)
	{
		moveStatus = on && job == Job.Move;
		closeupStatus = on && job == Job.Closeup;
		twoshotStatus = on && job == Job.Twoshot;
		catchStatus = on && job == Job.Catch;
		revolveStatus = on && job == Job.Revolve;
	}

	void Aim(object t0, E_CAMERA_TARGET k0, object t1, E_CAMERA_TARGET k1, bool dolly, float[] adj)
	{
		target0 = t0;
		kind0 = k0;
		target1 = t1;
		kind1 = k1;
		this.dolly = dolly;
		this.adj = adj;
		Frame();
	}

	/// <summary>
	/// One frame of the motion; a tracking motion aims again at where its targets are now, and
	/// keeps doing so when it has ended.
	/// </summary>
	void Step()
	{
		if (Lost(target0) || Lost(target1)) {
			Stop();
			return;
		}
		float e = TMath.Ease(easing, duration > 0 ? elapsed / duration : 1.0f);
		if (job == Job.Revolve) {
			if (target0 != null) {
				centre = Point(target0, kind0);
			}
			transform.position = centre + Quaternion.Euler(0, angle * e, 0) * (fromPos - centre);
			transform.rotation = Look(centre - transform.position, 0);
		} else {
			if (track && job != Job.Move) {
				Frame();
			}
			transform.position = fromPos + (toPos - fromPos) * e;
			transform.rotation = Blend(fromRot, toRot, e);
			GetComponent<Camera>().fieldOfView = fromFov + (toFov - fromFov) * e;
		}
		if (elapsed >= duration) {
			setStatus(false);
			if (!track || job == Job.Revolve) {
				job = Job.None;
			}
		}
	}

	static bool Lost(object target)
	{
		return target != null && (Component)target == null;
	}

	/// <summary>
	/// The end state that frames the targets: with dolly from in front of them (a catch keeps its
	/// side) at the distance that fits them, else from where the camera stands, zooming to fit.
	/// adjrx and adjry swing the camera about the target, adjx..adjz shift it along its own axes,
	/// adjtilt, adjpan and adjrz turn it in place, adjvangle widens the view and adjzoom divides it.
	/// </summary>
	void Frame()
	{
		Camera cam = GetComponent<Camera>();
		float aspect = (float)cam.pixelWidth / cam.pixelHeight;
		Vector3 point = Point(target0, kind0);
		Vector3 side = Facing(target0, kind0);
		float half = (job == Job.Catch ? CATCH_SIZE : CLOSEUP_SIZE) / 2.0f;
		if (job == Job.Twoshot) {
			Vector3 other = Point(target1, kind1);
			Vector3 across = other - point;
			across.y = 0;
			point = (point + other) / 2.0f;
			half = System.Math.Max(half, (across.magnitude + CLOSEUP_SIZE) / 2.0f / aspect);
			if (across.magnitude > 0) {
				Vector3 n = Vector3.Cross(across, Vector3.up).normalized;
				side = side + Facing(target1, kind1);
				if (side.magnitude < 0.01f) {
					side = fromPos - point;
				}
				side = (n.x * side.x + n.z * side.z < 0) ? n * -1.0f : n;
			}
		} else if (job == Job.Catch) {
			side = fromPos - point;
			side.y = 0;
		}
		float fov = fromFov + adj[6];
		Vector3 pos = fromPos;
		if (dolly) {
			Vector3 dir = Look(side, 0) * Quaternion.Euler(-adj[3], adj[4], 0) * Vector3.forward;
			pos = point + dir * (half / (float)System.Math.Tan(fov * 0.5f * TMath.DEGTORAD));
		} else if (job != Job.Catch && (point - pos).magnitude > 0) {
			fov = 2.0f * (float)System.Math.Atan(half / (point - pos).magnitude) / TMath.DEGTORAD + adj[6];
		}
		Quaternion rot = Look(point - pos, adj[5]);
		toPos = pos + rot * new Vector3(adj[0], adj[1], adj[2]);
		toRot = rot * Quaternion.Euler(-adj[8], adj[7], 0);
		toFov = adj[9] > -1.0f ? fov / (1.0f + adj[9]) : fov;
	}

	/// <summary>
	/// A character's head (its bone, else a head height above its parent object), a prop's position.
	/// </summary>
	static Vector3 Point(object target, E_CAMERA_TARGET kind)
	{
		if (kind == E_CAMERA_TARGET.ECT_PROP) {
			return ((TProp)target).transform.position;
		}
		TCharacter ch = (TCharacter)target;
		Transform head = ch.getBone(E_NODE.Head);
		if (head != null) {
			return head.position;
		}
		// A head stands about 1.7 times as high as the hips.
		float hip = (ch.model.bobmaryparam != null && ch.model.bobmaryparam["initpose_hiplevel"] != null) ? (float)ch.model.bobmaryparam["initpose_hiplevel"] : 0.381f;
		return Body(target, kind).position + Vector3.up * (1.7f * hip);
	}

	static Transform Body(object target, E_CAMERA_TARGET kind)
	{
		Transform t = ((Component)target).transform;
		return (kind == E_CAMERA_TARGET.ECT_CHARACTER && t.parent != null) ? t.parent : t;
	}

	static Vector3 Facing(object target, E_CAMERA_TARGET kind)
	{
		Vector3 f = Body(target, kind).rotation * Vector3.forward;
		f.y = 0;
		return f;
	}

	/// <summary>
	/// The rotation that looks along dir, level, rolled by rz degrees.
	/// </summary>
	static Quaternion Look(Vector3 dir, float rz)
	{
		if (dir.magnitude == 0) {
			return Quaternion.Euler(0, 0, rz);
		}
		dir = dir.normalized;
		return Quaternion.Euler(-(float)System.Math.Asin(dir.y) / TMath.DEGTORAD, (float)System.Math.Atan2(dir.x, dir.z) / TMath.DEGTORAD, rz);
	}

	static Quaternion Blend(Quaternion a, Quaternion b, float t)
	{
		float s = (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) < 0 ? -1.0f : 1.0f;
		Quaternion q = new Quaternion(a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t, a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t);
		float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
		return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
	}
}
