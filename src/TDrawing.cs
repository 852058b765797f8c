using UnityEngine;

public enum DRAWING_TYPE
{
	BASE,
	SETTEXT,
	SETIMAGE
}

/// <summary>
/// An on-screen drawing: a base, a text or an image.
/// </summary>
public class TDrawing
{
	public string Name;
	public DRAWING_TYPE Type;
	bool moveAsync, fadeAsync;
	bool moveStatus;

	public void clearStatus()
	{
		moveStatus = false;
	}

	public void setMoveAsync(bool wait) { moveAsync = wait; }
	public bool getMoveAsync() { return moveAsync; }
	public bool getStatusMove() { return moveStatus; }
	public void setFadeAsync(bool wait) { fadeAsync = wait; }
	public bool GetStatusTexture() { return true; }

	public void Display(string dispswitch) { }
	public void Move(string x, string y, float speed, bool skip) { }
	public void Stop() { }
	public void Fade(string transparent, float speed, bool skip) { }
}
