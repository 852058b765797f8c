using UnityEngine;

/// <summary>
/// A prop, on the Prop prefab: a model, an image, movie, webcam or animation plate.
/// </summary>
public class TProp : MonoBehaviour
{
	bool actionAsync, moveposAsync, moverotAsync, movescaleAsync, openmodelAsync, openimageplateAsync, openAnimationimageplateAsync;
	bool actionStatus, moveposStatus, moverotStatus, movescaleStatus, openmodelStatus, openimageplateStatus, openAnimationimageplateStatus;

	public void initialize(string name) { }
	public bool checkAvailability() { return true; }
	public void SetLayerName(string layername) { }

	public void clearStatus()
	{
		actionStatus = moveposStatus = moverotStatus = movescaleStatus = openmodelStatus = openimageplateStatus = openAnimationimageplateStatus = false;
	}

	public void setActionAsync(bool wait) { actionAsync = wait; }
	public bool getActionAsync() { return actionAsync; }
	public bool getStatusAction() { return actionStatus; }
	public void setMoveposAsync(bool wait) { moveposAsync = wait; }
	public bool getMoveposAsync() { return moveposAsync; }
	public bool getStatusMovepos() { return moveposStatus; }
	public void setMoverotAsync(bool wait) { moverotAsync = wait; }
	public bool getMoverotAsync() { return moverotAsync; }
	public bool getStatusMoverot() { return moverotStatus; }
	public void setMovescaleAsync(bool wait) { movescaleAsync = wait; }
	public bool getMovescaleAsync() { return movescaleAsync; }
	public bool getStatusMovescale() { return movescaleStatus; }
	public void setOpenmodelAsync(bool wait) { openmodelAsync = wait; }
	public bool getOpenmodelAsync() { return openmodelAsync; }
	public bool getStatusOpenmodel() { return openmodelStatus; }
	public void setOpenimageplateAsync(bool wait) { openimageplateAsync = wait; }
	public bool getOpenimageplateAsync() { return openimageplateAsync; }
	public bool getStatusOpenimageplate() { return openimageplateStatus; }
	public void setOpenAnimationimageplateAsync(bool wait) { openAnimationimageplateAsync = wait; }
	public bool getOpenAnimationimageplateAsync() { return openAnimationimageplateAsync; }
	public bool getStatusOpenAnimationimageplate() { return openAnimationimageplateStatus; }

	public void OpenModel(string filename) { }
	public void OpenImagePlate(string name, string filename, float hsize, float vsize, string aspect) { }
	public void OpenMoviePlate(string name, ref TMovie movie, float hsize, float vsize) { }
	public void OpenWebCamPlate(string name, float hsize, float vsize, string device) { }
	public void OpenAnimationPlate(string jsonfile, float hsize, float vsize, string aspect, float fps) { }
	public void AnimationPlay(bool on) { }
	public void SetPosition(Vector3 pos) { }
	public void SetRotation(Vector3 rot) { }
	public void SetScale(float scale) { }
	public void setActive(bool active) { }
	public void Action(string action) { }
	public void Attach(object target, E_CAMERA_TARGET targetType, E_JOINT joint, bool on, float x, float y, float z,
		float rx, float ry, float rz, float scale) { }
	public void Movepos(float x, float y, float z, E_PARSER_PARAMETER_IS xPis, E_PARSER_PARAMETER_IS yPis, E_PARSER_PARAMETER_IS zPis,
		float speed, E_PARSER_PARAMETER_TYPE speedType, bool skip) { }
	public void Moverot(float rx, float ry, float rz, E_PARSER_PARAMETER_IS rxPis, E_PARSER_PARAMETER_IS ryPis, E_PARSER_PARAMETER_IS rzPis,
		float speed, E_PARSER_PARAMETER_TYPE speedType, bool skip) { }
	public void Movescale(float scale, E_PARSER_PARAMETER_IS scalePis, float speed, E_PARSER_PARAMETER_TYPE speedType, bool skip) { }
	public void AddMeshCollider() { }
}
