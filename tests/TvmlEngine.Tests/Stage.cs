using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the scene as the example does (a "tvml" object with the engine, an AudioListener and the
/// start) and runs frames.
/// </summary>
public class Stage
{
	public const float Step = 1.0f / 30.0f;
	public tvmlengine Engine;

	public Stage(string script, string dataSearchPath = null)
	{
		Host.Reset();
		TError.ResetError();
		string file = Path.GetTempFileName();
		File.WriteAllText(file, script);
		GameObject tvml = new GameObject("tvml");
		Engine = tvml.AddComponent<tvmlengine>();
		tvml.AddComponent<AudioListener>();
		TPlayer player = tvml.AddComponent<TPlayer>();
		player.scriptFile = file;
		player.dataSearchPath = dataSearchPath;
		Host.RunFrame(Step);
	}

	public void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += Step) {
			Host.RunFrame(Step);
		}
	}

	/// <summary>
	/// Runs until playback stops; returns the script time that took.
	/// </summary>
	public float RunToEnd(float limit = 60.0f)
	{
		float t = 0;
		while (Engine.getStatusPlay() && t < limit) {
			Host.RunFrame(Step);
			t += Step;
		}
		return t;
	}
}
