/*
 * Drives a full game through Host.GameHost, which takes text commands (click, rclick, drag, key,
 * mouse, wait, screen) and prints the visible UI as lines into m_screen. Each test first calls
 * Start, which creates the host in a fresh temp folder and fills the player's inventory. The test
 * then calls Run to execute commands and read back the screen lines. Assertions match whole lines
 * such as `path (label) "text"`, or match path prefixes through Shows. Tests also read and change
 * game state directly, and Use fakes a world object being used by writing the player's private
 * target fields and emitting the signal the UI reacts to.
 */
using System.Collections.Generic;
using System.IO;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SceneUITests
	{
		/// <summary>
		/// Path prefixes of the full-screen menu, its recipe detail panel and the interaction side
		/// panel, as they appear at the start of screen lines.
		/// </summary>
		private const string LUCH = "_Scene/UI Root/LUCH/";
		private const string CRAFT = LUCH + "Crafting/RecipeInfo/";
		private const string SIDE = "_Scene/UI Root/Interaction/Panel/";

		/// <summary>
		/// Everything the host prints collects here, and Run clears it so only the last screen dump
		/// is returned.
		/// </summary>
		private readonly StringWriter m_screen = new StringWriter();
		private Host.GameHost m_host;
		private Player m_player;

		// A new game from the main menu, the player carrying the items
		private void Start(params int[] items)
		{
			// A new GUID folder per call, so no two games share a data path.
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			m_host = new Host.GameHost(path, m_screen);
			m_host.Execute("click _Scene/_MainMenu/NewGame");
			// Gives the new game half a second after the click before Player.instance is read.
			m_host.Execute("wait 0.5");

			m_player = Player.instance;
			// The inventory is emptied so it holds exactly the listed ids. Repeated ids are added
			// one by one and stack, e.g. 610002 twice shows as Item_2 with quantity "2".
			m_player.inventory.Clear();
			foreach (int id in items)
				m_player.inventory.AddImmediately(ObjectTools.CreateBaseEntityData(id) as ItemData);
			// One frame lets the inventory changes reach the UI before the first Run.
			m_host.Frame();
		}

		// Runs the commands and returns what the last screen shows of the path
		private List<string> Run(params string[] commands)
		{
			// The first clear drops older output. The clear after the commands drops whatever they
			// printed, so the result holds only the screen dump. With no commands, Run just dumps
			// the current screen, which is used after widgets are changed directly.
			m_screen.GetStringBuilder().Clear();
			foreach (string cmd in commands)
				m_host.Execute(cmd);
			m_screen.GetStringBuilder().Clear();
			m_host.Execute("screen");
			// Each element is one line, such as `path (label) "text"` with optional suffixes like
			// alpha or scale.
			return new List<string>(m_screen.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>
		/// Prefix match for lines whose text or suffix varies. With a bare panel prefix, it is true
		/// if any widget under that panel is shown.
		/// </summary>
		private static bool Shows(List<string> lines, string start)
		{
			return lines.Exists(l => l.StartsWith(start));
		}

		[Fact]
		public void LuchOpensWithInventoryAndInfoAndTabsSwitchPanels()
		{
			Start(601001, 603002, 610002, 610002);

			// Tab opens the full-screen menu, and the wait lets it appear.
			List<string> s = Run("key Tab", "wait 0.1");
			Assert.Contains(LUCH + "Inventory/Weight (label) \"Kg 0/20\"", s);
			Assert.Contains(LUCH + "Inventory/Money (label) \"Ф 0\"", s);
			Assert.Contains(LUCH + "Inventory/Items/List/Items/Item_0/Label (label) \"Knife\"", s);
			// The four ids give three rows, because the two 610002 stack into Item_2.
			Assert.Contains(LUCH + "Inventory/Items/List/Items/Item_2/Quantity (label) \"2\"", s);
			Assert.Contains(LUCH + "Info/Health/Label (label) \"Health\"", s);
			Assert.Contains(LUCH + "Info/Health/Value (label) \"100\"", s);
			Assert.Contains(LUCH + "Info/Captions/Primary (label) \"Primary\"", s);
			Assert.True(Shows(s, LUCH + "Info/Head/Item "));
			// The HUD is hidden while this menu is open.
			Assert.False(Shows(s, "_Scene/HUD/HUDRoot/"));

			// the panel's help button opens its hint
			s = Run("click " + LUCH + "Inventory/Help");
			// The caption text itself contains quotes, hence the escaped `\"` around Inventory.
			Assert.Contains("_Scene/UI Root/Hint/Caption (label) \"\\\"Inventory\\\"\"", s);

			s = Run("click " + LUCH + "Inventory/Items/List/Items/Item_1");
			Assert.Contains(LUCH + "Inventory/ItemInfo/Name (label) \"Bandage\"", s);
			Assert.Contains(LUCH + "Inventory/ItemInfo/Description (label) \"Stops bleeding.\"", s);
			Assert.Contains(LUCH + "Inventory/ItemInfo/StatsCaption (label) \"Stats\"", s);
			Assert.Contains(LUCH + "Inventory/ItemInfo/DescriptionCaption (label) \"Description\"", s);

			s = Run("click " + LUCH + "Tabs/Crafting");
			// The crafting tab replaces the info panel, while the inventory stays beside it.
			Assert.False(Shows(s, LUCH + "Info/"));
			Assert.True(Shows(s, LUCH + "Crafting/"));
			Assert.True(Shows(s, LUCH + "Inventory/"));
			s = Run("click " + LUCH + "Tabs/Info");
			Assert.True(Shows(s, LUCH + "Info/"));
			Assert.False(Shows(s, LUCH + "Crafting/"));
		}

		[Fact]
		public void CraftingMakesItemsFromIngredients()
		{
			Start(605001, 610002, 610002, 610036);

			// the jacket broken in the inventory: the crafting tab shows its cloth
			Run("key Tab", "rclick " + LUCH + "Inventory/Items/List/Items/Item_0", "click _Scene/UI Root/ContextMenu/Button_0");
			List<string> s = Run("click " + LUCH + "Tabs/Crafting");
			Assert.Contains(LUCH + "Crafting/Recipes/Table/00/Name (label) \"Medicine\"", s);
			Assert.Contains(LUCH + "Crafting/Recipes/Table/00/Recipes/00/Label (label) \"Bandage\"", s);
			// A recipe drawn at alpha 0.15 is faded. The campfire kit is later shown to lack
			// resources.
			Assert.Contains(LUCH + "Crafting/Recipes/Table/01/Recipes/00/Label (label) \"Campfire kit\" alpha 0.15", s);

			s = Run("click " + LUCH + "Crafting/Recipes/Table/00/Recipes/00");
			Assert.Contains(CRAFT + "Ingredients/00/Name (label) \"Cloth\"", s);
			// Cloth is 2 from the start plus what breaking the jacket gave, 5 in all, with 2
			// required per craft.
			Assert.Contains(CRAFT + "Ingredients/00/Required (label) \"2/\"", s);
			Assert.Contains(CRAFT + "Ingredients/00/Available (label) \"5\"", s);
			Assert.Equal(2, UIRecipe.selected.craftingData.maxQuantity); // 5 cloth make the bandages twice

			// Raising the amount to 2 scales the requirement, 2 × 2 = 4.
			s = Run("click " + CRAFT + "Amount/Next");
			Assert.Contains(CRAFT + "Amount/Value (label) \"2\"", s);
			Assert.Contains(CRAFT + "Ingredients/00/Required (label) \"4/\"", s);
			s = Run("click " + CRAFT + "Amount/Prev");
			Assert.Contains(CRAFT + "Amount/Value (label) \"1\"", s);
			Assert.Contains(CRAFT + "Ingredients/00/Required (label) \"2/\"", s);

			// the range widened past a value at its end: Next goes on again
			UILRSelector amount = GameObject.Find(CRAFT + "Amount").GetComponent<UILRSelector>();
			// Puts the selector at its end, then widens the range by one, so Next must become
			// enabled again even though current did not change.
			amount.current = amount.max;
			amount.max += 1;
			Assert.Contains(CRAFT + "Amount/Next (button) enabled", Run());
			// Restores the amount and the range before Max is tested.
			amount.current = 1;
			amount.max -= 1;

			// Max jumps straight to maxQuantity, 2.
			s = Run("click " + CRAFT + "Max");
			Assert.Contains(CRAFT + "Amount/Value (label) \"2\"", s);
			Assert.Contains(CRAFT + "Ingredients/00/Required (label) \"4/\"", s);

			s = Run("click " + CRAFT + "Create");
			// While the message fades, its line carries an alpha suffix, so it is cut at " alpha"
			// before matching the exact text.
			Assert.Contains("_Scene/UI Root/Messenger/Label (label) \"Items crafted!\"", s.ConvertAll(l => l.Split(" alpha")[0]));
			// 5 cloth minus 4 used leaves 1. The two crafts gave 4 bandages, and none were held
			// before.
			Assert.Contains(CRAFT + "Ingredients/00/Available (label) \"1\"", s);
			Assert.Equal(4, m_player.inventory.Find(603002).quantity);
			Assert.Equal(1, m_player.inventory.Find(610002).quantity);

			// The second row's recipe cannot be made, so Max reports the shortage and Create stays
			// disabled.
			s = Run("click " + LUCH + "Crafting/Recipes/Table/01/Recipes/00", "click " + CRAFT + "Max");
			Assert.Contains("_Scene/UI Root/Messenger/Label (label) \"Not enough resources\"", s.ConvertAll(l => l.Split(" alpha")[0]));
			Assert.Contains(CRAFT + "Create (button) disabled", s);
		}

		[Fact]
		public void LuchAndMenuPauseTheGameAndHideTheHud()
		{
			Start();

			List<string> s = Run("key Tab", "wait 0.1");
			Assert.True(CoreManager.isPaused);
			Assert.Equal(UIState.FullScreenMenu, SceneUIManager.state);
			Assert.False(Shows(s, "_Scene/HUD/HUDRoot/"));

			// OnOff closes the menu, and the half-second wait covers its closing.
			s = Run("click " + LUCH + "OnOff", "wait 0.5");
			Assert.False(CoreManager.isPaused);
			Assert.Equal(UIState.InGame, SceneUIManager.state);
			Assert.Contains("_Scene/HUD/HUDRoot/HealthLabel (label) \"100\"", s);
			Assert.False(Shows(s, LUCH));

			// Escape opens the main menu, which also pauses the game. Tab does nothing while that
			// menu is up.
			s = Run("key Escape");
			Assert.True(CoreManager.isPaused);
			Assert.Contains("_Scene/_MainMenu/Resume (button) enabled", s);
			Assert.False(Shows(s, "_Scene/HUD/HUDRoot/"));
			s = Run("key Tab");
			Assert.False(Shows(s, LUCH));

			s = Run("click _Scene/_MainMenu/Resume");
			Assert.False(CoreManager.isPaused);
			Assert.False(Shows(s, "_Scene/_MainMenu/"));
			Assert.True(Shows(s, "_Scene/HUD/HUDRoot/"));

			// a bed asks how long to rest; the game goes on behind the popup
			Use<RestingPlace>(803001, false);
			s = Run("wait 0.1");
			Assert.Equal(UIState.PopupWindow, SceneUIManager.state);
			Assert.False(CoreManager.isPaused);
			Assert.Contains("_Scene/UI Root/PopupRest/Slider/Current (label) \"6h\"", s);
			Assert.True(Shows(s, "_Scene/HUD/HUDRoot/"));
			// Opening again while it is open still leaves a single Cancel enough to close it and
			// clear the use target.
			PopupRest.instance.Open(); // once more while open
			s = Run("click _Scene/UI Root/PopupRest/Cancel");
			Assert.Equal(UIState.InGame, SceneUIManager.state);
			Assert.False(Shows(s, "_Scene/UI Root/PopupRest"));
			Assert.Null(m_player.useTarget);
		}
	
		[Fact]
		public void HudFollowsThePlayersSignals()
		{
			// Six cans of 603001 and three bandages of 603002.
			Start(603001, 603001, 603001, 603001, 603001, 603001, 603002, 603002, 603002);

			List<string> s = Run("wait 0.1");
			Assert.Contains("_Scene/HUD/HUDRoot/HealthLabel (label) \"100\"", s);
			Assert.Contains("_Scene/HUD/HUDRoot/WeaponGroup/UnarmedIcon (sprite) unarmed", s);
			Assert.False(Shows(s, "_Scene/HUD/HUDRoot/Conditions/"));
			Assert.False(Shows(s, "_Scene/HUD/HUDRoot/OverloadIcon"));

			// canned meat makes thirsty: dehydration 0.7 is a green condition
			for (int i = 0; i < 6; ++i)
				m_player.playerData.UseItem(m_player.inventory.Find(603001));
			s = Run("wait 0.1");
			Assert.Contains("_Scene/HUD/HUDRoot/Conditions/DehydrationIcon (sprite) dehydration", s);
			Assert.Equal(SceneUIConsts.C_GREEN, GameObject.Find("_Scene/HUD/HUDRoot/Conditions/DehydrationIcon").GetComponent<UISprite>().color);

			// a bandage stops bleeding, it does not start it
			m_player.playerData.UseItem(m_player.inventory.Find(603002));
			Assert.False(Shows(Run("wait 0.1"), "_Scene/HUD/HUDRoot/Conditions/BleedingIcon"));

			// Equipping the bandage stack shows its count: 3 minus the one used is 2.
			Assert.True(m_player.EquipSlot(m_player.item1Slot, m_player.inventory.Find(603002)));
			s = Run("wait 0.1");
			Assert.Contains("_Scene/HUD/HUDRoot/ItemGroup/ItemLabel (label) \"2\"", s);

			// aiming at a locker: its name and what the action key does
			Container box = new GameObject("Locker").AddComponent<Container>();
			box.Spawn(ObjectTools.CreateBaseEntityData(801001));
			// Mirrors the player's own aiming by setting the private aim field, then emitting the
			// signal with the same locker.
			typeof(Player).GetField("m_pAimTarget", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(m_player, box);
			m_player.EmitSignal(Player.ON_CHANGE_AIM_TARGET, box);
			// No commands, only a screen dump, since the signal acts at once.
			s = Run();
			Assert.Contains("_Scene/HUD/HUDRoot/ActionLabel (label) \"Locker\\nPress \\\"E\\\": Search\"", s);

			// Twenty-six more 610001 items push the carried weight past the limit, so isOverload
			// turns true.
			for (int i = 0; i < 26; ++i)
				m_player.inventory.AddImmediately(ObjectTools.CreateBaseEntityData(610001) as ItemData);
			s = Run("wait 0.1");
			Assert.True(m_player.isOverload);
			Assert.Contains("_Scene/HUD/HUDRoot/OverloadIcon (sprite) overload", s);
		}

		// A thing of the world the player has just used (short or long): what the player's use handling does before it signals
		private T Use<T>(int id, bool isLong, params int[] items) where T : Entity
		{
			// The object is named after its type, then spawned from the entity data of the id.
			T e = new GameObject(typeof(T).Name).AddComponent<T>();
			e.Spawn(ObjectTools.CreateBaseEntityData(id));
			e.transform.parent = m_player.transform; // within reach: there is no ground to stand on
			e.transform.localPosition = Vector3.zero;
			// Items go into the object's own inventory, e.g. three 603001 become one stack of 3 in
			// a locker.
			foreach (int item in items)
				e.inventory.AddImmediately(ObjectTools.CreateBaseEntityData(item) as ItemData);
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			// The long-use field holds the object only for a long use and is null otherwise,
			// matching the isLong flag sent with the signal.
			typeof(Player).GetField("m_pUseTarget", flags).SetValue(m_player, e);
			typeof(Player).GetField("m_pUseTargetLong", flags).SetValue(m_player, isLong ? e : null);
			m_player.EmitSignal(Player.ON_CHANGE_USE_TARGET, e, isLong);
			return e;
		}

		[Fact]
		public void DragAndDropAndContextMenuMoveItems()
		{
			Start(601001, 603002, 603002, 603002, 603001, 603001, 603001, 605001);

			// inventory -> equipment slot
			List<string> s = Run("key Tab", "drag \"" + LUCH + "Inventory/Items/List/Items/Item_0\" \"" + LUCH + "Info/Primary\"");
			Assert.Contains(LUCH + "Info/Primary/Item/Label (label) \"Knife\"", s);
			Assert.Contains(LUCH + "Inventory/Items/List/Items/Item_0/Equiped (sprite) equip_mark", s);
			Assert.Equal(m_player.weapon1Slot, m_player.inventory.Find(601001).slot);
			// the LUCH closed (it takes 0.25 s), the weapon key takes the knife in hand
			Assert.True(Shows(Run("key Tab", "wait 0.3", "key Alpha2", "wait 0.5"), "_Scene/HUD/HUDRoot/WeaponGroup/WeaponIcon"));
			// Reopens the menu for the context-menu steps.
			Run("key Tab");

			// right click: use, unequip
			s = Run("rclick " + LUCH + "Inventory/Items/List/Items/Item_1");
			Assert.Contains("_Scene/UI Root/ContextMenu/Caption (label) \"Bandage\"", s);
			Assert.Contains("_Scene/UI Root/ContextMenu/Button_0/Label (label) \"Use\"", s);
			Assert.Contains("_Scene/UI Root/ContextMenu/Button_1/Label (label) \"Drop\"", s);
			// Using a bandage takes its stack from 3 to 2 and closes the context menu.
			s = Run("click _Scene/UI Root/ContextMenu/Button_0");
			Assert.Contains(LUCH + "Inventory/Items/List/Items/Item_1/Quantity (label) \"2\"", s);
			Assert.False(Shows(s, "_Scene/UI Root/ContextMenu/Button_"));
			Assert.Contains("_Scene/UI Root/ContextMenu/Button_0/Label (label) \"Unequip\"", Run("rclick " + LUCH + "Info/Primary/Item"));
			s = Run("click _Scene/UI Root/ContextMenu/Button_0");
			Assert.Contains(LUCH + "Info/Primary/Item/Label (label) \"\"", s);
			Assert.Null(m_player.inventory.Find(601001).slot);

			// drop one can of three: the amount selector, then the can lies in the world
			s = Run("rclick " + LUCH + "Inventory/Items/List/Items/Item_2", "click _Scene/UI Root/ContextMenu/Button_1");
			Assert.Contains("_Scene/UI Root/AmountSelector/Slider/Max (label) \"3\"", s);
			// Slider value 0 picks the smallest amount, 1, so the stack goes from 3 to 2.
			GameObject.Find("_Scene/UI Root/AmountSelector/Slider").GetComponent<UISlider>().value = 0.0f;
			s = Run("click _Scene/UI Root/AmountSelector/Ok");
			Assert.Contains(LUCH + "Inventory/Items/List/Items/Item_2/Quantity (label) \"2\"", s);
			// The dropped can lies in the world as an Item whose inventory item belongs to no
			// inventory.
			Assert.Contains(Object.FindObjectsOfType<Item>(), i => i.inventoryItem != null && i.inventoryItem.id == 603001 && i.inventoryItem.inventory == null);

			// break: the jacket comes apart into its cloth
			s = Run("rclick " + LUCH + "Inventory/Items/List/Items/Item_3");
			Assert.Contains("_Scene/UI Root/ContextMenu/Button_0/Label (label) \"Break\"", s);
			Run("click _Scene/UI Root/ContextMenu/Button_0");
			Assert.Null(m_player.inventory.Find(605001));
			// Breaking the jacket gives 3 cloth, and no cloth was held before.
			Assert.Equal(3, m_player.inventory.Find(610002).quantity);

			// between inventories: a stack asks how many
			s = Run("click " + LUCH + "OnOff", "wait 0.5");
			Container box = Use<Container>(801001, false, 603001, 603001, 603001);
			s = Run("wait 0.5", "drag \"" + SIDE + "Top/Loot/Items/List/Items/Item_0\" \"" + SIDE + "Player/Items\"");
			Assert.Contains("_Scene/UI Root/AmountSelector/Slider/Max (label) \"3\"", s);
			UISlider slider = GameObject.Find("_Scene/UI Root/AmountSelector/Slider").GetComponent<UISlider>();
			// 0.5 on the 1-to-3 slider picks 2: the locker keeps 1, and the player's 2 cans become
			// 4.
			slider.value = 0.5f;
			s = Run("click _Scene/UI Root/AmountSelector/Ok");
			Assert.Contains(SIDE + "Top/Loot/Items/List/Items/Item_0/Quantity (label) \"1\"", s);
			Assert.Contains(SIDE + "Player/Items/List/Items/Item_2/Label (label) \"Canned meat\"", s);
			Assert.Contains(SIDE + "Player/Items/List/Items/Item_2/Quantity (label) \"4\"", s);
			Assert.Equal(1, box.inventory.Find(603001).quantity);
		}

		[Fact]
		public void UseOpensTheSidePanelAndJournalShowsTopics()
		{
			Start();

			List<string> s = Run("wait 0.1");
			// A locker holding one can.
			Use<Container>(801001, false, 603001);
			s = Run("wait 0.5");
			Assert.Equal(UIState.SidePanel, SceneUIManager.state);
			Assert.Contains(SIDE + "Top/Loot/Name (label) \"Locker\"", s);
			Assert.Contains(SIDE + "Top/Loot/Items/List/Items/Item_0/Label (label) \"Canned meat\"", s);
			// TakeAll moves the can, which becomes Item_0 in the player's empty list.
			s = Run("click " + SIDE + "Top/Loot/TakeAll");
			Assert.Contains(SIDE + "Player/Items/List/Items/Item_0/Label (label) \"Canned meat\"", s);
			// The 0.6 s wait lets the side panel close before its state is checked.
			s = Run("click " + SIDE + "Exit", "wait 0.6");
			Assert.Equal(UIState.InGame, SceneUIManager.state);
			Assert.False(Shows(s, SIDE));
			Assert.Null(m_player.useTarget);

			// a wardrobe hides the player; the HUD tells how to come out
			HiddenPlace wardrobe = Use<HiddenPlace>(804001, false);
			s = Run("wait 0.2");
			Assert.Equal(wardrobe, m_player.parentEntity);
			Assert.Contains("_Scene/HUD/HUDRoot/ActionLabel (label) \"Wardrobe\\nPress \\\"E\\\": Unhide\"", s);

			// The menu still opens while hidden, and the journal tab replaces the info panel.
			s = Run("key Tab", "click " + LUCH + "Tabs/Journal");
			Assert.True(Shows(s, LUCH + "Journal/Text"));
			Assert.False(Shows(s, LUCH + "Info/"));

			// the manual's topics: one with subtopics unfolds them, one with text shows it, one without text changes nothing
			Assert.Contains(LUCH + "Journal/Topics/04 (label) \"Locks\"", s);
			// A subtopic at scale 0.00 is folded.
			Assert.Contains(LUCH + "Journal/Topics/01/Topics/01 (label) \"Cold\" scale 0.00", s);
			// Clicking topic 01 unfolds it, marked by "-", and clicking its "Cold" subtopic shows
			// that subtopic's text.
			s = Run("click " + LUCH + "Journal/Topics/01", "click " + LUCH + "Journal/Topics/01/Topics/01");
			Assert.Contains(LUCH + "Journal/Topics/01/Sign (label) \"-\"", s);
			Assert.Contains(LUCH + "Journal/Topics/01/Topics/01 (label) \"Cold\"", s);
			Assert.Contains(LUCH + "Journal/Text (label) \"Cold lowers your temperature. A lit campfire nearby warms you.\"", s);
			// Clicking the parent again folds it, and the text stays.
			s = Run("click " + LUCH + "Journal/Topics/01");
			Assert.Contains(LUCH + "Journal/Topics/01/Topics/01 (label) \"Cold\" scale 0.00", s);
			Assert.Contains(LUCH + "Journal/Text (label) \"Cold lowers your temperature. A lit campfire nearby warms you.\"", s);
		}
	}
}
