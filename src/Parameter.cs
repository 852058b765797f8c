/// <summary>
/// Where a parameter's value came from: EPPI_SCRIPT, given in the script; EPPI_SYSTEM, a default.
/// </summary>
public enum E_PARSER_PARAMETER_IS
{
	EPPI_SCRIPT = 0,
	EPPI_SYSTEM = 1
}

/// <summary>
/// How a value was written: a number or text.
/// </summary>
public enum E_PARSER_PARAMETER_TYPE
{
	EPPT_NUMBER = 0,
	EPPT_STRING = 1
}

public class Parameter
{
	public string name;
	public string cval;
	public float fval;
	public E_PARSER_PARAMETER_IS pis;
	public E_PARSER_PARAMETER_TYPE type;
}
