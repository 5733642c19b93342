/// <summary>
/// The master data version that the server's last reply named.
/// </summary>
public class VersionInfo
{
	public int MasterDataVersion { get; set; }
}
