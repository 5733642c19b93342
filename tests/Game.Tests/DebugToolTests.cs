using System.Linq;
using Models;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The debug menu (job 47), on the object of BaseScene that the scene table gives it: held open
	/// in the top-left corner, its pages drawn by the stand-in's immediate-mode GUI (GUIRecord).
	/// </summary>
	public class DebugToolTests
	{
		/// <summary>The top-left corner, in pixels from the bottom-left of the 1334x750 screen.</summary>
		internal static readonly Vector2 Corner = new Vector2(60, 700);

		internal static void Press(string label)
		{
			GUIRecord.Press(label);
			EngineLoop.Step();
			Assert.True(GUIRecord.LastPressFound, label);
		}

		static DebugMenu Menu()
		{
			DebugMenu menu = null;
			Started.Until(() => (menu = Started.Find<DebugMenu>()) != null, "the debug menu is made");
			EngineLoop.Step();
			return menu;
		}

		[Fact]
		public void TheItemPageSetsAnItemOnTheServerAndInUserInfos()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				Player.Program.Hold(Corner, 1f);
				Assert.True(DebugMenu.Instance.IsDisplayed);

				// GENERAL, NETWORK, API NETWORK, then API items; the game currency starts at 10000.
				Press("NEXT");
				Press("NEXT");
				Press("NEXT");
				Press("Game currency");
				Press("+");
				Press("SET");
				Started.Until(() => game.Server.RequestLog.Any(line => line.Contains("/api/debug/item -> 200 res=0")), "debug/item is answered");

				UserInfos user = WebModelData.GetInstance.UserInfos;
				Assert.Equal(10100, user.GetItemCount(MasterData_Item.Items.InGameCurrency));
				long onServer = 0;
				game.Server.EditUser(user.view_id, state => onServer = state["item"].AsArray().Single(row => (int)row["id"] == 3)["num"].GetValue<long>());
				Assert.Equal(10100, onServer);
				Assert.Contains("Num: 10100  Game currency  [-]  [+]  [SET]", GUIRecord.Lines);
				// The stones have their own selection: the first one shows its count (3).
				Assert.Contains("Num: 3  Red stone  [-]  [+]  [SET]", GUIRecord.Lines);
			}
		}

		[Fact]
		public void OnlyAHalfSecondHoldInTheTopLeftCornerTogglesTheMenu()
		{
			using (var game = new Started())
			{
				DebugMenu menu = Menu();
				Player.Program.Hold(Corner, 0.3f);
				Assert.False(menu.IsDisplayed);
				Player.Program.Hold(new Vector2(60, 50), 1f);
				Assert.False(menu.IsDisplayed);
				Player.Program.Hold(Corner, 1f);
				Assert.True(menu.IsDisplayed);
				Assert.Equal("GENERAL", GUIRecord.Lines[1]);
				Player.Program.Hold(Corner, 1f);
				Assert.False(menu.IsDisplayed);
			}
		}

		[Fact]
		public void TheSpeedKeysSetTheTimeScaleWithTheMenuClosed()
		{
			using (var game = new Started())
			{
				Assert.False(Menu().IsDisplayed);
				foreach (var key in new[] { (KeyCode.F4, 5f), (KeyCode.F2, 0.5f), (KeyCode.F3, 1f) })
				{
					Input.PressKey(key.Item1);
					EngineLoop.Step();
					Assert.Equal(key.Item2, Time.timeScale);
				}
			}
		}

		[Fact]
		public void TheConsoleListsTheLast50MessagesNewestFirst()
		{
			using (var game = new Started())
			{
				Menu();
				for (int i = 0; i < 51; i++)
				{
					UnityEngine.Debug.LogWarning("message " + i);
				}
				Player.Program.Hold(Corner, 1f);
				// PREV from the first page wraps to the last, CONSOLE.
				Press("PREV");
				Assert.Equal("CONSOLE", GUIRecord.Lines[1]);
				string[] messages = GUIRecord.Lines.Skip(2).ToArray();
				Assert.Equal(50, messages.Length);
				Assert.Equal("message 50", messages[0]);
				Assert.Equal("message 1", messages[49]);
			}
		}
	}
}
