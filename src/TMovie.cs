using UnityEngine;
using System.Collections;

/// <summary>
/// A movie opened by movie open, shown on a prop's movie plate.
/// </summary>
public class TMovie : MonoBehaviour
{
	bool movieAsync, movieFileLoadAsync;
	bool movieStatus, movieFileLoadStatus;

	private TLoadTextures m_loadTexture;
	private MovieTexture m_movieTexture;
	private bool m_paused;
	private int m_repeat;
	private int m_played;

	/// <summary>
	/// Starts loading the file; like a model, the script waits for the load.
	/// </summary>
	public void initialize(string filename)
	{
		m_loadTexture = gameObject.AddComponent<TLoadTextures>();
		movieFileLoadStatus = true;
		movieFileLoadAsync = true;
		StartCoroutine(LoadMovie(filename));
	}

	private IEnumerator LoadMovie(string filename)
	{
		if (GetComponent<TFilePath>().MOVIEFILEPATH_VALID(filename)) {
			m_loadTexture.SetPath(filename, TFILE_TYPE.ANOTHER);
			StartCoroutine(m_loadTexture.LoadMovieTexture());
			while (m_loadTexture.GetMovieTexture() == null && m_loadTexture.CheckMovietextureloaderror() == 0) {
				yield return null;
			}
			m_movieTexture = m_loadTexture.GetMovieTexture();
		}
		if (m_movieTexture == null) {
			TError.Log(gameObject, "ERROR: movie " + name + " could not load " + filename);
		}
		movieFileLoadStatus = false;
	}

	public MovieTexture GetMovieTexture()
	{
		return m_movieTexture;
	}

	public void clearStatus()
	{
		movieStatus = movieFileLoadStatus = false;
	}

	public bool checkAvailability() { return m_movieTexture != null; }

	// Each time the movie ends it starts again until it has played repeat times.
	void Update()
	{
		if (!movieStatus || m_paused || m_movieTexture.isPlaying) {
			return;
		}
		m_played++;
		if (m_played < m_repeat) {
			m_movieTexture.Play();
		} else {
			movieStatus = false;
		}
	}

	/// <summary>
	/// Plays the movie repeat times from its start, 0 for ever.
	/// </summary>
	public void Play(int repeat, bool skip)
	{
		if (m_movieTexture == null || skip) {
			return;
		}
		m_movieTexture.Stop();
		m_movieTexture.loop = (repeat == 0);
		m_movieTexture.Play();
		m_repeat = repeat;
		m_played = 0;
		m_paused = false;
		movieStatus = true;
	}

	public void Pause()
	{
		if (!movieStatus) {
			return;
		}
		m_movieTexture.Pause();
		m_paused = true;
	}

	public void Stop()
	{
		if (m_movieTexture == null) {
			return;
		}
		m_movieTexture.Stop();
		m_paused = false;
		movieStatus = false;
	}

	public void Resume()
	{
		if (!m_paused) {
			return;
		}
		m_movieTexture.Play();
		m_paused = false;
	}

	public void setMovieAsync(bool wait) { movieAsync = wait; }
	public bool getMoviePlayAsync() { return movieAsync; }
	public bool getStatusMovie() { return movieStatus; }
	public void setMovieFileLoadAsync(bool wait) { movieFileLoadAsync = wait; }
	public bool getMovieFileLoadAsync() { return movieFileLoadAsync; }
	public bool getStatusMovieFileLoad() { return movieFileLoadStatus; }
}
