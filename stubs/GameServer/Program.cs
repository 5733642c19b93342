// Stand-in for the game server: run on its own, it serves until its input ends (or Ctrl+C), so that
// several runs of the Player can share its users through GAME_SERVER_URL.
using System;

namespace GameServer
{
	public static class Program
	{
		public static void Main()
		{
			using (Server server = Server.Start())
			{
				Console.WriteLine("GAME_SERVER_URL=" + server.BaseUrl);
				while (Console.ReadLine() != null)
				{
				}
			}
		}
	}
}
