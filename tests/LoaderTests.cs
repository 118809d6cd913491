using System.Collections.Generic;
using System.IO;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class LoaderTests
	{
		private StringWriter m_pOutput = new StringWriter();
		private List<string> m_pExceptions = new List<string>();

		private Host.GameHost Start(string path)
		{
			Debug.onLog -= OnLog;
			Debug.onLog += OnLog;
			return new Host.GameHost(path, m_pOutput);
		}

		private void OnLog(string text, LogType type)
		{
			if (type == LogType.Exception)
				m_pExceptions.Add(text);
		}

		private static string NewDataPath()
		{
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			Directory.CreateDirectory(path);
			return path;
		}

		private string Screen(Host.GameHost host)
		{
			m_pOutput.GetStringBuilder().Clear();
			host.Execute("screen");
			return m_pOutput.ToString();
		}

		// Starts the game and begins a new one from the main menu.
		private Host.GameHost NewGame(string path)
		{
			Host.GameHost host = Start(path);
			host.Execute("click _Scene/_MainMenu/NewGame");
			host.Execute("wait 0.5");
			return host;
		}

		[Fact]
		public void StartShowsTheMainMenuWithSettingsLoaded()
		{
			string path = NewDataPath();
			Host.GameHost host = Start(path);
			host.Execute("click _Scene/_MainMenu/Options");
			host.Execute("click Options/Audio/Volume");
			host.Execute("click Options/Save");

			host = Start(path);
			string screen = Screen(host);
			Assert.Contains("_Scene/_MainMenu/NewGame/Label (label) \"New game\"", screen);
			Assert.Contains("_Scene/_MainMenu/Options (button) enabled", screen);
			Assert.DoesNotContain("_Scene/_MainMenu/Continue", screen);
			Assert.DoesNotContain("_Scene/_MainMenu/Resume", screen);
			Assert.DoesNotContain("_Scene/HUD", screen);
			Assert.Equal(0.5f, AudioListener.volume);
			Assert.NotNull(WeatherManager.instance);
			Assert.NotNull(PlayerCamera.instance);
			Assert.Null(Player.instance);
			Assert.Empty(m_pExceptions);

			host.Execute("click _Scene/_MainMenu/Leave");
			Assert.True(Application.isQuitting);
		}

		[Fact]
		public void NewGameStandsThePlayerAtTheStartWithTheDefaultInventory()
		{
			Host.GameHost host = NewGame(NewDataPath());

			Player player = Player.instance;
			Assert.NotNull(player);
			Assert.Equal(101000, player.entityData.id);
			Assert.Equal("village", Application.loadedLevelName);
			Assert.Equal("village", WorldData.instance.currentScene.id);
			Assert.Equal("village_start", (string)PlayerGameData.instance.loadedPlayerPosition["player_position_entry"]);
			Assert.False(CoreManager.isPaused);

			Inventory inventory = player.playerData.inventory;
			Assert.NotNull(inventory.Find(601002));
			List<InventoryItem> lockpicks;
			Assert.Equal(3, inventory.FindAll(610035, out lockpicks));
			List<InventoryItem> food;
			Assert.InRange(inventory.FindAll(604001, out food), 8, 16);

			string screen = Screen(host);
			Assert.Contains("_Scene/HUD/HUDRoot/HealthLabel (label) \"100\"", screen);
			Assert.DoesNotContain("_Scene/_MainMenu", screen);
			Assert.Empty(m_pExceptions);
		}
	}
}
