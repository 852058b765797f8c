/*
 * Shows one subtitle line on screen as a GUIText. Behind it sits either a translucent GUITexture
 * backdrop or, when the attribute's Border is "on", border objects from DrawingHelper. Callers run
 * Initialize to build the objects, SetSubtitleParameter to supply attributes, then SetDialog for
 * each line. SetDialog raises START_UPDATE, and Update walks a flag chain: CalculationLayer
 * derives pixel values, SetValueLayer writes them into the GUIText, and Flush enables it.
 * LineNumberListner can then start Timer, which hides everything when the display time runs out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text.RegularExpressions;

public class TSubtitle : MonoBehaviour
{
	private float ScreenWidth;
	private float ScreenHeight;
	
	private SubtitleAttribute SubtitleAttribute;
	
	private GameObject SubtitleText;
	private GameObject SubtitleContainer;
	
	private float DisplayTime;
	private float TextAreaWidth;
	private float TextAreaHeight;
	private bool ExistSubtitleObject;
	
	private bool SWITCH_OFF; 		 // true - off, false - on (def.)
	
	private bool START_UPDATE;		 // start update procedure
	private bool START_TIMER;		 // start timer
	private bool SETVALUE_LAYER;	 // start setting values to GUI		
	private bool READY;				 // start show
	
	private string Dialog;
	
	/// <summary>
	/// Pixel values derived by CalculationLayer and consumed by SetValueLayer.
	/// </summary>
	private CalculatedAtrributeValue CalculatedSubtitleAttributeValue;
	/// <summary>
	/// Border GameObjects created by the last SetValueLayer in border mode; SetDialog, Timer, Off
	/// and Reset destroy them.
	/// </summary>
	private ArrayList Border;
	
	
	/// <summary>
	/// The checks run in this order so that one frame can go from calculation through flush,
	/// because each stage sets the flag the next check reads. A camera rect change recomputes the
	/// layout for the current dialog even without a new SetDialog.
	/// </summary>
	void Update()
	{
		if (START_UPDATE || tvmlengine.cameradb.CameraRectIsChanged)
		{
			CalculationLayer();
		}
		
		if (SETVALUE_LAYER)
		{
			SetValueLayer();
		}
		
		if (READY)
		{
			Flush();
		}
		
		if (START_TIMER)
		{
			Timer();
		}
	}
	
	/// <summary>
	/// Ignored until Initialize has built the objects. While switched off, the text is stored but
	/// no layout starts. A running countdown stops so the new line waits for LineNumberListner, and
	/// old borders are removed because SetValueLayer makes fresh ones.
	/// </summary>
	public void SetDialog(string dialog)
	{
		if (ExistSubtitleObject)
		{
			this.Dialog = dialog;
			
			if (!START_UPDATE && !SWITCH_OFF)
			{
				START_UPDATE = true;
			}
			
			if (START_TIMER)
			{
				START_TIMER = false;
			}
			
			if (Border != null)
			{
				foreach (GameObject obj in Border)
				{
					DestroyImmediate(obj);
				}
			}		
		}
	}
	
	/// <summary>
	/// Only line 1 starts the countdown, and only if no countdown is already running. A negative
	/// Displaytime leaves the timer off, so the subtitle stays until replaced or switched off.
	/// </summary>
	public void LineNumberListner(int LineNumber)
	{
		if (LineNumber == 1 && !START_TIMER)
		{
				float _displaytime = Convert.ToSingle(SubtitleAttribute.Displaytime);
				if (_displaytime > -1)
				{
					DisplayTime = _displaytime;
					START_TIMER = true;
				}
		}
	}
	
	public void SetSubtitleParameter(SubtitleAttribute subtitleattribute)
	{
		this.SubtitleAttribute = subtitleattribute;
	}
	
	/// <summary>
	/// Counts DisplayTime down by frame time; at zero it clamps the value and hides the text,
	/// backdrop and borders. START_TIMER stays set, so the hide repeats each frame until SetDialog
	/// clears it.
	/// </summary>
	private void Timer()
	{
		DisplayTime -= Time.deltaTime;
		
		if (DisplayTime <= 0.0f)
		{
			DisplayTime = 0.0f;
			if (SubtitleText != null)
			{
				SubtitleText.GetComponent<GUIText>().enabled = false;
			}
			
			if (SubtitleContainer != null)
			{
				SubtitleContainer.GetComponent<GUITexture>().enabled = false;
			}
			
			if (Border != null)
			{
				foreach (GameObject obj in Border)
				{
					DestroyImmediate(obj);
				}
			}			
		}
	}
	
	/// <summary>
	/// Screen size is the fallback; CalculationLayer replaces it with the active camera's pixel
	/// size when there is one.
	/// </summary>
	void Start()
	{
		ScreenWidth = Screen.width;
		ScreenHeight = Screen.height;
	}
	
	/// <summary>
	/// Builds the text and backdrop objects once; later calls only lift a previous Off. The
	/// attributes are replaced by a new SubtitleAttribute here, so SetSubtitleParameter must come
	/// after the first Initialize.
	/// </summary>
	public void Initialize()
	{
		if (!ExistSubtitleObject)
		{
			SubtitleAttribute = new SubtitleAttribute();
			CalculatedSubtitleAttributeValue = new CalculatedAtrributeValue();
			
			SubtitleText = new GameObject();
			SubtitleText.name = "SubtitleText";
			SubtitleText.AddComponent<GUIText>();
			SubtitleText.transform.localScale = new Vector3(0.1f, 0.1f, 0);
			// The text sits at z 100 and the backdrop at z 1, so the text draws in front of it.
			SubtitleText.transform.position = new Vector3(0, 0, 100);
			SubtitleText.GetComponent<GUIText>().anchor = TextAnchor.MiddleCenter;
			SubtitleText.GetComponent<GUIText>().alignment = TextAlignment.Center;
			SubtitleText.GetComponent<GUIText>().fontStyle = FontStyle.Normal;
			SubtitleText.GetComponent<GUIText>().text = null;
			SubtitleText.GetComponent<GUIText>().enabled = false;
			
			SubtitleContainer = new GameObject();
			SubtitleContainer.name = "SubtitleContainer";
			SubtitleContainer.AddComponent<GUITexture>();
			SubtitleContainer.GetComponent<GUITexture>().texture = (Texture2D)Resources.Load("Draw/clear");
			SubtitleContainer.transform.localScale = new Vector3(0,0,0);
			SubtitleContainer.transform.position = new Vector3(0, 0, 1);
			SubtitleContainer.GetComponent<GUITexture>().enabled = false;
			// Starts as fully transparent black, then alpha 0.2 gives a faint dark panel behind
			// the text.
			SubtitleContainer.GetComponent<GUITexture>().color = new Color32(0,0,0,0);
			Color tempColor = SubtitleContainer.GetComponent<GUITexture>().color;
			tempColor.a = 0.2f;
			SubtitleContainer.GetComponent<GUITexture>().color = tempColor;
			
			// Parenting the backdrop to the text lets SetLayerRecursively reach both from the text
			// object.
			SubtitleContainer.transform.parent = SubtitleText.transform;
			
			ExistSubtitleObject = true;
		}
		else if (SWITCH_OFF)
		{
			SWITCH_OFF = false;
		}
	}
	
	private void CalculationLayer()
	{
		// With no dialog this returns before clearing START_UPDATE, so the calculation is retried
		// each frame while the flag stays set.
		if (String.IsNullOrEmpty(Dialog))
		{
			return;
		}
		
		START_UPDATE = false;
		
		TCamera activeCamera = tvmlengine.cameradb.getActiveCamera();
		if (activeCamera != null)
		{
			ScreenWidth = activeCamera.GetComponent<Camera>().pixelWidth;
			ScreenHeight = activeCamera.GetComponent<Camera>().pixelHeight;
		}
		
		// Backslashes in the font path become forward slashes so that Resources.Load can resolve
		// it.
		string fontFile = Regex.Replace(SubtitleAttribute.Font, @"\\","/");
		Font subtitleFont = (Font)Resources.Load(fontFile, typeof(Font));
		if (subtitleFont != null)
		{
			SubtitleText.GetComponent<GUIText>().font = subtitleFont;
			SubtitleText.GetComponent<GUIText>().material = null;		// dirty hack
		}
		else if (SubtitleAttribute.Font != "$" && SubtitleAttribute.Font == String.Empty)
		{
			SubtitleText.GetComponent<GUIText>().font = null;
			SubtitleText.GetComponent<GUIText>().material = null;		// dirty hack
		}
		
		// Width and height attributes become a pixel text area relative to the screen size; the
		// area height also drives the font size below.
		DrawingHelper.DrawingAccessories.GetPlaneSize(SubtitleAttribute.Width, SubtitleAttribute.Height, ScreenWidth, ScreenHeight, 
													  out TextAreaWidth, out TextAreaHeight);
		
		DrawingHelper.DrawingAccessories.GetXYPosition(SubtitleAttribute.X, SubtitleAttribute.Y, ScreenWidth, ScreenHeight,
												       out CalculatedSubtitleAttributeValue.X, out CalculatedSubtitleAttributeValue.Y);

		CalculatedSubtitleAttributeValue.ColorWithTone = DrawingHelper.DrawingAccessories.GetColor(SubtitleAttribute.Color);
		CalculatedSubtitleAttributeValue.FontSize = DrawingHelper.DrawingAccessories.GetFontSize(SubtitleAttribute.FontSize, TextAreaHeight); 
		CalculatedSubtitleAttributeValue.BorderColor = DrawingHelper.DrawingAccessories.GetColor(SubtitleAttribute.BorderColor);
		
		SETVALUE_LAYER = true;
	}
	
	private void SetValueLayer()
	{
		// Cleared first so this step runs once per calculation, even when SubtitleText is missing.
		SETVALUE_LAYER = false;
		
		if (SubtitleText == null)
		{
			return;
		}
		
		SubtitleText.GetComponent<GUIText>().fontSize = CalculatedSubtitleAttributeValue.FontSize;
		SubtitleText.GetComponent<GUIText>().material.color = CalculatedSubtitleAttributeValue.ColorWithTone;
		SubtitleText.GetComponent<GUIText>().pixelOffset = new Vector2(CalculatedSubtitleAttributeValue.X, CalculatedSubtitleAttributeValue.Y);
		
		// The text is wrapped before the backdrop is sized, so the backdrop inset matches the
		// wrapped text's screen rectangle.
		SubtitleText.GetComponent<GUIText>().text = FormatText(Dialog, TextAreaWidth, TextAreaHeight);
		SubtitleContainer.GetComponent<GUITexture>().pixelInset = SubtitleText.GetComponent<GUIText>().GetScreenRect();
		
		// Border mode outlines the text with border objects instead of the backdrop; Flush enables
		// the backdrop only for "off".
		if (SubtitleAttribute.Border.Trim() == "on")
		{
			Border = DrawingHelper.DrawingAccessories.CreateBorderObject(Convert.ToInt16(SubtitleAttribute.BorderWidth),
				                                                         "Subtitle",
				                                                         CalculatedSubtitleAttributeValue.X,
				                                                 		 CalculatedSubtitleAttributeValue.Y,
				                                                 	     CalculatedSubtitleAttributeValue.BorderColor);
			
			// Each border copy gets the same wrapped text, size and centred layout so that the
			// outline lines up with the main text.
			foreach (GameObject obj in Border)
			{
				obj.GetComponent<GUIText>().text = SubtitleText.GetComponent<GUIText>().text;
				obj.GetComponent<GUIText>().fontSize = CalculatedSubtitleAttributeValue.FontSize;
				obj.GetComponent<GUIText>().anchor = TextAnchor.MiddleCenter;
				obj.GetComponent<GUIText>().alignment = TextAlignment.Center;
			}
		}
		
		READY = true;
	}
	
	/// <summary>
	/// Final stage of the chain. A Border value that is neither "on" nor "off" shows the text
	/// alone.
	/// </summary>
	private void Flush()
	{
		SETVALUE_LAYER = false;
		READY = false;
				
		SubtitleText.GetComponent<GUIText>().enabled = true;
		if (SubtitleAttribute.Border.Trim() == "off")
		{
			SubtitleContainer.GetComponent<GUITexture>().enabled = true;
		}
	}
	
	/// <summary>
	/// Wraps by measurement. Characters are appended to the live GUIText one at a time. Once its
	/// rendered width reaches the area width minus a 10 pixel margin, a newline goes into the
	/// result before the next character and measuring starts over. For example, with a 300 pixel
	/// area, a break comes once the measured text is at least 290 pixels wide. The GUIText is left
	/// holding only the last partial line, which SetValueLayer then overwrites with the result.
	/// </summary>
	private string FormatText(string Text, float textAreaWidth, float textAreaHeight)
	{
		if (String.IsNullOrEmpty(Text))
		{
			return null;
		}
		
		string str = String.Empty;
		Text = Text.Trim();
		
		SubtitleText.GetComponent<GUIText>().text = null;
		for (int i = 0; i < Text.Length; i++)
		{
			if (SubtitleText.GetComponent<GUIText>().GetScreenRect().width < (textAreaWidth - 10))
			{
				SubtitleText.GetComponent<GUIText>().text += Text[i];
				str += Text[i];
			}
			else
			{
				str += "\n" + Text[i];
				SubtitleText.GetComponent<GUIText>().text = null;
			}
		}
		return str;
	}
	
	public void On()
	{
		SWITCH_OFF = false;
	}
	
	public void Off()
	{
		// Clearing Dialog keeps camera-change recalculations from re-showing text while switched
		// off, because CalculationLayer returns on an empty dialog.
		Dialog = String.Empty;
		SWITCH_OFF = true;
		
		if (SubtitleText != null)
		{
			SubtitleText.GetComponent<GUIText>().enabled = false;
		}
		
		if (SubtitleContainer != null)
		{
			SubtitleContainer.GetComponent<GUITexture>().enabled = false;
		}
		
		if (Border != null)
		{
			foreach (GameObject obj in Border)
			{
				DestroyImmediate(obj);
			}
		}			
	}
	
	/// <summary>
	/// After this, Initialize builds fresh objects and default attributes.
	/// </summary>
	public void Reset()
	{
		DestroyImmediate(SubtitleText);
		DestroyImmediate(SubtitleContainer);
		ExistSubtitleObject = false;
		Dialog = String.Empty;
		
		if (Border != null)
		{
			foreach (GameObject obj in Border)
			{
				DestroyImmediate(obj);
			}
		}	
	}
	/// <summary>
	/// Applies the named layer to the text, the backdrop and all their child objects.
	/// </summary>
	public void SetLayerName(string layername)
	{
        int _layer = LayerMask.NameToLayer(layername);
		
        SetLayerRecursively(SubtitleText,_layer);
		SetLayerRecursively(SubtitleContainer,_layer);
    }
    /// <summary>
    /// Depth-first walk from obj through its transform children; a null root ends the walk.
    /// </summary>
    private void SetLayerRecursively(GameObject obj, int newLayer)
	{
        if (null == obj)
		{
            return;
        }
       
        obj.layer = newLayer;
       
        foreach (Transform child in obj.transform)
		{
            if (null == child)
			{
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
