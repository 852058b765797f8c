using UnityEngine;
using System;
using System.Globalization;
using DrawingHelper;

public enum DRAWING_TYPE
{
	BASE,
	SETTEXT,
	SETIMAGE
}

/// <summary>
/// An on-screen drawing: a base, a text or an image. Its object is a child of its parent's, so
/// display and delete reach the children. Sizes in percent are of the parent (the screen for a
/// base), a position in percent counts from the parent's centre, and refmode names the point of
/// the drawing that x, y place; a text's height is its font size, in percent of the screen.
/// </summary>
public class TDrawing
{
	public string Name;
	public DRAWING_TYPE Type;
	public TDrawing Parent;
	public GameObject DrawingObject;
	public Rect ScreenRect;		// laid out, in screen pixels from the bottom left
	bool moveAsync, fadeAsync;
	bool moveStatus;

	string x, y, refmode, width, height, align, aspect, filename;
	Color color = Color.white;
	SetTextAtrribute textAttribute;

	string fromX, fromY;
	float moveTime, moveDuration;
	float alpha = 1.0f, fromAlpha, toAlpha;
	float fadeTime, fadeDuration;
	bool fadeStatus;

	GameObject loaderObject;
	TLoadTextures loader;
	bool textureStatus = true;
	float screenWidth = Screen.width, screenHeight = Screen.height;

	public TDrawing(string name, DRAWING_TYPE type, TDrawing parent, string x, string y, string refmode, string height, string width)
	{
		Name = name;
		Type = type;
		Parent = parent;
		this.x = x;
		this.y = y;
		this.refmode = (refmode ?? "").ToLowerInvariant();
		this.height = height;
		this.width = width;
	}

	public void clearStatus()
	{
		moveStatus = false;
	}

	public void setMoveAsync(bool wait) { moveAsync = wait; }
	public bool getMoveAsync() { return moveAsync; }
	public bool getStatusMove() { return moveStatus; }
	public void setFadeAsync(bool wait) { fadeAsync = wait; }
	public bool GetStatusTexture() { return textureStatus; }

	public void OpenBase(float layer, string color)
	{
		DrawingObject = new GameObject(Name);
		DrawingObject.transform.position = new Vector3(0, 0, 10 + layer);
		GUITexture plate = DrawingObject.AddComponent<GUITexture>();
		plate.texture = (Texture2D)Resources.Load("Draw/clear");
		this.color = DrawingAccessories.GetColor(color);
	}

	public void SetText(SetTextAtrribute attribute)
	{
		textAttribute = attribute;
		align = (attribute.Align ?? "").ToLowerInvariant();
		AttachObject();
		GUIText text = DrawingObject.AddComponent<GUIText>();
		text.alignment = align == "left" ? TextAlignment.Left : align == "right" ? TextAlignment.Right : TextAlignment.Center;
		text.anchor = align == "left" ? TextAnchor.UpperLeft : align == "right" ? TextAnchor.UpperRight : TextAnchor.UpperCenter;
		color = DrawingAccessories.GetColor(attribute.BaseColor);
		if ((attribute.HalfTone ?? "").Trim() == "on") {
			color.a = 0.5f;
		}
	}

	/// <summary>
	/// The image loads through TLoadTextures on an object of its own; until it has come, or failed,
	/// GetStatusTexture is false.
	/// </summary>
	public void SetImage(string filename, string align, string aspect)
	{
		this.align = (align ?? "").ToLowerInvariant();
		this.aspect = (aspect ?? "").Trim();
		this.filename = filename;
		AttachObject();
		DrawingObject.AddComponent<GUITexture>();
		loaderObject = new GameObject(Name + "Loader");
		loaderObject.hideFlags = HideFlags.HideInHierarchy;
		loader = loaderObject.AddComponent<TLoadTextures>();
		TFilePath check = loaderObject.GetComponent<TFilePath>();
		string path = filename;
		TFILE_TYPE type = TFILE_TYPE.ANOTHER;
		check.FILENAME_PATH(ref path, ref type);
		if (!check.IMAGEFILEPATH_VALID(path)) {
			UnityEngine.Object.Destroy(loaderObject);
			return;
		}
		loader.SetPath(filename, TFILE_TYPE.ANOTHER);
		loader.StartCoroutine(loader.LoadTexture());
		textureStatus = false;
	}

	void AttachObject()
	{
		DrawingObject = new GameObject(Name);
		if (Parent != null) {
			DrawingObject.transform.parent = Parent.DrawingObject.transform;
			DrawingObject.transform.localPosition = new Vector3(0, 0, 0.1f);
		} else {
			DrawingObject.transform.position = new Vector3(0, 0, 10);
		}
	}

	public void Display(string dispswitch)
	{
		DrawingObject.SetActive((dispswitch ?? "").Trim() != "off");
	}

	public void Move(string x, string y, float speed, bool skip)
	{
		Stop();
		fromX = this.x;
		fromY = this.y;
		this.x = x;
		this.y = y;
		moveTime = 0;
		moveDuration = TMath.Duration(1.0f, speed);
		moveStatus = !skip;
	}

	/// <summary>
	/// A move or fade stops where it is: the place is kept in percent of the parent.
	/// </summary>
	public void Stop()
	{
		if (moveStatus) {
			Rect area = ParentRect(screenWidth, screenHeight);
			Vector2 p = Point(area);
			x = ((p.x - area.x - area.width / 2) / area.width * 100).ToString(CultureInfo.InvariantCulture) + "%";
			y = ((p.y - area.y - area.height / 2) / area.height * 100).ToString(CultureInfo.InvariantCulture) + "%";
			moveStatus = false;
		}
		fadeStatus = false;
	}

