// Stand-in for the DelayedCall plugin (calls run after a delay): the game imports its namespace
// but calls none of its members, so the namespace holds only its main class.
namespace DelayedCall
{
	public static class DelayedCallManager
	{
	}
}
