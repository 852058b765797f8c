using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Turns a file name from a script into the path and source kind the loaders use: a URL, a
/// file:// URL to a local file, or a Resources path.
/// </summary>
public class TFilePath : MonoBehaviour
{
	public static string datasearchpath = "";

	static readonly string[] movieext = { ".ogv", ".ogg" };
	static readonly string[] imageext = { ".png", ".jpg", ".jpeg" };

	/// <summary>
	/// Rewrites path and type in place. http(s) stays a URL; file:// and absolute paths become a
	/// LOCALFILE URL; a relative name found under datasearchpath becomes a LOCALFILE URL there,
	/// else a RESOURCE path without extension.
	/// </summary>
	public string FILENAME_PATH(ref string path, ref TFILE_TYPE type)
	{
		string p = (path ?? "").Trim();
		if(p.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || p.StartsWith("https://", StringComparison.OrdinalIgnoreCase)){
			type = TFILE_TYPE.URL;
		}else if(p.StartsWith("file://", StringComparison.OrdinalIgnoreCase)){
			type = TFILE_TYPE.LOCALFILE;
		}else if(IsAbsolute(p)){
			p = FileURL(p);
			type = TFILE_TYPE.LOCALFILE;
		}else{
			string found = Search(p);
			if(found != null){
				p = found;
				type = TFILE_TYPE.LOCALFILE;
			}else{
				p = DropExtension(p.Replace('\\', '/'));
				type = TFILE_TYPE.RESOURCE;
			}
		}
		path = p;
		return p;
	}

	public bool MOVIEFILEPATH_VALID(string path)
	{
		return Valid(path, movieext, "movie");
	}

	public bool IMAGEFILEPATH_VALID(string path)
	{
		return Valid(path, imageext, "image");
	}

	// A Resources path has no extension; the loader picks the asset by its type.
	bool Valid(string path, string[] exts, string kind)
	{
		if(string.IsNullOrEmpty(path)){
			TError.Log(gameObject, "No " + kind + " file given");
			return false;
		}
		string p = path.Split('?')[0];
		string ext = Path.GetExtension(p.Substring(p.LastIndexOfAny(new char[]{'/', '\\'}) + 1)).ToLowerInvariant();
		if(ext == "" || Array.IndexOf(exts, ext) >= 0){ return true; }
		TError.Log(gameObject, "Not a " + kind + " file (" + string.Join(", ", exts) + "): " + path);
		return false;
	}

	static bool IsAbsolute(string p)
	{
		if(p.Length > 2 && char.IsLetter(p[0]) && p[1] == ':' && (p[2] == '\\' || p[2] == '/')){ return true; }
		return p.StartsWith("/") || p.StartsWith("\\\\");
	}

	static string FileURL(string p)
	{
		p = p.Replace('\\', '/');
		return p.StartsWith("/") ? "file://" + p : "file:///" + p;
	}

	static string DropExtension(string p)
	{
		int slash = p.LastIndexOf('/');
		int dot = p.LastIndexOf('.');
		return dot > slash + 1 ? p.Substring(0, dot) : p;
	}

	/// <summary>
	/// Looks for the name under datasearchpath, as given or with any extension. Models and
	/// property XML are named without one and their callers add it, so then the path is kept
	/// without it; a lone sound, image or movie match keeps its extension.
	/// </summary>
	static string Search(string p)
	{
		string dir = datasearchpath;
		if(string.IsNullOrEmpty(dir) || p == ""){ return null; }
		if(dir.StartsWith("file://", StringComparison.OrdinalIgnoreCase)){ dir = dir.Substring(7); }
		try{
			string full = Path.GetFullPath(Path.Combine(dir, p.Replace('\\', '/')));
			if(File.Exists(full)){ return FileURL(full); }
			string folder = Path.GetDirectoryName(full);
			if(Path.GetExtension(full) != "" || !Directory.Exists(folder)){ return null; }
			string[] files = Directory.GetFiles(folder, Path.GetFileName(full) + ".*");
			if(files.Length == 0){ return null; }
			if(files.Length == 1 && Array.IndexOf(new string[]{".wav", ".ogg", ".ogv", ".png", ".jpg", ".jpeg"}, Path.GetExtension(files[0]).ToLowerInvariant()) >= 0){
				return FileURL(files[0]);
			}
			return FileURL(full);
		}catch(Exception){
			return null;
		}
	}
}
