using UnityEngine;

/// <summary>
/// Motions of the head and body: gaze, look, turn, tumble, bow, shake, swing, gestures, actions and moves.
/// </summary>
public partial class TCharacter
{
	public void Gaze(float rx, float ry, float rz, float speed, string type, bool skip) { }
	public void Action(string action, float layer, string wrapmode, float speed, float degree, bool skip) { }
	public void Shake(bool on, float degree) { }
	public void Swing(bool on, float speed, float degree, string type) { }
	public void Turn(float d, float speed, string type, string mode, bool skip) { }
	public void Tumble(float rx, float rz, float speed, bool skip) { }
	public void Bow(float speed, float level, string type, bool skip) { }
	public void Look(object target, float speed, string type, bool track, bool skip) { }
	public void Gesture(bool on, string type, float speed, float degree) { }
	public void MoveThrow(float vx, float vy, float vz, float v0, float ylevel, float bounce, float gravity) { }
	public void Move(float x, float y, float z, float rx, float ry, float rz, float speed, E_CHARACTER_MOVE_TYPE type,
		E_PARSER_PARAMETER_IS xPis, E_PARSER_PARAMETER_IS yPis, E_PARSER_PARAMETER_IS zPis, E_PARSER_PARAMETER_IS rxPis,
		E_PARSER_PARAMETER_IS ryPis, E_PARSER_PARAMETER_IS rzPis, bool skip) { }
	public void Autogesture(bool on, string type) { }
}
