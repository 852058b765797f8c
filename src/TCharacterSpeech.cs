using UnityEngine;

/// <summary>
/// Speech: voice, talk, lip sync, mouth, expression and blink.
/// </summary>
public partial class TCharacter
{
	public void Talk(string name, string text, float lipsync, float speed, float pitch, float intonation, float volume, float param0,
		string paramtype, float texttype, short voiceprofile, float voicequality, float styleid, float lpause, float mpause, float spause,
		float npause, string dicid) { }
	public void OpenMouth(bool on, float degree, float speed, bool skip) { }
	public void Expression(string type, float degree, float speed, bool skip) { }
	public void SetVoice(string name, string voicetype, float adjlevel, float adjlpf, bool adjLevelIsDefault, bool adjLpfIsDefault,
		float speed, float pitch, float intonation, float volume, float param0, float param1, float param2, string paramtype,
		float voicequality, float styleid, float lpause, float mpause, float spause, float npause, string dicid) { }
	public void Talkfile(string filename, float lipsync) { }
	public void Blink(bool on, float frequency) { }
}
