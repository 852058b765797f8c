/*
 * Keeps movies in two parallel lists, mname and movieinstance, that share one index, with nummovie
 * counting them. addMovie gives each movie a new GameObject carrying a TMovie and starts its load;
 * deleteAllMovies destroys those objects and empties both lists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ムービーのデータベース管理クラス
/// </summary>
public class TMovieDB : MonoBehaviour
{
	List<string> mname;
	List<TMovie> movieinstance;
	public int nummovie;

	void Awake()
	{
		initialize();
	}

	public void initialize()
	{
		mname = new List<string>();
		movieinstance = new List<TMovie>();
		nummovie = 0;
	}

	public TMovie getMovieByid(int id)
	{
		return movieinstance[id];
	}

	public TMovie getMovieByname(string tname)
	{
		int pos = mname.IndexOf(tname);
		// IndexOf finds the first match, so when two movies share a name the earlier one is
		// returned.
		return (pos != -1) ? movieinstance[pos] : null;
	}

	/// <summary>
	/// Each movie gets an object of its own, named after it, that loads its file.
	/// </summary>
	public void addMovie(string name, string filename)
	{
		GameObject obj = new GameObject(name);
		mname.Add(name);
		movieinstance.Add(obj.AddComponent<TMovie>());
		movieinstance[nummovie].initialize(filename);
		nummovie = nummovie + 1;
	}

	public void deleteAllMovies()
	{
		foreach (TMovie m in movieinstance) {
			if (m != null) { Destroy(m.gameObject); }
		}
		mname.Clear();
		movieinstance.Clear();
		nummovie = 0;
	}
}
