using UnityEngine;

/// <summary>
/// A webcam picture on a prop's plate.
/// </summary>
public class TWebCamera : MonoBehaviour
{
	public void Play() { }
	public void Pause() { }
	public void Stop() { }
	public void Resume() { }
}
