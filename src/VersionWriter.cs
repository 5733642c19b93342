/*
 * Regenerates the VersionHolder source file inside the project's Assets folder, which
 * Application.dataPath points to in the editor. It takes a version string, an environment type and
 * an embedded-bundles flag.
 */
using System;
using System.IO;
using UnityEngine;

public static class VersionWriter
{
    /// <summary>
    /// Doubled braces become literal braces under string.Format. The slots {0}, {1} and {2} take
    /// the version, the EnvTypes member name and the flag.
    /// </summary>
    public const string CodeContent = "public static class VersionHolder {{\n" +
        "\tpublic const string Version = \"{0}\";\n" +
        "\tpublic static readonly GameConfig.EnvTypes EnvType = GameConfig.EnvTypes.{1};\n" +
        "\tpublic const bool isEmbeddedBundles = {2};\n" +
        "}}\n";

	public const string TargetFile = "Tools/Scripts/VersionHolder.cs";

	static void WriteToFile(string filePath, string text)
	{
		File.WriteAllText(filePath, text);
	}
	
    public static void WriteVersionFile(string version, GameConfig.EnvTypes buildType, bool isEmbeddedBundles)
	{
        WriteVersionFile(version, (int)buildType, isEmbeddedBundles);
	}
	
    public static void WriteVersionFile(string version, int buildType, bool isEmbeddedBundles)
    {
        // The flag is lowercased because bool.ToString gives "True" or "False", but C# literals
        // are true and false.
        string content = string.Format(VersionWriter.CodeContent, version, Enum.GetName(typeof(GameConfig.EnvTypes), buildType), isEmbeddedBundles.ToString().ToLowerInvariant());
        WriteToFile(Path.Combine(Application.dataPath, TargetFile), content);
    }
}
