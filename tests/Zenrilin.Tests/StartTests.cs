/*
 * Logs a guest in, checks that a session id is saved and the inventory holds monsters, then
 * reloads the login scene and expects the game to reach main again with the same saved session.
 */
using UnityEngine;
using Xunit;
using Zenrilin.Util;

namespace Zenrilin.Tests
{
	public class StartTests
	{
		[Fact]
		public void GuestLogsInToMainAndLogsInAgainWithTheSavedSession()
		{
			using (var game = new Game())
			{
				game.LogIn();
				string sid = PlayerPrefs.GetString("sid");
				Assert.False(string.IsNullOrEmpty(sid));
				Assert.NotNull(InventoryData.Inventory);
				Assert.NotEmpty(InventoryData.Inventory.monsters);

				Application.LoadLevel("login");
				Assert.True(game.Run(() => Application.loadedLevelName == "login"));
				Assert.True(game.Run(() => Game.AtMain));
				Assert.Equal(sid, PlayerPrefs.GetString("sid"));
				// A count of one shows that the second login created no new account on the server.
				Assert.Equal(1, game.Server.State.Data["accounts"].Count);
			}
		}
	}
}
