/*
 * Holds the announced window's times, type, flags and message; isAdmin is true for any nonzero
 * is_admin.
 */
using Models;

/// <summary>
/// The maintenance window a reply announced.
/// </summary>
public class MaintenanceInfo : WebModelBase
{
	public string opened_at;
	public string closed_at;
	public int type;
	public int term_disp_flg;
	public int is_admin;
	public string message;

	public bool IsInMaintenance { get; set; }

	public bool isAdmin
	{
		get { return is_admin != 0; }
	}

	/// <summary>
	/// Afterwards IsInMaintenance and isAdmin both read false.
	/// </summary>
	public void Reset()
	{
		IsInMaintenance = false;
		opened_at = closed_at = message = string.Empty;
		type = term_disp_flg = is_admin = 0;
	}
}
