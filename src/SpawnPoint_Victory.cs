/// <summary>
/// Where the victory stage puts the winning character for the victory camera clip.
/// </summary>
public class SpawnPoint_Victory : ASpawnPoint
{
}
