// Stand-in for DOTween: the game imports DG.Tweening but calls none of its members, so the
// namespace holds only its main class.
namespace DG.Tweening
{
	public static class DOTween
	{
	}
}
