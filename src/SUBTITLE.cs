/// <summary>
/// Plain data holders: SubtitleAttribute keeps subtitle display settings as raw strings, while
/// CalculatedAtrributeValue keeps numeric size, position, colors and font sizes.
/// </summary>
public class SubtitleAttribute{
	public string Displaytime;
	public string Color ;
	public string Font ;
	public string FontSize; 
	public string X; 
	public string Y; 
	public string Height; 
	public string Width; 
	public string Border; 
	public string BorderWidth;
	public string BorderColor;
}


public class CalculatedAtrributeValue{
	public string Name;
	public float Height;
	public float Width;
	public float X;
	public float Y;
	public float Z;
	public UnityEngine.Color ColorWithTone;
	public UnityEngine.Color BorderColor;
	public int FontSize;
	public int DefaultFontSize;
}
