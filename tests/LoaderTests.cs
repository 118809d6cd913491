/*
 * Drives the game through its host's text commands (clicks, keys, placed prefabs, waits and a
 * "screen" dump of the interface) to check start-up, new game, saving on leave, continue, scene
 * entries, death and the seeding of the default inventory. Each test uses a new temporary data
 * folder, and several start the host again on the same folder to see what was written to disk.
 * Command output goes into one StringWriter, and a log handler collects errors and exceptions,
 * which most tests require to be empty at the end.
 */
using System.Collections.Generic;
using System.IO;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class LoaderTests
	{
		/// <summary>
		/// The host writes its command output here; Screen empties it before each dump.
		/// </summary>
		private StringWriter m_pOutput = new StringWriter();
		/// <summary>
		/// Not cleared between starts, so errors from every start in one test add up here; xUnit
		/// builds a new instance per test, so each test begins with it empty.
		/// </summary>
		private List<string> m_pExceptions = new List<string>();

		private Host.GameHost Start(string path)
		{
			// Removing before adding keeps one handler attached across restarts in the same test.
			Debug.onLog -= OnLog;
			Debug.onLog += OnLog;
			return new Host.GameHost(path, m_pOutput);
		}

		private void OnLog(string text, LogType type)
		{
			if (type == LogType.Exception || type == LogType.Error)
				m_pExceptions.Add(text);
		}

		private static string NewDataPath()
		{
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			// Created up front because tests later read saved files under it.
			Directory.CreateDirectory(path);
			return path;
		}

		private string Screen(Host.GameHost host)
		{
			// Cleared first so the returned text is only this dump and not earlier output.
			m_pOutput.GetStringBuilder().Clear();
			host.Execute("screen");
			return m_pOutput.ToString();
		}

		// Starts the game and begins a new one from the main menu, in a level with ground.
		private Host.GameHost NewGame(string path)
		{
			Host.GameHost host = Start(path);
			host.Execute("click _Scene/_MainMenu/NewGame");
			// A floor for the player to stand on; the half-second wait lets the game run before
			// the test reads its state.
			host.Execute("place prefabs/world/ground 0 0 0");
			host.Execute("wait 0.5");
			return host;
		}

		[Fact]
		public void StartShowsTheMainMenuWithSettingsLoaded()
		{
			string path = NewDataPath();
			Host.GameHost host = Start(path);
			// The volume is changed and saved on this first start; the second start on the same
			// folder must read it back as 0.5.
			host.Execute("click _Scene/_MainMenu/Options");
			host.Execute("click Options/Audio/Volume");
			host.Execute("click Options/Save");

			host = Start(path);
			string screen = Screen(host);
			Assert.Contains("_Scene/_MainMenu/NewGame/Label (label) \"New game\"", screen);
			Assert.Contains("_Scene/_MainMenu/Options (button) enabled", screen);
			// With no profile yet, neither Continue nor Resume is shown.
			Assert.DoesNotContain("_Scene/_MainMenu/Continue", screen);
			Assert.DoesNotContain("_Scene/_MainMenu/Resume", screen);
			Assert.DoesNotContain("_Scene/HUD", screen);
			Assert.Equal(0.5f, AudioListener.volume);
			Assert.NotNull(WeatherManager.instance);
			Assert.NotNull(PlayerCamera.instance);
			// Compared with == rather than Assert.Null because Unity's overloaded == also reports
			// destroyed objects as null.
			Assert.True(Player.instance == null);
			Assert.Empty(m_pExceptions);

			host.Execute("click _Scene/_MainMenu/Leave");
			// Leave quits the application.
			Assert.True(Application.isQuitting);
		}

		[Fact]
		public void NewGameStandsThePlayerAtTheStartWithTheDefaultInventory()
		{
			string path = NewDataPath();
			Host.GameHost host = NewGame(path);

			Player player = Player.instance;
			Assert.NotNull(player);
			Assert.Equal(101000, player.entityData.id);
			Assert.Equal("village", Application.loadedLevelName);
			Assert.Equal("village", WorldData.instance.currentScene.id);
			Assert.Equal("village_start", (string)PlayerGameData.instance.loadedPlayerPosition["player_position_entry"]);
			Assert.False(CoreManager.isPaused);

			string inventory = Inventory(player);
			// The trailing space keeps the match exact: "601002x1 " would not match "601002x12 ".
			Assert.Contains("601002x1 ", inventory);
			Assert.Contains("610035x3 ", inventory);
			List<InventoryItem> rounds;
			// The count is only required to fall between 8 and 16.
			Assert.InRange(player.playerData.inventory.FindAll(604001, out rounds), 8, 16);

			string screen = Screen(host);
			Assert.Contains("_Scene/HUD/HUDRoot/HealthLabel (label) \"100\"", screen);
			Assert.DoesNotContain("_Scene/_MainMenu", screen);
			Assert.Empty(m_pExceptions);

			// the new profile is written at once: a restart can continue it
			host = Start(path);
			host.Execute("click _Scene/_MainMenu/Continue");
			host.Execute("wait 0.1");
			Assert.Equal("village", Application.loadedLevelName);
			// The whole string matches only if every listed id has the same count as before the
			// restart.
			Assert.Equal(inventory, Inventory(Player.instance));

			// a saved scene the world does not know: the error is told and the game does not start
			string file = Path.Combine(path, "profiles", PlayerProfile.C_DEFAULT_PROFILE_ID, "game_data.dat");
			// The regex rewrites the values of both player_position_entry and
			// player_position_scene while $1 keeps the key, e.g. "player_position_entry":
			// "village_start" becomes "player_position_entry": "nowhere".
			File.WriteAllText(file, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(file), "(\"player_position_(entry|scene)\": )\"[^\"]*\"", "$1\"nowhere\""));
			host = Start(path);
			host.Execute("click _Scene/_MainMenu/Continue");
			// Single: the earlier parts of this test logged nothing, so this must be the only
			// error.
			Assert.EndsWith("Can't load a scene!", Assert.Single(m_pExceptions));
		}
	
		[Fact]
		public void LeavingSavesAndContinueRestoresThePlayerAndTheLevel()
		{
			string path = NewDataPath();
			Host.GameHost host = NewGame(path);
			host.Execute("hold W");
			host.Execute("wait 0.5");
			host.Execute("release W");
			// The item spawned at (2, 0, 3) stays on the ground, and it is checked after Continue.
			host.Execute("spawn 603001 2 0 3");
			Player player = Player.instance;
			// Slot 1 is filled from the inventory, not with the spawned item.
			Assert.True(player.EquipSlot(player.item1Slot, player.playerData.inventory.Find(603001), true));
			host.Execute("wait 1");

			Vector3 position = player.position;
			float hunger = player.playerData.hunger, temperature = player.playerData.temperature;
			string inventory = Inventory(player);
			// Walking moved him forward and hunger has started to fall, so the values restored
			// later can be told apart from the defaults.
			Assert.True(position.z > 1.0f);
			Assert.True(hunger < 1.0f);

			// left at once after closing the LUCH: the despawned player's data stands still
			host.Execute("key Tab");
			host.Execute("key Tab");
			host.Execute("key Escape");
			host.Execute("click _Scene/_MainMenu/Leave");
			host.Execute("wait 0.5");
			Assert.True(Player.instance == null);
			Assert.Null(PlayerProfile.instance);
			Assert.True(File.Exists(Path.Combine(path, "profiles", PlayerProfile.C_DEFAULT_PROFILE_ID, "game_data.dat")));
			Assert.Contains("_Scene/_MainMenu/Continue (button) enabled", Screen(host));

			host.Execute("click _Scene/_MainMenu/Continue");
			// The continued level is given a floor again before it runs.
			host.Execute("place prefabs/world/ground 0 0 0");
			host.Execute("wait 0.1");
			player = Player.instance;
			Assert.NotNull(player);
			// On failure the message prints both positions.
			Assert.True(Vector3.Distance(position, player.position) < 0.01f, position + " " + player.position);
			// as saved, less what the 0.1 s of play since took
			Assert.InRange(player.playerData.hunger, hunger - 0.001f, hunger);
			Assert.InRange(player.playerData.temperature, temperature - 0.01f, temperature);
			Assert.Equal(inventory, Inventory(player));
			Assert.Equal(603001, player.item1Slot.inventoryItem.id);
			// The dropped item is the first Item found that is not equipped.
			Item dropped = System.Array.Find(Object.FindObjectsOfType<Item>(), item => !item.isEquiped);
			Assert.Equal(603001, dropped.entityData.id);
			Assert.True(Vector3.Distance(new Vector3(2, 0, 3), dropped.position) < 0.01f);
			host.Execute("wait 0.5");
			Assert.Contains("_Scene/HUD/HUDRoot/HealthLabel (label) \"100\"", Screen(host));
			Assert.Empty(m_pExceptions);
		}

		[Fact]
		public void EntriesTeleportWithinTheSceneOrSaveItAndLoadTheOther()
		{
			string path = NewDataPath();
			Host.GameHost host = NewGame(path);
			Player player = Player.instance;
			// The start entry at z 10 and the portal under the player: he must be moved to the
			// start entry without a scene change.
			host.Execute("place prefabs/entries/village_start 0 0 10");
			host.Execute("place prefabs/entries/village_portal 0 0 0");
			host.Execute("wait 1");
			Assert.True(Vector3.Distance(new Vector3(0, 0, 10), player.position) < 0.01f);
			Assert.Equal("village", Application.loadedLevelName);

			host.Execute("spawn 603001 2 0 10");
			// An entry to the bunker placed where he stands; the village is saved with the item
			// spawned beside him.
			host.Execute("place prefabs/entries/village_to_bunker 0 0 10");
			host.Execute("wait 0.5");
			Assert.Equal("bunker", Application.loadedLevelName);
			Assert.Equal("bunker", WorldData.instance.currentScene.id);
			Assert.Same(player, Player.instance);
			Assert.False(CoreManager.isPaused);
			Assert.False(SceneManager.instance.isInAction);
			// After the load no entry areas are left.
			Assert.Empty(Object.FindObjectsOfType<EntryArea>());
			string village = File.ReadAllText(Path.Combine(path, "profiles", PlayerProfile.C_DEFAULT_PROFILE_ID, "world", "village.dat"));
			Assert.Contains("603001", village);
			// The game data now names the bunker-side entry as the player's position.
			Assert.Contains("\"player_position_entry\": \"bunker_from_village\"", File.ReadAllText(Path.Combine(path, "profiles", PlayerProfile.C_DEFAULT_PROFILE_ID, "game_data.dat")));
			Assert.Contains("_Scene/HUD/HUDRoot/HealthLabel (label) \"100\"", Screen(host));

			// saved at the bunker's entry: a continued game loads the bunker through it
			host = Start(path);
			host.Execute("click _Scene/_MainMenu/Continue");
			Assert.Equal("bunker", Application.loadedLevelName);
			Assert.NotNull(Player.instance);
			Assert.Empty(m_pExceptions);
		}

		[Fact]
		public void DeathFadesRemovesTheProfileAndReturnsToTheMenu()
		{
			string path = NewDataPath();
			Host.GameHost host = NewGame(path);
			host.Execute("key Escape");
			host.Execute("click _Scene/_MainMenu/Leave");
			host.Execute("click _Scene/_MainMenu/Continue");
			host.Execute("place prefabs/world/ground 0 0 0");
			host.Execute("wait 0.5");
			string profile = Path.Combine(path, "profiles", PlayerProfile.C_DEFAULT_PROFILE_ID);
			Assert.True(Directory.Exists(profile));

			// Far more damage than the 100 health the HUD shows.
			Player.instance.playerData.ReceiveDamage(1000.0f);
			host.Execute("wait 3.5");
			Assert.True(Player.instance.isDead);
			// Midway through the fade, the alpha must start with 0.3 to 0.6, and the profile is
			// not yet removed.
			Assert.Matches("_Game/LoadingUI/Fade \\(sprite\\) black alpha 0\\.[3-6]", Screen(host));
			Assert.True(Directory.Exists(profile));

			// After the fade finishes, the profile folder is deleted and the main level is loaded.
			host.Execute("wait 3");
			Assert.True(Player.instance == null);
			Assert.Null(PlayerProfile.instance);
			Assert.False(Directory.Exists(profile));
			Assert.Equal("main", Application.loadedLevelName);
			string screen = Screen(host);
			Assert.Contains("_Scene/_MainMenu/NewGame (button) enabled", screen);
			Assert.DoesNotContain("_Scene/_MainMenu/Continue", screen);
			Assert.DoesNotContain("Fade", screen);
			Assert.Empty(m_pExceptions);

			// a world scene loaded with no profile active: loaded, and the loading screen goes
			Assert.True(LoadManager.instance.StartLoadWorldScene(new LoadSceneData() { scene = WorldData.instance.GetScene("village") }));
			host.Execute("wait 0.1");
			Assert.Equal("village", Application.loadedLevelName);
			Assert.DoesNotContain("_Game/LoadingUI/Loading", Screen(host));
			Assert.Empty(m_pExceptions);
		}

		[Fact]
		public void NewGameGivesEachStoredSeparatelyItemItsOwnData()
		{
			// Only the loaded info is needed; no game is begun.
			Start(NewDataPath());
			// The defaults are edited in place: two pistols, each with max_resource 0.5, then put
			// back after Create so later reads of the defaults see them unchanged.
			ValueDictionary pistol = (ValueDictionary)InfoManager.GetPlayerDefaults(101000)["inventory"]["601002"];
			Value quantity = pistol["quantity"];
			ValueList two = new ValueList(), half = new ValueList();
			two.Add(new Value(2));
			half.Add(new Value(0.5f));
			pistol["quantity"] = two;
			pistol["max_resource"] = half;

			PlayerGameData game = new PlayerGameData();
			ValueDictionary data = new ValueDictionary();
			data["player"] = new ValueDictionary();
			// Create gets only an empty player entry, so the test expects the inventory to come
			// from the defaults.
			game.Create(data);
			pistol["quantity"] = quantity;
			pistol.Remove("max_resource");

			List<InventoryItem> items;
			// The count of 2 comes from the quantity list; each item has its own data, and both
			// must read 50.
			Assert.Equal(2, game.player.inventory.FindAll(601002, out items));
			Assert.Equal(2, items.Count);
			Assert.Equal(50, items[0].data.maxResource);
			Assert.Equal(50, items[1].data.maxResource);
			Assert.Equal(50, items[0].data.resource);
		}

		// The items and their quantities, in order.
		private static string Inventory(Player player)
		{
			List<InventoryItem> items;
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			foreach (int id in new int[] { 601001, 601002, 603001, 603002, 604001, 607001, 610035 })
				text.Append(id).Append('x').Append(player.playerData.inventory.FindAll(id, out items)).Append(' ');
			return text.ToString();
		}
	}
}