	/// <summary>
	/// transparent is in percent: 0% opaque, 100% gone.
	/// </summary>
	public void Fade(string transparent, float speed, bool skip)
	{
		fromAlpha = alpha;
		float percent = DrawingAccessories.GetLength((transparent ?? "").Replace("%", ""), 100.0f, 100.0f);
		toAlpha = Mathf.Clamp01(1.0f - percent / 100.0f);
		fadeTime = 0;
		fadeDuration = TMath.Duration(1.0f, speed);
		fadeStatus = !skip;
		if (skip) {
			alpha = toAlpha;
		}
	}

	/// <summary>
	/// Runs the move, the fade and the image load one frame; true when the layout must be redone.
	/// </summary>
	public bool UpdateDrawing(float deltaTime)
	{
		bool changed = false;
		if (moveStatus) {
			moveTime += deltaTime;
			moveStatus = moveTime < moveDuration;
			changed = true;
		}
		if (fadeStatus) {
			fadeTime += deltaTime;
			alpha = Mathf.Lerp(fromAlpha, toAlpha, TMath.Ease("uniform", fadeTime / fadeDuration));
			fadeStatus = fadeTime < fadeDuration;
			changed = true;
		}
		if (!textureStatus) {
			Texture texture = loader.GetTexture();
			if (texture != null || loader.CheckTextureloaderror() != 0) {
				if (texture != null && string.IsNullOrEmpty(texture.name)) {
					texture.name = filename;
				}
				DrawingObject.GetComponent<GUITexture>().texture = texture;
				UnityEngine.Object.Destroy(loaderObject);
				textureStatus = true;
				changed = true;
			}
		}
		return changed;
	}

	public void Destroy()
	{
		UnityEngine.Object.Destroy(loaderObject);
		UnityEngine.Object.DestroyImmediate(DrawingObject);
	}

	Rect ParentRect(float screenWidth, float screenHeight)
	{
		return Parent != null ? Parent.ScreenRect : new Rect(0, 0, screenWidth, screenHeight);
	}

	// The point that x, y give, part way along a running move.
	Vector2 Point(Rect area)
	{
		float px, py;
		DrawingAccessories.GetXYPosition(x, y, area.width, area.height, out px, out py);
		if (moveStatus) {
			float fx, fy;
			DrawingAccessories.GetXYPosition(fromX, fromY, area.width, area.height, out fx, out fy);
			float t = TMath.Ease("uniform", moveTime / moveDuration);
			px = Mathf.Lerp(fx, px, t);
			py = Mathf.Lerp(fy, py, t);
		}
		return new Vector2(area.x + px, area.y + py);
	}

	/// <summary>
	/// Places the drawing on its parent (laid out before it) for a screen of this size.
	/// </summary>
	public void Layout(float screenWidth, float screenHeight)
	{
		this.screenWidth = screenWidth;
		this.screenHeight = screenHeight;
		Rect area = ParentRect(screenWidth, screenHeight);
		float w, h;
		DrawingAccessories.GetPlaneSize(width, height, area.width, area.height, out w, out h);
		float a = alpha * (Parent != null ? Parent.Alpha() : 1.0f);
		if (Type == DRAWING_TYPE.SETTEXT) {
			GUIText text = DrawingObject.GetComponent<GUIText>();
			text.fontSize = DrawingAccessories.GetFontSize(height, screenHeight);
			text.text = Wrap(text, textAttribute.Text, w);
			h = text.GetScreenRect().height;
		}
		if (Type == DRAWING_TYPE.SETIMAGE) {
			Texture texture = DrawingObject.GetComponent<GUITexture>().texture;
			if (texture != null && aspect != "off" && texture.width > 0 && texture.height > 0) {
				float scale = Math.Min(w / texture.width, h / texture.height);
				w = texture.width * scale;
				h = texture.height * scale;
			}
		}
		Vector2 p = Point(area);
		float left = refmode.Contains("left") ? p.x : refmode.Contains("right") ? p.x - w : p.x - w / 2;
		float bottom = refmode.Contains("bottom") ? p.y : refmode.Contains("top") ? p.y - h : p.y - h / 2;
		ScreenRect = new Rect(left, bottom, w, h);

		if (Type == DRAWING_TYPE.SETTEXT) {
			GUIText text = DrawingObject.GetComponent<GUIText>();
			float tx = align == "left" ? left : align == "right" ? left + w : left + w / 2;
			text.pixelOffset = new Vector2(tx, bottom + h);
			text.material.color = new Color(color.r, color.g, color.b, color.a * a);
		} else {
			GUITexture plate = DrawingObject.GetComponent<GUITexture>();
			plate.pixelInset = ScreenRect;
			plate.color = new Color(color.r, color.g, color.b, color.a * a);
		}
	}

	float Alpha()
	{
		return alpha * (Parent != null ? Parent.Alpha() : 1.0f);
	}

	// Breaks the text into lines no wider than width: at spaces, or inside a word that alone is wider.
	static string Wrap(GUIText measure, string text, float width)
	{
		string[] words = (text ?? "").Trim().Split(' ');
		string result = "", line = "";
		foreach (string word in words) {
			string next = line == "" ? word : line + " " + word;
			measure.text = next;
			if (line == "" || measure.GetScreenRect().width <= width) {
				line = next;
				continue;
			}
			result += line + "\n";
			line = word;
		}
		string broken = "";
		foreach (string l in (result + line).Split('\n')) {
			string part = "";
			foreach (char c in l) {
				measure.text = part + c;
				if (part != "" && measure.GetScreenRect().width > width) {
					broken += part + "\n";
					part = "";
				}
				part += c;
			}
			broken += part + "\n";
		}
		return broken.TrimEnd('\n');
	}
}
