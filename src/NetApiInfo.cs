using System.Collections;

/// <summary>
/// One queued server call: its path, its body and the ID its result is reported under.
/// </summary>
public class NetApiInfo
{
	public string URL;
	public Hashtable Data;
	public int RequestID;
}
