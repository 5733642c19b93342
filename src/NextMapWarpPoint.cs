/// <summary>
/// The way to the next map; the directional arrow leads to it once no enemy is left.
/// </summary>
public class NextMapWarpPoint : AGamePlayPoint
{
}
