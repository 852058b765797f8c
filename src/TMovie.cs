using UnityEngine;

/// <summary>
/// A movie opened by movie open, shown on a prop's movie plate.
/// </summary>
public class TMovie : MonoBehaviour
{
	bool movieAsync, movieFileLoadAsync;
	bool movieStatus, movieFileLoadStatus;

	public void clearStatus()
	{
		movieStatus = movieFileLoadStatus = false;
	}

	public bool checkAvailability() { return true; }
	public void Play(int repeat, bool skip) { }
	public void Pause() { }
	public void Stop() { }
	public void Resume() { }

	public void setMovieAsync(bool wait) { movieAsync = wait; }
	public bool getMoviePlayAsync() { return movieAsync; }
	public bool getStatusMovie() { return movieStatus; }
	public void setMovieFileLoadAsync(bool wait) { movieFileLoadAsync = wait; }
	public bool getMovieFileLoadAsync() { return movieFileLoadAsync; }
	public bool getStatusMovieFileLoad() { return movieFileLoadStatus; }
}
