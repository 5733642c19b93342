// Stand-in for the Unity engine: QualitySettings with Unity's six default levels, starting at
// Medium as on a phone.
namespace UnityEngine
{
	public static class QualitySettings
	{
		static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		static int level = 2;

		public static string[] names
		{
			get { return (string[])levelNames.Clone(); }
		}

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			level = Mathf.Clamp(index, 0, levelNames.Length - 1);
		}
	}
}
