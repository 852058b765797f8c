/*
 * Loads a still texture or a movie texture from Resources, a local file or a URL, with an error
 * flag per kind that callers read after yielding on LoadTexture or LoadMovieTexture. SetPath must
 * come first; it normalizes the path and type through TFilePath and clears both previous results.
 * Each core method checks the path with TFilePath, starts one loader coroutine without waiting for
 * it, and then polls every frame until the loader sets the result or its error flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(TFilePath))]
public class TLoadTextures : MonoBehaviour {
	
	TFilePath m_fileScript;
	Texture m_texture;
	MovieTexture m_movieTexture;

	string m_filepath;
	TFILE_TYPE	m_filetype;
	
	/// <summary>
	/// 0 while loading or after success, 1 after a failed or invalid load; each is reset at the
	/// start of its own load.
	/// </summary>
	int textureloaderror;
	int movietextureloaderror;

	void Awake () {
		m_fileScript = gameObject.AddComponent<TFilePath>();
		m_filetype = TFILE_TYPE.ANOTHER;

		textureloaderror = 0;
		movietextureloaderror = 0;

	}
	
	public void SetPath (string filepath, TFILE_TYPE filetype) {
		m_fileScript.FILENAME_PATH (ref filepath, ref filetype);
		
		m_filepath = filepath;
		m_filetype = filetype;
		m_texture = null;
		m_movieTexture = null;
	}
	
	public IEnumerator LoadMovieTexture () {
		yield return StartCoroutine (LoadMovieTexture_core ());
	}
	
	public MovieTexture GetMovieTexture () {
		return m_movieTexture;
	}

	public int CheckMovietextureloaderror(){
		return movietextureloaderror;
	}

	IEnumerator LoadMovieTexture_core () {
		movietextureloaderror=0;
		m_movieTexture = null;
		// An invalid path or type starts no loader and counts as a failure.
		if (m_fileScript.MOVIEFILEPATH_VALID (m_filepath)) {
			switch (m_filetype) {
			case TFILE_TYPE.RESOURCE:
				StartCoroutine (LoadMovieFromResource (m_filepath));
				break;
			case TFILE_TYPE.LOCALFILE:
				StartCoroutine (LoadMovieTextureFromURL (m_filepath));
				break;
			case TFILE_TYPE.URL:
				StartCoroutine (LoadMovieTextureFromURL (m_filepath));
				break;
			default:
				movietextureloaderror=1;
				break;
			}

		} else {
			movietextureloaderror=1;
		}

		// The wait ends once some loader sets m_movieTexture or the load has failed.
		while (m_movieTexture == null && movietextureloaderror == 0) {
			yield return 0;
		}

	}
	
	IEnumerator LoadMovieFromResource (string filepath) {
		m_movieTexture = Resources.Load (filepath, typeof (MovieTexture)) as MovieTexture;

		if (m_movieTexture == null) {
			movietextureloaderror=1;
			TError.Log (gameObject,"ERROR: faild loading movie from Resource!");
		}

		yield return new WaitForEndOfFrame ();
	}

	IEnumerator LoadMovieTextureFromURL (string url) {
		WWW m_www = new WWW (url);
		
		// Polls each frame until the request has finished.
		while (!m_www.isDone) {
			yield return 0;
		}
		yield return m_www;
		
		if(m_www.error == null){
			// A response without an error may still carry no movie, which is treated as a failure.
			m_movieTexture = m_www.movie;
			if(m_movieTexture==null){
				movietextureloaderror=1;
				TError.Log (gameObject,"ERROR: faild to load movietexture");
			}
		}else{
			movietextureloaderror=1;
			TError.Log (gameObject,m_www.error);
		}		
			
	}
	
	
	public IEnumerator LoadTexture () {
		yield return StartCoroutine (LoadTexture_core ());
	}

	public Texture GetTexture () {
		return m_texture;
	}
	
	public int CheckTextureloaderror(){
		return textureloaderror;
	}

	IEnumerator LoadTexture_core () {
		textureloaderror=0;
		m_texture=null;
		// As with movies, an invalid path or type counts as a failure, and the wait below ends
		// on the texture or a failure.
		if (m_fileScript.IMAGEFILEPATH_VALID (m_filepath)) {
			switch (m_filetype) {
			case TFILE_TYPE.RESOURCE:
				StartCoroutine (LoadImageFromResource (m_filepath));
				break;
			case TFILE_TYPE.LOCALFILE:
				StartCoroutine (LoadImageTextureFromURL (m_filepath));
				break;
			case TFILE_TYPE.URL:
				StartCoroutine (LoadImageTextureFromURL (m_filepath));
				break;
			default:
				textureloaderror=1;
				break;
			}

		} else {
			textureloaderror=1;
		}

		while (m_texture == null && textureloaderror == 0) {
			yield return 0;
		}
	 
	}
	
	IEnumerator LoadImageFromResource (string filepath) {
		m_texture = Resources.Load (filepath, typeof (Texture)) as Texture;
		
		if (m_texture == null) {
			TError.Log (gameObject,"ERROR: faild loading texture from Resource!");
			textureloaderror=1;
		}

		yield return new WaitForEndOfFrame ();
	
	}
	
	IEnumerator LoadImageTextureFromURL (string url) {
		WWW m_www = new WWW (url);
		
		while (!m_www.isDone) {
			// Image requests are polled every 0.1 seconds rather than every frame.
			yield return new WaitForSeconds(0.1f);
		}
		yield return m_www;
		
		// An empty error string counts as success here, while the movie loader only accepts null.
		if (string.IsNullOrEmpty(m_www.error)) {
			Texture2D tmp=m_www.texture;		
			// Copies the downloaded pixels into a new Texture2D, which by default has mipmaps;
			// Apply(true) uploads the pixels and rebuilds those mipmaps, and the downloaded
			// texture is destroyed so only the copy remains.
			Texture2D ntmp=new Texture2D(tmp.width, tmp.height);
			ntmp.SetPixels(tmp.GetPixels());
			ntmp.Apply(true);
			Destroy(tmp);
			m_texture=ntmp;
		}else{
			TError.Log (gameObject,m_www.error);
			textureloaderror=1;
		}
		// Disposed on both paths, after the texture has been copied or the error logged.
		m_www.Dispose();


	}

}
