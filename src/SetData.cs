/// <summary>
/// Holds a single visibility flag and carries no logic of its own.
/// </summary>
public class SetData
{
	public bool isVisible;
}
