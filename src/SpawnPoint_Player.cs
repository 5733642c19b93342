/// <summary>
/// Where a hero deck appears on a stage: deck Index 0 is the player's own deck (online, the
/// player's place in the room), 1 and up the other decks.
/// </summary>
public class SpawnPoint_Player : ASpawnPoint
{
	public int Index;
}
