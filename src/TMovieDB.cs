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
		return (pos != -1) ? movieinstance[pos] : null;
	}

	public void addMovie(string name, string filename) { }

	public void deleteAllMovies() { }
}
