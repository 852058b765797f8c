using UnityEngine;

/// <summary>
/// Locomotion: walk, step, stop, sit, stand and jump.
/// </summary>
public partial class TCharacter
{
	public void Walk(int step, float speed, float stride, float raise, float updown, float bodyswing, float armswing, float headswing,
		float waistlevel, bool skip, bool rstride, bool rraise, bool rupdown, bool rbodyswing, bool rarmswing, bool rheadswing,
		bool rwaistlevel) { }
	public void Walk(float x, float y, float z, float speed, float stride, float raise, float updown, float bodyswing, float armswing,
		float headswing, float waistlevel, bool skip, bool rstride, bool rraise, bool rupdown, bool rbodyswing, bool rarmswing,
		bool rheadswing, bool rwaistlevel) { }
	public void Step(float x, float y, float z, float speed, float raise, string type, float updown, float bodyswing, float armswing,
		float headswing, float waistlevel, bool skip, bool rraise, bool rupdown, bool rbodyswing, bool rarmswing, bool rheadswing,
		bool rwaistlevel) { }
	public void Stop(float speed, bool skip) { }
	public void Sit(float speed, float hiplevel, float hipposition, bool skip, bool rhiplevel, bool rhipposition) { }
	public void Stand(float speed, bool skip) { }
	public void Jump(float x, float y, float z, float d, float height, float speed, float spin, string mode, bool skip) { }
}
