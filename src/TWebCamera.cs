using UnityEngine;

/// <summary>
/// A webcam picture on a prop's plate.
/// </summary>
public class TWebCamera : MonoBehaviour
{
	private WebCamTexture m_texture;

	/// <summary>
	/// Shows the named device on the plate's renderer; a name that no device has takes the first.
	/// </summary>
	public void initialize(string device)
	{
		string use = WebCamTexture.devices[0].name;
		foreach (WebCamDevice d in WebCamTexture.devices) {
			if (d.name == device) { use = device; }
		}
		m_texture = new WebCamTexture(use);
		GetComponent<Renderer>().sharedMaterial.mainTexture = m_texture;
	}

	public void Play() { m_texture.Play(); }
	public void Pause() { m_texture.Pause(); }
	public void Stop() { m_texture.Stop(); }
	public void Resume() { m_texture.Play(); }
}
