// Stand-in for SRF (the support framework of an in-game debug console): the game imports the SRF
// namespace but calls none of its members, so the namespace holds only its base behaviour.
namespace SRF
{
	public abstract class SRMonoBehaviour : UnityEngine.MonoBehaviour
	{
	}
}
