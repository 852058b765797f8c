using UnityEngine;

/// <summary>
/// Poses, pose sequences and motion capture.
/// </summary>
public partial class TCharacter
{
	public void Pose(string pose, float speed, string type, bool skip) { }
	public void Definepose(string pose, string joint, float rx, float ry, float rz, float mx, float my, float mz,
		int rxPis, int ryPis, int rzPis, int mxPis, int myPis, int mzPis, bool relative) { }
	public void Sequencepose(string sequencepose, float speed, bool skip) { }
	public void Definesequencepose(string sequencepose, string pose, float speed, string type) { }
	public void Mocap(TMocap db, string motion, float preresettime, float resettime, string stopmode, float yscale, float xzscale,
		float speed, int repeat, int from, int to, bool ydiff, string jointignored, bool skip) { }
}
