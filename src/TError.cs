using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Collects error messages, each naming the script line that was playing when it was logged.
/// </summary>
public static class TError
{
	static string[] tvmldata;
	static int playrow = -1;
	static List<string> errors = new List<string>();

	public static void SetTVMLData(string[] data)
	{
		tvmldata = data;
	}

	public static void SetPlayRow(int row)
	{
		playrow = row;
	}

	public static void Log(string message)
	{
		Add(message);
	}

	public static void Log(GameObject obj, string message)
	{
		Add((obj != null ? obj.name + ": " : "") + message);
	}

	public static void Log(GameObject obj, string message, Exception e)
	{
		Add((obj != null ? obj.name + ": " : "") + message + (e != null ? " (" + e.Message + ")" : ""));
	}

	/// <summary>
	/// Every message since ResetError, one a line.
	/// </summary>
	public static string GetError()
	{
		return string.Join("\n", errors);
	}

	public static void ResetError()
	{
		errors.Clear();
	}

	static void Add(string message)
	{
		// Rows are 0-based in the engine; the message counts lines from 1, as a user does.
		if(tvmldata != null && playrow >= 0 && playrow < tvmldata.Length){
			message = "line " + (playrow + 1) + " \"" + tvmldata[playrow].TrimEnd('\r') + "\": " + message;
		}
		errors.Add(message);
		Debug.LogError(message);
	}
}
