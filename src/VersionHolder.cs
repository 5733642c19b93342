/// <summary>
/// Build constants that VersionWriter regenerates as one complete source file.
/// </summary>
public static class VersionHolder
{
	public const string Version = "1.0.0";
	public static readonly GameConfig.EnvTypes EnvType = GameConfig.EnvTypes.Production;
	public const bool isEmbeddedBundles = false;
}
