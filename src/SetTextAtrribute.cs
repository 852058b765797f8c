/// <summary>
/// The text of a SETTEXT drawing and how it is set, as given in the script.
/// </summary>
public class SetTextAtrribute
{
	public string Text;
	public string Align;
	public string OverText;
	public string Language;
	public string BaseColor;
	public string HalfTone;
}
