/// <summary>
/// A prop's attached URL, set by prop attachurl.
/// </summary>
public class PropEvent
{
	public string objname;
	public string url;
}
