/*
 * Checks the game's info tables after a fresh start: that ids resolve to their info kinds, that
 * crafting recipes are grouped by category with their resources, that random item schemes yield
 * only their own items and quantities, and that the player's defaults are read. Each test starts a
 * new host on its own temporary folder, and a static log handler collects error and exception
 * lines so a test can require that none were logged.
 */
using System.Collections.Generic;
using System.IO;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class InfoTests
	{
		/// <summary>
		/// Static, so it is shared by every test in the class; StartGame clears it, so it only
		/// holds what was logged since the last start.
		/// </summary>
		private static List<string> s_errors = new List<string>();

		// Starts the game and keeps the error lines it logs.
		private static void StartGame()
		{
			s_errors.Clear();
			// Removing before adding keeps exactly one handler attached however often the game is
			// started; without the removal each error would be recorded once per earlier start.
			Debug.onLog -= OnLog;
			Debug.onLog += OnLog;
			// A new GUID folder per start, so no test reads settings or profiles written by
			// another.
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			// The host is not kept; the tests read the loaded tables through InfoManager's static
			// members.
			new Host.GameHost(path, TextWriter.Null);
		}

		private static void OnLog(string text, LogType type)
		{
			if (type == LogType.Error || type == LogType.Exception)
				s_errors.Add(text);
		}

		[Fact]
		public void GetInfoRoutesIdsToTheirKinds()
		{
			StartGame();

			Assert.Empty(s_errors);
			WeaponItemInfo pistol = InfoManager.GetInfo(601002) as WeaponItemInfo;
			Assert.NotNull(pistol);
			Assert.Equal(701001, pistol.bulletInfo.id);
			Assert.NotNull(pistol.atlas);
			Assert.IsType<GauntInfo>(InfoManager.GetInfo(301001));
			Assert.IsType<CampfireInfo>(InfoManager.GetInfo(802001));
			Assert.IsType<DoorInfo>(InfoManager.GetInfo(901001));
			// The base info's kind is checked as well as its type.
			Assert.Equal(Kind.INTERACTIVE, ((BaseEntityInfo)InfoManager.GetInfo(802001)).type);
		}

		[Fact]
		public void CraftingRecipesAreListedByCategoryWithTheirResources()
		{
			StartGame();

			List<CraftingRecipe> recipes = InfoManager.GetCraftingRecipes(2);
			Assert.Equal("Survival", InfoManager.GetCraftingCategory(2).name);
			// The ids are compared as an array, so the recipes must come in this order.
			Assert.Equal(new[] { 603003, 610035 }, recipes.ConvertAll(r => r.item.id).ToArray());
			Assert.Equal(new[] { "610001x3", "610002x1" }, recipes[0].resources.ConvertAll(r => r.item.id + "x" + r.quantity).ToArray());
		}

		[Fact]
		public void RandomSchemeSelectorProducesItemsOfItsSchemes()
		{
			StartGame();

			List<int> possible = new List<int> { 603001, 603002, 604001, 610001, 610002 };
			// Drawn 20 times because the selector is random; every draw must be non-empty, with
			// ids from the list and quantities from 1 to 8.
			for (int i = 0; i < 20; ++i)
			{
				List<ItemResource> items = InfoManager.GetItemRandomSchemeSelector(1).GetRandomItems();
				Assert.NotEmpty(items);
				Assert.All(items, r => Assert.Contains(r.item.id, possible));
				Assert.All(items, r => Assert.InRange(r.quantity, 1, 8));
			}
			ItemResource meat = Assert.Single(InfoManager.GetItemRandomSchemeSelector(2).GetRandomItems());
			Assert.Equal(603005, meat.item.id);
		}

		[Fact]
		public void PlayerDefaultsAreReadForThePlayer()
		{
			StartGame();

			PlayerInfo player = InfoManager.GetChrInfo(101000) as PlayerInfo;
			Assert.Equal(2, player.GetSkill("lockpick"));
			Assert.Equal(WeatherManager.dayLength, player.hungerTime, 0); // hunger runs out in a world day of play
			ValueDictionary inventory = InfoManager.GetPlayerDefaults(101000)["inventory"].ToDictionary();
			// The quantity is stored as a list; its first element holds the count.
			Assert.Equal(3, (int)inventory["610035"]["quantity"].ToList()[0]);
			Assert.Equal("village", InfoManager.worldInfo.GetEntryPoint(InfoManager.worldInfo.storyModeStartLocation.outEntry).scene);
		}
	}
}
