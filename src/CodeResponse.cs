/// <summary>
/// Plain response holder with a status string and a data string.
/// </summary>
public class	CodeResponse
{
	public string	status;
	public string	data;
}
