/*
 * Gives a prop its loaded model, its eased moves, its action and its attachment to a character
 * joint or another prop. Each open, move and action has a pair of flags: an Async flag the caller
 * sets and reads back, and a Status flag that is true while the work runs and that the caller
 * polls through the getStatus methods. OpenModel starts a coroutine that waits on a TLoadModels
 * component and then parents the model under the prop. Update advances the position, rotation and
 * scale moves each frame and then the animation plate kept in the other part of the class.
 * initialize must run before any open, because it adds the loader components.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A prop, on the Prop prefab: a model, an image, movie, webcam or animation plate.
/// </summary>
public partial class TProp : MonoBehaviour
{
	/// <summary>
	/// These flags are only stored and returned here.
	/// </summary>
	bool actionAsync, moveposAsync, moverotAsync, movescaleAsync, openmodelAsync, openimageplateAsync, openAnimationimageplateAsync;
	/// <summary>
	/// Each is set when its work starts and falls back to false when the work ends or fails;
	/// clearStatus drops them all at once.
	/// </summary>
	bool actionStatus, moveposStatus, moverotStatus, movescaleStatus, openmodelStatus, openimageplateStatus, openAnimationimageplateStatus;

	private TLoadModels m_loadModel;
	private GameObject m_model;
	/// <summary>
	/// Set by a failed model, image or animation-plate load and never cleared, so a single failure
	/// keeps checkAvailability false from then on.
	/// </summary>
	private bool m_loadFailed;
	/// <summary>
	/// Applied to the model's objects after loading and to each new plate, so SetLayerName affects
	/// only objects created after the call.
	/// </summary>
	private string _layername = "Default";

	/* move: start and end states, elapsed time and duration of each */
	private Vector3 posFrom, posTo, rotFrom, rotTo;
	/// <summary>
	/// Scale moves are uniform: one number for all three axes.
	/// </summary>
	private float scaleFrom, scaleTo;
	/// <summary>
	/// Each move's progress is its elapsed time over its duration, counted separately so the three
	/// moves can overlap.
	/// </summary>
	private float posTime, posDuration, rotTime, rotDuration, scaleTime, scaleDuration;

	const float MoveDuration = 1.0f;	// seconds of a move at speed 1

	public void initialize(string name)
	{
		// Renames the game object, so later log messages and the animation plate use this name.
		this.name = name;
		// Both loaders are added here once and reused by every later open, which is why initialize
		// has to come first.
		m_loadModel = gameObject.AddComponent<TLoadModels>();
		m_loadTexture = gameObject.AddComponent<TLoadTextures>();
	}

	public bool checkAvailability() { return !m_loadFailed; }

	public void SetLayerName(string layername) { _layername = layername; }

	public void clearStatus()
	{
		actionStatus = moveposStatus = moverotStatus = movescaleStatus = openmodelStatus = openimageplateStatus = openAnimationimageplateStatus = false;
	}

	public void setActionAsync(bool wait) { actionAsync = wait; }
	public bool getActionAsync() { return actionAsync; }
	public bool getStatusAction()
	{
		// The flag is cleared lazily when polled: once the model is gone, has no Animation or has
		// stopped playing, the action counts as finished.
		if (actionStatus && (m_model == null || m_model.GetComponent<Animation>() == null || !m_model.GetComponent<Animation>().isPlaying)) {
			actionStatus = false;
		}
		return actionStatus;
	}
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

	void Update()
	{
		if (moveposStatus) {
			// With a duration of 1 and frames of 0.4 s the ratios are 0.4, 0.8 and 1.2, and the
			// flag drops after the third frame.
			posTime += Time.deltaTime;
			float t = TMath.Ease("servo", posTime / posDuration);
			transform.position = posFrom + (posTo - posFrom) * t;
			moveposStatus = posTime < posDuration;
		}
		if (moverotStatus) {
			rotTime += Time.deltaTime;
			float t = TMath.Ease("servo", rotTime / rotDuration);
			// Interpolates Euler components directly, starting from the rotFrom that Moverot
			// shifted onto the short way round.
			transform.eulerAngles = rotFrom + (rotTo - rotFrom) * t;
			moverotStatus = rotTime < rotDuration;
		}
		if (movescaleStatus) {
			scaleTime += Time.deltaTime;
			float t = TMath.Ease("servo", scaleTime / scaleDuration);
			// Scale is rebuilt from one number each frame, so any non-uniform scale is replaced.
			transform.localScale = Vector3.one * (scaleFrom + (scaleTo - scaleFrom) * t);
			movescaleStatus = scaleTime < scaleDuration;
		}
		// Runs every frame, whether or not a move is under way.
		UpdateAnimationPlate();
	}

	//--------------------------------------
	// load models
	//--------------------------------------
	public void OpenModel(string filename)
	{
		// Set before the coroutine starts, so the status already reads true when OpenModel
		// returns.
		openmodelStatus = true;
		StartCoroutine(LoadModel(filename));
	}

	private IEnumerator LoadModel(string filename)
	{
		m_loadModel.SetPath(filename, TFILE_TYPE.ANOTHER, name, E_MODELTYPE.staticObj);
		StartCoroutine(m_loadModel.LoadModel());
		// Polls once a frame until the loader either has a model or reports a non-zero error code.
		while (m_loadModel.GetModel() == null && m_loadModel.CheckLoadmodelerror() == 0) {
			yield return null;
		}
		m_model = m_loadModel.GetModel();
		if (m_model == null) {
			m_loadFailed = true;
			TError.Log(gameObject, "ERROR: prop " + name + " could not load model " + filename);
		} else {
			// The model sits at the prop's origin with no own rotation, so the prop's transform
			// alone places it.
			m_model.transform.parent = transform;
			m_model.transform.localPosition = Vector3.zero;
			m_model.transform.localRotation = Quaternion.identity;
			if (m_model.GetComponent<Animation>() != null) {
				// Stopped so the model stays still until Action plays a clip.
				m_model.GetComponent<Animation>().Stop();
			}
			// Layers are set on the whole hierarchy, since a model usually has nested child
			// objects.
			SetLayerRecursively(m_model, LayerMask.NameToLayer(_layername));
		}
		openmodelStatus = false;
	}

	//---------------------
	// position, visible
	//---------------------
	public void SetPosition(Vector3 pos) { transform.position = pos; }
	public void SetRotation(Vector3 rot) { transform.eulerAngles = rot; }
	public void SetScale(float scale) { transform.localScale = Vector3.one * scale; }

	// Shows or hides what the prop carries; its objects stay active so that its motions go on.
	public void setActive(bool active)
	{
		// Covers only the renderers present now; a plate made later gets its own renderer and
		// starts shown.
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			r.enabled = active;
		}
	}

	//------------------
	// Play action
	//------------------
	public void Action(string action)
	{
		Animation anim = m_model != null ? m_model.GetComponent<Animation>() : null;
		if (anim == null || anim[action] == null) {
			// Returns without setting actionStatus, so a wait on this action ends at once.
			TError.Log(gameObject, "ERROR: prop " + name + " has no action " + action);
			return;
		}
		anim.Play(action);
		actionStatus = true;
	}

	//------------------
	// attach
	//------------------
	public void Attach(object target, E_CAMERA_TARGET targetType, E_JOINT joint, bool on, float x, float y, float z,
		float rx, float ry, float rz, float scale)
	{
		if (!on) {
			// Detaching through the parent setter keeps the prop's place in the world.
			transform.parent = null;
			return;
		}
		Transform to;
		if (targetType == E_CAMERA_TARGET.ECT_CHARACTER) {
			// The joint is matched to E_NODE by its enum name; Enum.Parse throws when no E_NODE
			// member has that name.
			to = ((TCharacter)target).getBone((E_NODE)System.Enum.Parse(typeof(E_NODE), joint.ToString()));
		} else {
			to = ((TProp)target).transform;
		}
		// A null bone and the prop's own transform, which is what a prop naming itself as target
		// gives, are both refused.
		if (to == null || to == transform) {
			TError.Log(gameObject, "ERROR: prop " + name + " cannot be attached to joint " + joint);
			return;
		}
		transform.parent = to;
		// After parenting, offset, rotation and scale are local to the joint, so they follow it as
		// it moves.
		transform.localPosition = new Vector3(x, y, z);
		transform.localRotation = Quaternion.Euler(rx, ry, rz);
		transform.localScale = Vector3.one * scale;
	}

	//------------------
	// move
	//------------------
	static float Duration(float speed, E_PARSER_PARAMETER_TYPE speedType)
	{
		// A speed that is not a number, such as a word or a quoted value, is passed as 0.
		return TMath.Duration(MoveDuration, speedType == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER ? speed : 0);
	}

	static Vector3 Given(Vector3 v, float x, float y, float z, E_PARSER_PARAMETER_IS xPis, E_PARSER_PARAMETER_IS yPis, E_PARSER_PARAMETER_IS zPis)
	{
		// Only axes the script gave replace the current ones: from (1,2,3) with only y=5 given,
		// the result is (1,5,3).
		if (xPis == E_PARSER_PARAMETER_IS.EPPI_SCRIPT) { v.x = x; }
		if (yPis == E_PARSER_PARAMETER_IS.EPPI_SCRIPT) { v.y = y; }
		if (zPis == E_PARSER_PARAMETER_IS.EPPI_SCRIPT) { v.z = z; }
		return v;
	}

	public void Movepos(float x, float y, float z, E_PARSER_PARAMETER_IS xPis, E_PARSER_PARAMETER_IS yPis, E_PARSER_PARAMETER_IS zPis,
		float speed, E_PARSER_PARAMETER_TYPE speedType, bool skip)
	{
		posFrom = transform.position;
		posTo = Given(posFrom, x, y, z, xPis, yPis, zPis);
		posTime = 0;
		posDuration = Duration(speed, speedType);
		// With skip the prop jumps straight to the target and no move runs.
		moveposStatus = !skip;
		if (skip) { transform.position = posTo; }
	}

	static Vector3 Near(Vector3 d)
	{
		// Maps each angle into -180 to 180; C# % keeps the sign, so -270 gives -270 + 540 = 270,
		// then 270 - 180 = 90, and 350 gives 890 % 360 - 180 = -10.
		d.x = ((d.x % 360.0f) + 540.0f) % 360.0f - 180.0f;
		d.y = ((d.y % 360.0f) + 540.0f) % 360.0f - 180.0f;
		d.z = ((d.z % 360.0f) + 540.0f) % 360.0f - 180.0f;
		return d;
	}

	public void Moverot(float rx, float ry, float rz, E_PARSER_PARAMETER_IS rxPis, E_PARSER_PARAMETER_IS ryPis, E_PARSER_PARAMETER_IS rzPis,
		float speed, E_PARSER_PARAMETER_TYPE speedType, bool skip)
	{
		rotFrom = transform.eulerAngles;
		rotTo = Given(rotFrom, rx, ry, rz, rxPis, ryPis, rzPis);
		// Turn the short way round.
		rotFrom = rotTo + Near(rotFrom - rotTo);
		rotTime = 0;
		rotDuration = Duration(speed, speedType);
		moverotStatus = !skip;
		if (skip) { transform.eulerAngles = rotTo; }
	}

	public void Movescale(float scale, E_PARSER_PARAMETER_IS scalePis, float speed, E_PARSER_PARAMETER_TYPE speedType, bool skip)
	{
		// Reads only x as the current scale, taking the prop's scale to be uniform.
		scaleFrom = transform.localScale.x;
		// The scale argument is always taken, so when the script omits it the parser default of 1
		// is the target.
		scaleTo = scale;
		scaleTime = 0;
		scaleDuration = Duration(speed, speedType);
		movescaleStatus = !skip;
		if (skip) { transform.localScale = Vector3.one * scaleTo; }
	}

	//------------------
	// attachurl
	//------------------
	// Each shown part of the prop can be picked.
	public void AddMeshCollider()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			// Objects that already have a MeshCollider are passed over, so calling this again adds
			// no second collider.
			if (r.gameObject.GetComponent<MeshCollider>() == null) {
				r.gameObject.AddComponent<MeshCollider>();
			}
		}
	}

	private void SetLayerRecursively(GameObject obj, int newLayer)
	{
		obj.layer = newLayer;
		// Recursion reaches every descendant, not only the direct children.
		foreach (Transform child in obj.transform) {
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}
}
