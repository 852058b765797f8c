/// <summary>
/// One parsed script line: its event, its command, every parameter the command reads (given or
/// default) and whether the line waits for its motion to end.
/// </summary>
public class Doit
{
	public string eventname;
	public string commandname;
	public Parameter[] parameter;
	public bool wait;
}
