/// <summary>
/// Character voice lines played by UISoundHelper.VoicePlay; each value is the number of the line,
/// Sounds/VOICE/CHARACTER_&lt;id&gt;/u_&lt;id&gt;&lt;NN&gt;.
/// </summary>
public enum AudioEnum_Voice
{
	CardEvolution = 11,
}
