/*
 * Keeps every on-screen drawing in one list, creating, replacing and deleting them by name. Each
 * OpenBase, SetText or SetImage call builds the new drawing, deletes any old drawing of that name
 * together with its children, then Add sets its layer and lays it out at once. Update advances
 * each drawing by one frame and lays out the whole list again when any of them changed;
 * UpdateServer does the same when the viewport size changes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 描画のデータベース管理クラス
/// </summary>
public class TDrawingDB : MonoBehaviour
{
	public List<TDrawing> DrawingServer = new List<TDrawing>();
	private string _layername = "Default";
	private float screenWidth = Screen.width;
	private float screenHeight = Screen.height;

	void Update()
	{
		bool changed = false;
		foreach (TDrawing drawing in DrawingServer) {
			// The |= operator, unlike ||, still advances every drawing after one has already
			// reported a change.
			changed |= drawing.UpdateDrawing(Time.deltaTime);
		}
		if (changed) {
			LayoutAll();
		}
	}

	/// <summary>
	/// Width and height are fractions of the full screen, as for the camera viewport.
	/// </summary>
	public void UpdateServer(float width, float height)
	{
		// For example, 0.5 and 1 on a 1920 by 1080 screen lay drawings out on a 960 by 1080 area.
		screenWidth = Screen.width * width;
		screenHeight = Screen.height * height;
		LayoutAll();
	}

	// Parents come before their children in the list, so each is laid out on its parent's new place.
	public void LayoutAll()
	{
		foreach (TDrawing drawing in DrawingServer) {
			drawing.Layout(screenWidth, screenHeight);
		}
	}

	public void SetLayerName(string layername)
	{
		_layername = layername;
	}

	public void OpenBase(string name, string x, string y, string refmode, string height, string width, string layer, string color)
	{
		float order;
		// If parsing fails, order stays 0, so the base sits at z 10.
		float.TryParse(layer, out order);
		TDrawing drawing = new TDrawing(name, DRAWING_TYPE.BASE, null, x, y, refmode, height, width);
		// Replacing by name keeps each name once in the list, so Search finds the drawing just
		// added.
		Delete(name);
		drawing.OpenBase(order, color);
		Add(drawing);
	}

	public void SetText(string name, string text, string parent, string x, string y, string refmode, string height, string width,
		string align, string overtext, string language, string basecolor, string halftone)
	{
		SetTextAtrribute attribute = new SetTextAtrribute();
		attribute.Text = text;
		attribute.Align = align;
		attribute.OverText = overtext;
		attribute.Language = language;
		attribute.BaseColor = basecolor;
		attribute.HalfTone = halftone;
		TDrawing drawing = new TDrawing(name, DRAWING_TYPE.SETTEXT, SearchParent(parent), x, y, refmode, height, width);
		Delete(name);
		drawing.SetText(attribute);
		Add(drawing);
	}

	public void SetImage(string name, string filename, string parent, string x, string y, string refmode, string height, string width,
		string align, string aspect)
	{
		TDrawing drawing = new TDrawing(name, DRAWING_TYPE.SETIMAGE, SearchParent(parent), x, y, refmode, height, width);
		Delete(name);
		drawing.SetImage(filename, align, aspect);
		Add(drawing);
	}

	private TDrawing SearchParent(string parent)
	{
		if (string.IsNullOrEmpty(parent)) {
			return null;
		}
		TDrawing found = Search(parent);
		if (found == null) {
			TError.Log("drawing: no parent named " + parent + "; placed on the screen");
		}
		return found;
	}

	private void Add(TDrawing drawing)
	{
		// NameToLayer gives -1 for an unknown name; the object then keeps its default layer.
		int layer = LayerMask.NameToLayer(_layername);
		if (layer >= 0) {
			drawing.DrawingObject.layer = layer;
		}
		DrawingServer.Add(drawing);
		drawing.Layout(screenWidth, screenHeight);
	}

	public TDrawing Search(string name)
	{
		// Null when no drawing has that name; callers treat null as "place on the screen" or
		// "nothing to delete".
		return DrawingServer.Find(d => d.Name == name);
	}

	/// <summary>
	/// Deletes the drawing and every drawing on it.
	/// </summary>
	public void Delete(string name)
	{
		TDrawing drawing = Search(name);
		if (drawing == null) {
			return;
		}
		// FindAll takes a copy first, because the recursive Delete removes entries from
		// DrawingServer.
		foreach (TDrawing child in DrawingServer.FindAll(d => d.Parent == drawing)) {
			Delete(child.Name);
		}
		drawing.Destroy();
		DrawingServer.Remove(drawing);
	}

	public void Reset()
	{
		foreach (TDrawing drawing in DrawingServer) {
			drawing.Destroy();
		}
		DrawingServer.Clear();
	}
}
