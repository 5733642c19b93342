/// <summary>
/// An item to collect for an ItemCollection mission; the directional arrow can lead to it.
/// </summary>
public class ItemEffect_ObjectiveItem : AGamePlayPoint
{
}
