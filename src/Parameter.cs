/// <summary>
/// Where a parameter's value came from. The engine tests (int)pis==0 for "given in the script".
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
