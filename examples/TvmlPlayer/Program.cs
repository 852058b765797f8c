using System;
using System.IO;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host's part: builds the scene, runs frames at a fixed step until the script ends, prints
/// each script line as it begins, then the error text and the scene dump.
/// Usage: TvmlPlayer [script] [data folder]
/// </summary>
public static class Program
{
	const float Step = 1.0f / 30.0f;

	public static int Main(string[] args)
	{
		string script = args.Length > 0 ? args[0] : "examples/TvmlPlayer/sample.tvml";
		string data = args.Length > 1 ? args[1] : null;
		string[] lines = File.ReadAllLines(script);

		GameObject tvml = new GameObject("tvml");
		tvmlengine engine = tvml.AddComponent<tvmlengine>();
		tvml.AddComponent<AudioListener>();
		TPlayer player = tvml.AddComponent<TPlayer>();
		player.scriptFile = script;
		player.dataSearchPath = data;

		int shown = -1;
		do {
			float t = Time.time;
			Host.RunFrame(Step);
			int line = engine.getLinenumber();
			if (line != shown && line >= 0 && line < lines.Length && lines[line].Trim().Length > 0) {
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[t={0:0.00}s] line {1}: {2}", t, line + 1, lines[line].Trim()));
			}
			shown = line;
		} while (engine.getStatusPlay());

		Console.WriteLine("Errors:");
		Console.WriteLine(engine.getErrorMessage());
		Console.WriteLine("Scene:");
		Console.WriteLine(Host.DumpScene());
		return 0;
	}
}
