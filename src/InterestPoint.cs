/// <summary>
/// A map objective the directional arrow points to in Index order (1 first) while no enemy is
/// left to lead to.
/// </summary>
public class InterestPoint : AGamePlayPoint
{
	public int Index = 1;
}
