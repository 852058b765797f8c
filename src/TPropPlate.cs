/*
 * Carries the plate part of a prop: one child object, m_plate, rebuilt by MakePlate for each open,
 * whose renderer's material shows an image, an animation frame, a movie texture or a webcam
 * texture. Image and animation loads go through LoadImage, which leaves its result in the field
 * m_image, so each caller reads that field right after its yield return. An animation plate keeps
 * its loaded frames and steps through them from Update via UpdateAnimationPlate while
 * AnimationPlay has switched it on. The status flags, the layer name and m_loadFailed belong to
 * the other part of the class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

/// <summary>
/// The prop's plates: an image, an animation (images in turn), a movie or a webcam picture on a
/// plate hsize by vsize metres.
/// </summary>
public partial class TProp
{
	/// <summary>
	/// Added by initialize in the other part of the class and reused for every image load.
	/// </summary>
	private TLoadTextures m_loadTexture;
	private GameObject m_plate;
	private Texture m_image;

	/* animation plate */
	private List<Texture> m_frames;
	private float m_fps;
	private float m_animTime;
	private bool m_animPlaying;

	private GameObject MakePlate(string platename, float hsize, float vsize)
	{
		if (m_plate != null) {
			// A prop has one plate at a time; Destroy takes effect at the end of the frame.
			Destroy(m_plate);
		}
		m_plate = new GameObject(platename);
		m_plate.transform.parent = transform;
		m_plate.transform.localPosition = Vector3.zero;
		m_plate.transform.localRotation = Quaternion.identity;
		// The plate's size lives in its local scale, hsize wide and vsize high; KeepAspect may
		// change one of the two.
		m_plate.transform.localScale = new Vector3(hsize, vsize, 1.0f);
		m_plate.AddComponent<MeshRenderer>();
		m_plate.layer = LayerMask.NameToLayer(_layername);
		return m_plate;
	}

	private void ShowOnPlate(Texture texture)
	{
		// Writes into the shared material, so any other renderer using that material shows the
		// same texture.
		m_plate.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = texture;
	}

	// "hsize" keeps the width and "vsize" the height, the other side following the image's
	// proportions; otherwise the image fills hsize by vsize.
	private void KeepAspect(string aspect, Texture texture)
	{
		Vector3 s = m_plate.transform.localScale;
		if (aspect == "hsize") {
			// With hsize 2 and a 640 by 480 image, the height becomes 2 * 480 / 640 = 1.5.
			s.y = s.x * texture.height / texture.width;
		} else if (aspect == "vsize") {
			// Any other aspect value, including the empty default, leaves the plate at hsize by
			// vsize.
			s.x = s.y * texture.width / texture.height;
		}
		m_plate.transform.localScale = s;
	}

	// Leaves the image in m_image, or null when it could not be loaded.
	private IEnumerator LoadImage(string filename)
	{
		// Cleared first so a failed load leaves null instead of the image from an earlier call.
		m_image = null;
		if (!GetComponent<TFilePath>().IMAGEFILEPATH_VALID(filename)) {
			// A path that fails the check ends the load without a log message.
			yield break;
		}
		m_loadTexture.SetPath(filename, TFILE_TYPE.ANOTHER);
		StartCoroutine(m_loadTexture.LoadTexture());
		while (m_loadTexture.GetTexture() == null && m_loadTexture.CheckTextureloaderror() == 0) {
			yield return null;
		}
		m_image = m_loadTexture.GetTexture();
		if (m_image != null) {
			// Named after the file name without folder or extension.
			m_image.name = Path.GetFileNameWithoutExtension(filename);
		} else {
			TError.Log(gameObject, "ERROR: prop " + name + " could not load image " + filename);
		}
	}

	//--------------------
	// image plate
	//--------------------
	public void OpenImagePlate(string name, string filename, float hsize, float vsize, string aspect)
	{
		openimageplateStatus = true;
		StartCoroutine(LoadImagePlate(name, filename, hsize, vsize, aspect));
	}

	private IEnumerator LoadImagePlate(string platename, string filename, float hsize, float vsize, string aspect)
	{
		yield return StartCoroutine(LoadImage(filename));
		if (m_image == null) {
			// On failure no plate is made, and any plate from an earlier open stays as it was.
			m_loadFailed = true;
		} else {
			MakePlate(platename, hsize, vsize);
			ShowOnPlate(m_image);
			KeepAspect(aspect, m_image);
		}
		openimageplateStatus = false;
	}

	//--------------------
	// animation plate
	//--------------------
	// The JSON file is a list of image file names, shown in that order.
	public void OpenAnimationPlate(string jsonfile, float hsize, float vsize, string aspect, float fps)
	{
		openAnimationimageplateStatus = true;
		StartCoroutine(LoadAnimationPlate(jsonfile, hsize, vsize, aspect, fps));
	}

	private IEnumerator LoadAnimationPlate(string jsonfile, float hsize, float vsize, string aspect, float fps)
	{
		string path = jsonfile;
		TFILE_TYPE type = TFILE_TYPE.ANOTHER;
		GetComponent<TFilePath>().FILENAME_PATH(ref path, ref type);
		string text = null;
		if (type == TFILE_TYPE.RESOURCE) {
			TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
			if (asset != null) { text = asset.text; }
		} else {
			WWW www = new WWW(path);
			yield return www;
			// On a fetch error text stays null; Deserialize then throws, and the catch turns that
			// into the same failure as unreadable JSON.
			if (string.IsNullOrEmpty(www.error)) { text = www.text; }
		}
		string[] files = null;
		try {
			files = JsonSerializer.Deserialize<string[]>(text);
		} catch (System.Exception) {
			files = null;
		}
		// An empty list fails as well, since the plate needs a first frame.
		if (files == null || files.Length == 0) {
			TError.Log(gameObject, "ERROR: prop " + name + " could not read the image list " + jsonfile);
			m_loadFailed = true;
			openAnimationimageplateStatus = false;
			yield break;
		}
		m_frames = new List<Texture>();
		foreach (string file in files) {
			// Frames load one after another, each waiting for the one before, and the first
			// failure ends the whole open.
			yield return StartCoroutine(LoadImage(file));
			if (m_image == null) {
				m_loadFailed = true;
				openAnimationimageplateStatus = false;
				yield break;
			}
			m_frames.Add(m_image);
		}
		m_fps = fps;
		m_animTime = 0;
		// The plate object takes the prop's own name, as this method gets no plate name.
		MakePlate(name, hsize, vsize);
		ShowOnPlate(m_frames[0]);
		// The first frame alone sets the plate's proportions.
		KeepAspect(aspect, m_frames[0]);
		openAnimationimageplateStatus = false;
	}

	public void AnimationPlay(bool on)
	{
		// m_animTime is not reset here, so switching play back on resumes where it stopped.
		m_animPlaying = on;
	}

	// Loops through the frames while playing; stopped, the plate keeps its frame.
	private void UpdateAnimationPlate()
	{
		if (!m_animPlaying || m_frames == null || m_plate == null) {
			return;
		}
		m_animTime += Time.deltaTime;
		// At 30 fps after 0.5 s the index is 15, and with 10 frames 15 % 10 shows frame 5, so
		// playback loops.
		ShowOnPlate(m_frames[(int)(m_animTime * m_fps) % m_frames.Count]);
	}

	//--------------------
	// movie plate
	//--------------------
	public void OpenMoviePlate(string name, ref TMovie movie, float hsize, float vsize)
	{
		MakePlate(name, hsize, vsize);
		// The texture is read once here; a movie still loading gives null, and the plate is not
		// updated when the load finishes.
		ShowOnPlate(movie.GetMovieTexture());
	}

	//--------------------
	// webcam plate
	//--------------------
	public void OpenWebCamPlate(string name, float hsize, float vsize, string device)
	{
		// TWebCamera finds the renderer MakePlate added; the picture runs only once its Play is
		// called.
		MakePlate(name, hsize, vsize).AddComponent<TWebCamera>().initialize(device);
	}
}
