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

	/// <summary>
	/// Places the camera at once: position, euler rotation in degrees and vertical view angle.
	/// </summary>
	public void Position(float x, float y, float z, float rx, float ry, float rz, float vangle)
	{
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
		float speed, E_PARSER_PARAMETER_TYPE speedType, E_CAMERA_TYPE type, E_CAMERA_TRANSITION transition, bool skip) { }
	public void Stop() { }
	public void Closeup(object target, E_CAMERA_TARGET targetType, float speed, E_PARSER_PARAMETER_TYPE speedType, bool dolly, bool track,
		E_CAMERA_TYPE type, E_CAMERA_TRANSITION transition, float adjx, float adjy, float adjz, float adjrx, float adjry, float adjrz,
		float adjvangle, float adjpan, float adjtilt, float adjzoom, bool skip) { }
	public void Twoshot(object target0, object target1, E_CAMERA_TARGET targetType0, E_CAMERA_TARGET targetType1, float speed,
		E_PARSER_PARAMETER_TYPE speedType, bool dolly, bool track, E_CAMERA_TYPE type, E_CAMERA_TRANSITION transition,
		float adjx, float adjy, float adjz, float adjrx, float adjry, float adjrz, float adjvangle, float adjpan, float adjtilt,
		float adjzoom, bool skip) { }
	public void Catch(object target, E_CAMERA_TARGET targetType, bool dolly, float speed, E_PARSER_PARAMETER_TYPE speedType, bool track,
		float adjx, float adjy, float adjz, float adjrx, float adjry, float adjrz, float adjvangle, bool skip) { }
	public void Revolve2(object target, E_CAMERA_TARGET targetType, float ry, float speed, bool skip) { }
	public void Revolve(float x, float y, float z, float ry, float speed, bool skip) { }
	public void EditCamera(string mode, float size, float near, float far) { }
}
