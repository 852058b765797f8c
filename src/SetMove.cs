/// <summary>
/// Wraps one SetMoveAction: status, trigger, speed, action name and wait.
/// </summary>
public class SetMove
{
	public SetMoveAction action;
}

public struct SetMoveAction
{
	public bool status;
	public bool trigger;
	public float speed;
	public string action;
	public bool wait;
}
