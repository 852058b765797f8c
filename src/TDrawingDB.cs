using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 描画のデータベース管理クラス
/// </summary>
public class TDrawingDB : MonoBehaviour
{
	public List<TDrawing> DrawingServer = new List<TDrawing>();
	private string _layername = "Default";

	public void UpdateServer(float width, float height) { }

	public void SetLayerName(string layername)
	{
		_layername = layername;
	}

	public void OpenBase(string name, string x, string y, string refmode, string height, string width, string layer, string color) { }
	public void SetText(string name, string text, string parent, string x, string y, string refmode, string height, string width,
		string align, string overtext, string language, string basecolor, string halftone) { }
	public void SetImage(string name, string filename, string parent, string x, string y, string refmode, string height, string width,
		string align, string aspect) { }

	public TDrawing Search(string name)
	{
		return DrawingServer.Find(d => d.Name == name);
	}

	public void Delete(string name) { }

	public void Reset()
	{
		DrawingServer.Clear();
	}
}
