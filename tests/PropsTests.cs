using System.Collections.Generic;
using System.IO;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PropsTests
	{
		/// <summary>
		/// Path prefix of the top of the interaction panel, where the lock, loot and campfire
		/// panels sit.
		/// </summary>
		private const string SIDE = "_Scene/UI Root/Interaction/Panel/Top/";
		private const string REST = "_Scene/UI Root/PopupRest/";

		private Host.GameHost m_host;
		private Player m_player;

		// Starts the game and begins a new one from the main menu: the village, the player at its start
		private void StartGame()
		{
			// Each test writes its state to its own folder under the temp path.
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			m_host = new Host.GameHost(path, TextWriter.Null);
			m_host.Execute("click _Scene/_MainMenu/NewGame");
			m_host.Execute("wait 0.02");
			m_host.Execute("place prefabs/world/ground 0 0 0");
			m_host.Execute("wait 0.5");
			m_player = Player.instance;
		}

		private static T Spawn<T>(int id, Vector3 pos) where T : BaseEntity
		{
			return ObjectTools.SpawnBaseEntity(ObjectTools.CreateBaseEntityData(id), pos, Quaternion.identity) as T;
		}

		private static InventoryItem Give(Entity e, int id, int quantity)
		{
			ItemData data = ObjectTools.CreateBaseEntityData(id) as ItemData;
			data.quantity = quantity;
			return e.inventory.Add(data);
		}

		// The player has just used the thing (short or long), as the player's use handling signals it to the scene UI
		private void Use(Entity e, bool isLong)
		{
			// Sets the private use targets by reflection; the long target is set only for a long
			// use. It then emits the signal with (e, isLong) and runs one frame.
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			typeof(Player).GetField("m_pUseTarget", flags).SetValue(m_player, e);
			typeof(Player).GetField("m_pUseTargetLong", flags).SetValue(m_player, isLong ? e : null);
			m_player.EmitSignal(Player.ON_CHANGE_USE_TARGET, e, isLong);
			m_host.Frame();
		}

		/// <summary>
		/// A door whose lock type is anything but NoLock, including Broken, starts locked.
		/// </summary>
		private static Door SpawnDoor(int id, LockType lockType, KeyType keyType, int lockId, string lockUid, int lockLevel)
		{
			DoorData data = ObjectTools.CreateBaseEntityData(id) as DoorData;
			data.lockType = lockType;
			data.lockedType = lockType == LockType.NoLock ? LockedType.Unlocked : LockedType.Locked;
			data.keyType = keyType;
			data.lockId = lockId;
			data.lockUid = lockUid;
			data.lockLevel = lockLevel;
			return ObjectTools.SpawnBaseEntity(data, Vector3.zero, Quaternion.identity) as Door;
		}

		// The player takes all from the village's locker through its loot panel
		private void LootLocker()
		{
			m_player.position = new Vector3(3, 0, 1.3f);
			Use(Object.FindObjectOfType<Container>(), false);
			m_host.Execute("click " + SIDE + "Loot/TakeAll");
			m_host.Execute("click _Scene/UI Root/Interaction/Panel/Exit");
		}

		// The village's door at x (its doors stand in a row at z 5); the player goes up to it
		private static Door GoToDoor(float x)
		{
			// The player stands 0.5 m to the right of the door and 0.7 m in front of it. Vector3
			// == allows a tiny difference; Find gives null if no door matches.
			Player.instance.position = new Vector3(x + 0.5f, 0, 4.3f);
			return System.Array.Find(Object.FindObjectsOfType<Door>(), d => d.position == new Vector3(x, 0, 5));
		}

		// Job 2: the village's doors: a latch opens from the panel, the door opens and closes; the bunker key opens its door
		// only once looted from the locker; the code door refuses a wrong code; the lock pick opens a lock within the
		// player's skill and not one above it; a door breaks
		[Fact]
		public void DoorsOpenAndTheirLocksOpenWithWhatTheyAreMadeFor()
		{
			StartGame();
			Player player = m_player;
			InventoryItem picks = player.inventory.Find(610035);
			m_host.Execute("place prefabs/spawners/village_props 0 0 0");
			m_host.Frame();

			// a latch: refused while locked, the panel's latch slider opens it
			Door door = GoToDoor(0);
			Transform leaf = door.transform;
			// A short use of a locked door leaves it closed. A long use opens the lock panel
			// instead.
			Use(door, false);
			Assert.Equal(DoorStatus.Closed, door.status);
			Use(door, true);
			// Setting the slider's value is enough to work the latch; no drag is needed.
			GameObject.Find(SIDE + "Lock/Latch").GetComponent<UISlider>().value = 1.0f;
			Assert.Equal(LockedType.Unlocked, door.lockedType);
			m_host.Wait(1.0f);
			Use(door, false);
			Assert.Equal(DoorStatus.Opening, door.status);
			m_host.Wait(1.1f);
			Assert.Equal(DoorStatus.Opened, door.status);
			// An opened door turns 90 degrees about y. Closed, its leaf is back at local x 0.
			Assert.Equal(90.0f, leaf.localEulerAngles.y, 1);
			Use(door, false);
			m_host.Wait(1.1f);
			Assert.Equal(DoorStatus.Closed, door.status);
			Assert.Equal(0.0f, leaf.localPosition.x, 3);

			// the bunker door: no key and too hard a lock to pick, until the key is taken from the locker
			Door keyed = GoToDoor(-6);
			Use(keyed, true);
			Assert.Null(GameObject.Find(SIDE + "Lock/Key").GetComponent<UIDragableItem>().item);
			GameObject.Find(SIDE + "Lock/Latch").GetComponent<UISlider>().value = 1.0f;
			m_host.Execute("click " + SIDE + "Lock/PickLock");
			Assert.Equal(LockedType.Locked, keyed.lockedType);
			m_host.Execute("click _Scene/UI Root/Interaction/Panel/Exit");
			LootLocker();
			GoToDoor(-6);
			Use(keyed, true);
			Assert.Equal(609002, GameObject.Find(SIDE + "Lock/Key").GetComponent<UIDragableItem>().item.id);
			Assert.Single(GameObject.Find(SIDE + "Lock/Latch").GetComponent<UISlider>().onChange); // one try a move
			GameObject.Find(SIDE + "Lock/Latch").GetComponent<UISlider>().value = 1.0f;
			Assert.Equal(LockedType.Unlocked, keyed.lockedType);
			m_host.Wait(1.0f);

			// a code lock: a wrong code is refused, the world's code opens it
			Door coded = GoToDoor(6);
			Use(coded, true);
			foreach (char c in "0000")
				m_host.Execute("click " + SIDE + "Lock/Code/Keys/" + c);
			m_host.Execute("click " + SIDE + "Lock/Code/Enter");
			Assert.Equal(LockedType.Locked, coded.lockedType);
			m_host.Execute("click " + SIDE + "Lock/Code/Reset");
			// The code is the world's random value, read at run time rather than written into the
			// test.
			foreach (char c in (string)WorldData.instance.GetWorldRandomElementValue("bunker_code"))
				m_host.Execute("click " + SIDE + "Lock/Code/Keys/" + c);
			m_host.Execute("click " + SIDE + "Lock/Code/Enter");
			Assert.Equal(LockedType.Unlocked, coded.lockedType);
			m_host.Wait(1.0f);
			Use(coded, false);
			m_host.Wait(2.1f);
			// This door's leaf slides 1.75 m to the left instead of turning.
			Assert.Equal(-1.75f, coded.transform.Find("Leaf").localPosition.x, 3);

			// the lock pick and the skill (2) open a lock of level 2, using up one pick; a lock of level 3 refuses
			Door picked = GoToDoor(-3);
			Use(picked, true);
			m_host.Execute("click " + SIDE + "Lock/PickLock");
			Assert.Equal(LockedType.Unlocked, picked.lockedType);
			Assert.Equal(2, picks.quantity);
			m_host.Wait(1.0f);
			Door hard = GoToDoor(3);
			Use(hard, true);
			Assert.Equal("Level required: 3 (Current: 2)", GameObject.Find(SIDE + "Lock/Required").GetComponent<UILabel>().text);
			m_host.Execute("click " + SIDE + "Lock/PickLock");
			Assert.Equal(LockedType.Locked, hard.lockedType);
			Assert.Equal(2, picks.quantity);

			// a breakable door breaks under hits
			door.OnHit(new HitData { damage = 60.0f });
			Assert.False(door.isBroken);
			door.OnHit(new HitData { damage = 60.0f });
			Assert.True(door.isBroken);
			Assert.False(door.canUse);
		}

		// Locks refuse the wrong key, a tool of the wrong kind and too little skill; an electronic tool spends its charge
		[Fact]
		public void LocksRefuseWrongKeysToolsAndSkill()
		{
			StartGame();
			InventoryItem pick = m_player.inventory.Find(610035);
			InventoryItem tool = Give(m_player, 610036, 1);
			InventoryItem key = Give(m_player, 609002, 1);

			// The lock wants key id 609099, so the key given is refused. The pick at level 1 is
			// below the lock's level 2, and this tool is refused on this lock even at level 2.
			Door keyed = SpawnDoor(901001, LockType.Key, KeyType.KeyId, 609099, "", 2);
			Assert.False(keyed.Picklock(new PicklockData { picklockMethod = PicklockMethod.Item, item = key }));
			Assert.False(keyed.Picklock(new PicklockData { picklockMethod = PicklockMethod.Picklock, item = pick, level = 1 }));
			Assert.False(keyed.Picklock(new PicklockData { picklockMethod = PicklockMethod.Picklock, item = tool, level = 2 }));
			Assert.Equal(LockedType.Locked, keyed.lockedType);
			Assert.False(keyed.Toggle());

			Door electronic = SpawnDoor(901002, LockType.Key, KeyType.ElectronicKeyId, 609099, "", 0);
			Assert.False(electronic.Picklock(new PicklockData { picklockMethod = PicklockMethod.Picklock, item = pick }));
			// The tool spends one charge per opening: 9 here, then 8 after the code lock.
			Assert.True(electronic.Picklock(new PicklockData { picklockMethod = PicklockMethod.Picklock, item = tool }));
			Assert.Equal(9, tool.resource);

			// the code tool opens a code lock from the lock panel
			Door coded = SpawnDoor(901001, LockType.Key, KeyType.Code, -1, "bunker_code", 0);
			Use(coded, true);
			m_host.Execute("click " + SIDE + "Lock/PickLock");
			Assert.Equal(LockedType.Unlocked, coded.lockedType);
			Assert.Equal(8, tool.resource);

			ContainerData data = ObjectTools.CreateBaseEntityData(801001) as ContainerData;
			data.lockType = LockType.Key;
			data.lockedType = LockedType.Locked;
			data.lockUid = "42";
			Container locker = ObjectTools.SpawnBaseEntity(data, Vector3.zero, Quaternion.identity) as Container;
			// A wrong uid is refused and also leaves the locker blocked.
			Assert.False(locker.Picklock(new PicklockData { picklockMethod = PicklockMethod.Uid, uid = "24" }));
			Assert.True(locker.isBlocked);

			Door broken = SpawnDoor(901001, LockType.Broken, KeyType.None, -1, "", 0);
			Assert.Equal(LockableCause.BrokenLock, broken.lockableCause);
			Assert.False(broken.Toggle());
		}

		// Job 1: a coded locker opens from the lock panel into the loot panel, which lists its inventory; all is taken
		[Fact]
		public void ContainerOpensIntoTheLootPanelThatListsItsInventory()
		{
			StartGame();
			Player player = m_player;
			// The player stands 1 m from the locker at the origin.
			player.position = new Vector3(0, 0, -1);
			List<InventoryItem> items;
			ContainerData data = ObjectTools.CreateBaseEntityData(801001) as ContainerData;
			data.lockType = LockType.Key;
			data.lockedType = LockedType.Locked;
			data.keyType = KeyType.SingleKey;
			data.lockUid = "42";
			Container locker = ObjectTools.SpawnBaseEntity(data, Vector3.zero, Quaternion.identity) as Container;
			Give(locker, 603001, 2);
			int meat = player.inventory.FindAll(603001, out items);
			Give(locker, 601001, 1);

			Use(locker, false);
			// The code keyed in is the locker's lockUid, "42".
			m_host.Execute("click " + SIDE + "Lock/Code/Keys/4");
			m_host.Execute("click " + SIDE + "Lock/Code/Keys/2");
			m_host.Execute("click " + SIDE + "Lock/Code/Enter");
			Assert.Equal(LockedType.Unlocked, locker.lockedType);

			// true also finds the panel while it is inactive.
			UIPanelLoot loot = UIInteractionPanel.instance.GetComponentInChildren<UIPanelLoot>(true);
			Assert.True(loot.isOpened);
			// The list follows the order the items were given: Item_0, then Item_1.
			Assert.Equal("Canned meat", GameObject.Find(SIDE + "Loot/Items/List/Items/Item_0/Label").GetComponent<UILabel>().text);
			Assert.Equal("2", GameObject.Find(SIDE + "Loot/Items/List/Items/Item_0/Quantity").GetComponent<UILabel>().text);
			Assert.Equal("Knife", GameObject.Find(SIDE + "Loot/Items/List/Items/Item_1/Label").GetComponent<UILabel>().text);

			// one item dragged into the player's inventory, then all the rest
			m_host.Execute("drag \"" + SIDE + "Loot/Items/List/Items/Item_1\" \"_Scene/UI Root/Interaction/Panel/Player/Items\"");
			Assert.NotNull(player.inventory.Find(601001));
			Assert.Single(locker.inventory.items);
			m_host.Execute("click " + SIDE + "Loot/TakeAll");
			Assert.Empty(locker.inventory.items);
			Assert.Equal(meat + 2, player.inventory.FindAll(603001, out items));
		}

		// Job 3: a campfire is lit from its panel, cooks raw meat, warms the player, is recharged with firewood and burns down to ashes
		[Fact]
		public void CampfireCooksWarmsIsRechargedAndBurnsDown()
		{
			StartGame();
			Player player = m_player;
			player.position = new Vector3(0, 0, -1.5f);
			List<InventoryItem> items;
			Give(player, 610001, 2);
			int wood = player.inventory.FindAll(610001, out items);
			Campfire fire = Spawn<Campfire>(802001, Vector3.zero);
			// Worked example: at 20 times, each second of waiting is 20 s of play, so the 1.6 s
			// cook is 32 s.
			CoreManager.logicTimeScale = 20.0f;
			m_host.Wait(1.0f);
			// Read before the fire is lit; its warmth must later raise this by more than 5.
			float cold = player.playerData.temperatureMultiplier;

			Use(fire, true);
			m_host.Execute("click " + SIDE + "Campfire/Toggle");
			Assert.True(fire.isActivated);
			Assert.Equal("Choke fire", GameObject.Find(SIDE + "Campfire/Toggle/Label").GetComponent<UILabel>().text);
			m_host.Wait(0.2f);
			Assert.True(fire.transform.Find("Fire").GetComponent<ParticleSystem>().isPlaying);
			Assert.True(fire.audio.isPlaying);

			// two pieces of raw meat dragged from the player's inventory onto the fire
			Give(player, 603005, 2);
			UIInteractionPanel.instance.UpdateAllSlots();
			string meat = null;
			// The raw meat's slot in the player's part of the panel is found only after
			// UpdateAllSlots has filled it.
			foreach (UIDragableItem item in UIInteractionPanel.instance.transform.Find("Player").GetComponentsInChildren<UIDragableItem>())
				if (item.item != null && item.item.id == 603005)
					meat = Tools.GetFullName(item.transform);
			m_host.Execute("drag \"" + meat + "\" \"" + SIDE + "Campfire/Raw\"");
			m_host.Execute("click _Scene/UI Root/AmountSelector/Ok");
			InventoryItem raw = fire.inSlot.inventoryItem;
			Assert.Equal(603005, raw.id);
			// The amount is read from the slot after it is filled, not taken as 2.
			int pieces = raw.quantity;
			m_host.Wait(1.6f);
			Assert.Equal(pieces - 1, raw.quantity);
			Assert.Equal(603006, fire.outSlot.inventoryItem.id);
			Assert.Equal("Roasted meat", GameObject.Find(SIDE + "Campfire/Cooked/Item/Label").GetComponent<UILabel>().text);
			m_host.Execute("click " + SIDE + "Campfire/Take");
			Assert.NotNull(player.inventory.Find(603006));

			// Worked example: 7.5 − 1.8 = 5.7 s more leaves between 0.4 and 0.6 of the fuel. One
			// piece of wood adds 0.5.
			m_host.Wait(7.5f - 1.8f);
			float before = fire.energyResource;
			Assert.InRange(before, 0.4f, 0.6f);
			m_host.Execute("click " + SIDE + "Campfire/Charge");
			Assert.Equal(before + 0.5f, fire.energyResource, 2);
			Assert.Equal(wood - 1, player.inventory.FindAll(610001, out items));
			UIInteractionPanel.instance.CloseImmediately();

			// the warmth, with the side panel closed (its colliders stand in the world while it is open)
			m_host.Wait(0.5f);
			Assert.Equal(15.0f, fire.CalcTemperatureBonus(player), 3);
			// past the far edge of its range (6 m) it warms no more, and cools nothing
			player.position = new Vector3(0, 0, -7.5f);
			Assert.Equal(0.0f, fire.CalcTemperatureBonus(player));
			player.position = new Vector3(0, 0, -1.5f);
			// No frame runs between the jump to 7.5 m and the move back, so this value comes from
			// the half second spent at 1.5 m.
			Assert.True(player.playerData.temperatureMultiplier > cold + 5.0f, cold + " -> " + player.playerData.temperatureMultiplier);

			m_host.Wait(15.5f);
			// The fire has burnt out and been destroyed; == counts the destroyed object as null.
			Assert.True(fire == null);
			Assert.Equal(10001, Object.FindObjectOfType<ObjectEmulator>().id);
			// the meat left on the fire drops, as its prefab: it can be aimed at and picked up
			Assert.Contains(Object.FindObjectsOfType<Item>(), item => item.baseEntityData.id == 603006 && !item.isEquiped && item.GetComponentInChildren<AimTrigger>() != null);
		}

		// Each item of objects.json with a prefab lies where the host's spawn puts it
		[Fact]
		public void EachItemSpawnsWhereTheHostPutsIt()
		{
			StartGame();
			// int.Parse throws on a key that is not a number. Entries that are not items, or have
			// no prefab, are skipped.
			foreach (KeyValuePair<string, Value> entry in ((ValueDictionary)JSON.LoadResource("objects"))["entity"].ToDictionary())
			{
				ItemInfo info = InfoManager.GetInfo(int.Parse(entry.Key)) as ItemInfo;
				if (info == null || info.prefab.IsEmpty())
					continue;
				m_host.Execute("spawn " + entry.Key + " 0 0 1");
				// Items spawned earlier stay in the scene, so the search is made by this entry's
				// id.
				Item item = System.Array.Find(Object.FindObjectsOfType<Item>(), i => i.baseEntityData.id == info.id && !i.isEquiped);
				Assert.True(item != null && Vector3.Distance(new Vector3(0, 0, 1), item.position) < 0.2f, entry.Key);
			}
		}

		// Job 8: a new level's spawners fill it once; the game left and continued brings the saved things back and only
		// the EveryLoad spawner spawns again
		[Fact]
		public void SpawnersFillANewLevelOnceAndTheSaveKeepsIt()
		{
			StartGame();
			// The scene must be new before the spawners are placed.
			Assert.True(WorldData.instance.currentScene.isNew);
			m_host.Execute("place prefabs/spawners/village_props 0 0 0");
			m_host.Frame();

			Container locker = Assert.Single(Object.FindObjectsOfType<Container>());
			Assert.Equal(new Vector3(3, 0, 2), locker.position);
			Assert.Equal("village_lockers", locker.spawnerUid);
			Assert.NotEmpty(locker.inventory.items);
			Door door = GoToDoor(0);
			Assert.Equal(LockedType.Locked, door.lockedType);
			Assert.Single(Object.FindObjectsOfType<RestingPlace>());
			Vector3 radio = Assert.Single(Object.FindObjectsOfType<Radio>()).position;

			int count = locker.inventory.items.Count;
			// Two changes for the save to keep: one item out of the locker, and the door opened
			// with an empty PicklockData.
			locker.inventory.Remove(locker.inventory.items[0]);
			door.Picklock(new PicklockData());
			m_host.Execute("key Escape");
			m_host.Execute("click _Scene/_MainMenu/Leave");
			m_host.Execute("wait 0.2");
			// Leaving for the menu removes the level's things, so anything seen after Continue
			// comes back from the save.
			Assert.Empty(Object.FindObjectsOfType<Container>());
			m_host.Execute("click _Scene/_MainMenu/Continue");
			m_host.Execute("wait 0.5");
			Assert.False(WorldData.instance.currentScene.isNew);
			// The same spawners are placed again. The locker, door, bed and radio must come back
			// as saved, not spawn anew.
			m_host.Execute("place prefabs/spawners/village_props 0 0 0");
			m_host.Frame();

			locker = Assert.Single(Object.FindObjectsOfType<Container>());
			Assert.Equal(count - 1, locker.inventory.items.Count);
			Assert.Equal(LockedType.Unlocked, GoToDoor(0).lockedType);
			Assert.Single(Object.FindObjectsOfType<RestingPlace>());
			Assert.Equal(radio, Assert.Single(Object.FindObjectsOfType<Radio>()).position);
		}

		// The player sets the item of the active quick item slot down before him (the game switches a set down radio on)
		private Radio SetDown()
		{
			// The item is set down 1.1 m in front of the player. The method returns null if no
			// radio has switched on.
			Vector3 at = PlayerCamera.instance.camera.WorldToScreenPoint(m_player.position + new Vector3(0, 0, 1.1f));
			m_host.Execute("mouse " + at.x + " " + at.y);
			m_host.Execute("key Q");
			m_host.Execute("wait 0.3");
			m_host.Execute("key Mouse0");
			return System.Array.Find(Object.FindObjectsOfType<Radio>(), r => r.isActivated);
		}

		// Job 4: the player's charged radio set down plays its clips and is heard (a Gaunt goes to look), runs down and stops,
		// is picked up, recharged from the inventory with the batteries looted from the locker, and plays again
		[Fact]
		public void RadioPlaysWhileChargedThenStopsAndIsPickedUp()
		{
			StartGame();
			Player player = m_player;
			m_host.Execute("place prefabs/spawners/village_props 0 0 0");
			m_host.Frame();
			player.EquipSlot(player.playerData.item1Slot, player.inventory.Find(603004));
			m_host.Execute("key Alpha4");
			Radio radio = SetDown();
			Assert.True(radio.isCharged);

			// One frame before the audio is checked; after 1.1 s more, the clip changes.
			m_host.Frame();
			Assert.True(radio.audio.isPlaying);
			Assert.Same(InfoManager.GetMusic("music/frozen_state_theme"), radio.audio.clip);
			m_host.Wait(1.1f);
			Assert.Same(InfoManager.GetMusic("music/radio_news"), radio.audio.clip);
			NoiseData noise;
			// The player is left out of the search, so the noise heard 10 m away is the radio's,
			// which reaches 15 m.
			List<INoiseSource> others = new List<INoiseSource> { player };
			Assert.True(NoiseManager.TryGetNearNoiseSource(new Vector3(10, 0, 0), others, out noise));
			Assert.Equal(15.0f, radio.noiseDistance);
			m_host.Execute("spawn 301001 6 0 14");
			Gaunt gaunt = Object.FindObjectOfType<Gaunt>();
			m_host.Wait(0.5f);
			Assert.Equal(FSMStateType.SeekNoise, gaunt.activeState);
			// Despawned so the Gaunt plays no part in the long wait.
			ObjectTools.DespawnBaseEntity(gaunt);

			// it runs down over 20 minutes of play, in warm still weather for the player to live through them
			WeatherManager.instance.enabled = false;
			PlayerTests.SetWeather(1.0f, 20.0f);
			// Worked example: 12.2 s at 100 times is 1220 s, just past 20 minutes of play.
			CoreManager.logicTimeScale = 100.0f;
			m_host.Wait(12.2f);
			Assert.False(radio.isActivated);
			Assert.False(radio.isCharged);
			m_host.Frame();
			Assert.False(radio.audio.isPlaying);
			Assert.False(NoiseManager.TryGetNearNoiseSource(new Vector3(10, 0, 0), others, out noise));
			// A short use does not switch on a radio that has run down. The long use then picks it
			// up.
			Use(radio, false);
			Assert.False(radio.isActivated);

			Use(radio, true);
			Assert.True(radio == null);
			InventoryItem item = player.inventory.Find(603004);
			Assert.Equal(0.0f, item.energyResourceNormalized);

			// the locker's batteries recharge it from the inventory's context menu
			CoreManager.logicTimeScale = 1.0f;
			LootLocker();
			InventoryItem batteries = player.inventory.Find(610003);
			int cells = batteries.quantity;
			// Tab opens the inventory. A right click on the radio's slot opens its context menu,
			// and one battery gives half a charge.
			m_host.Execute("key Tab");
			UIDragableItem slot = System.Array.Find(Object.FindObjectsOfType<UIDragableItem>(), d => d.item == item);
			m_host.Execute("rclick " + Tools.GetFullName(slot.transform));
			Assert.Equal("Recharge", GameObject.Find("_Scene/UI Root/ContextMenu/Button_0/Label").GetComponent<UILabel>().text);
			m_host.Execute("click _Scene/UI Root/ContextMenu/Button_0");
			Assert.Equal(0.5f, item.energyResourceNormalized, 3);
			Assert.Equal(cells - 1, batteries.quantity);
			m_host.Execute("click _Scene/UI Root/LUCH/OnOff");
			m_host.Execute("wait 0.5");

			// The player is moved back to the origin before the radio is set down again.
			player.position = Vector3.zero;
			player.EquipSlot(player.playerData.item1Slot, item);
			radio = SetDown();
			m_host.Frame();
			Assert.True(radio.audio.isPlaying);
		}

		// Job 7: the Gaz starts with fuel, drives forward and back, stops, and lets the driver out at a free spot
		[Fact]
		public void GazStartsDrivesForwardAndBackAndLetsTheDriverOut()
		{
			StartGame();
			Vehicle gaz = Spawn<Vehicle>(401001, new Vector3(3, 0, 0));
			m_host.Wait(1.0f);
			float z0 = gaz.position.z;

			// the driver gets in and starts the engine
			Use(gaz, false);
			// A short use puts the player in this car.
			Assert.Same(gaz, m_player.parentEntity);
			m_host.Execute("key Space");
			// The engine does not start on the press itself, only about a second later.
			Assert.False(gaz.engineIsStarted);
			m_host.Wait(1.1f);
			Assert.True(gaz.engineIsStarted);
			Assert.True(gaz.m_audio.isPlaying);

			m_host.Execute("hold W");
			m_host.Wait(2.0f);
			m_host.Execute("release W");
			Assert.True(gaz.position.z > z0 + 5.0f, "forward: " + gaz.position);
			Assert.True(gaz.speedKmH > 10.0f);
			// The label holds a whole number, so it may fall up to 2 below speedKmH and up to 1
			// above it.
			Assert.InRange(int.Parse(GameObject.Find("_Scene/HUD/HUDRoot/VehicleGroup/SpeedLabel").GetComponent<UILabel>().text), gaz.speedKmH - 2.0f, gaz.speedKmH + 1.0f);
			Assert.InRange(gaz.position.y, -0.1f, 0.5f);
			float z1 = gaz.position.z;
			m_host.Execute("hold S");
			m_host.Wait(4.0f);
			m_host.Execute("release S");
			m_host.Wait(1.0f);
			// Holding S for 4 s, then coasting for 1 s, must bring the car back more than 1 m from
			// where it stopped.
			Assert.True(gaz.position.z < z1 - 1.0f, "back: " + gaz.position);
			Assert.True(gaz.m_disel < 40.0f);

			m_host.Execute("key Space");
			m_host.Wait(2.1f);
			Assert.False(gaz.engineIsStarted);
			Assert.False(gaz.m_audio.isPlaying);

			// out at a free spot beside the car
			m_host.Execute("key E");
			Assert.True(m_player.parentEntity == null);
			// He must stand on the ground, more than 1 m from the car's centre across the ground.
			Assert.InRange(m_player.position.y, -0.05f, 0.25f);
			Assert.True(Vector3.Distance(new Vector3(m_player.position.x, 0, m_player.position.z), new Vector3(gaz.position.x, 0, gaz.position.z)) > 1.0f);

			// With an empty tank, EngineToggle does not start the engine.
			gaz.m_disel = 0.0f;
			gaz.EngineToggle();
			m_host.Wait(1.1f);
			Assert.False(gaz.engineIsStarted);
		}

		// Job 5: the rest popup sets the hours, time runs faster and the player recovers; a hit cancels the rest
		[Fact]
		public void RestPopupRestsThePlayerAndAHitCancelsIt()
		{
			StartGame();
			Player player = m_player;
			RestingPlace bed = Spawn<RestingPlace>(803001, new Vector3(1, 0, 0));
			LinkProbe probe = new GameObject("Probe").AddComponent<LinkProbe>();
			Tools.ConnectSignal(SceneManager.instance, 2, probe, probe.OnSignal);
			Tools.ConnectSignal(SceneManager.instance, 3, probe, probe.OnSignal);

			// Health is taken down 40 so the rest has something to restore.
			player.chrData.ReceiveDamage(40.0f);
			Use(bed, false);
			Assert.True(PopupRest.instance.isOpened);
			GameObject.Find(REST + "Slider").GetComponent<UISlider>().value = 3.0f / 23.0f;
			Assert.Equal("2h", GameObject.Find(REST + "Slider/Current").GetComponent<UILabel>().text);
			float health = player.health, time = CoreManager.logicTime;
			m_host.Execute("click " + REST + "Rest");
			Assert.True(SceneManager.instance.isResting);
			Assert.False(PopupRest.instance.isOpened);
			m_host.Wait(1.5f);
			Assert.True(CoreManager.logicTimeScale > 1.0f);
			m_host.Wait(1.0f);
			// 2.5 s of waiting must cover more than 60 s of logic time, and the rest must then be
			// over.
			Assert.True(CoreManager.logicTime - time > 60.0f);
			Assert.False(SceneManager.instance.isResting);
			Assert.Equal(1.0f, CoreManager.logicTimeScale);
			Assert.Equal(new[] { "2:" }, probe.received.ToArray());
			Assert.True(player.health > health + 20.0f, health + " -> " + player.health); // 100 health in 5 hours of rest, less what the cold takes

			Use(bed, false);
			m_host.Execute("click " + REST + "Rest");
			m_host.Wait(1.5f);
			// Even a hit of 1 damage ends the rest.
			player.OnHit(new HitData { damage = 1.0f });
			m_host.Wait(0.1f);
			Assert.False(SceneManager.instance.isResting);
			Assert.Equal(new[] { "2:", "3:" }, probe.received.ToArray());
		}

		// Job 6: the player hides in a wardrobe, where an enemy in sight does not see him, and leaves it
		[Fact]
		public void HiddenPlayerIsNotSeenByEnemies()
		{
			StartGame();
			Player player = m_player;
			player.position = new Vector3(0, 0, 2);
			// The wardrobe stands 1 m behind the player and the Gaunt 5 m in front of him, so he
			// starts in its sight.
			HiddenPlace wardrobe = Spawn<HiddenPlace>(804001, new Vector3(0, 0, 3));
			Gaunt gaunt = Spawn<Gaunt>(301001, new Vector3(0, 0, -3));
			Assert.True(ChrTools.CheckVisibility(gaunt, player, Consts.LM_AI_VISIBLE_OBSTACLES));

			Use(wardrobe, false);
			Assert.True(player.isHidden);
			Assert.Equal(wardrobe.center, player.position);
			Assert.False(ChrTools.CheckVisibility(gaunt, player, Consts.LM_AI_VISIBLE_OBSTACLES));

			m_host.Execute("key E");
			Assert.False(player.isHidden);
			// Vector3 Equals compares exactly: leaving the wardrobe puts him back on the very spot
			// where he stood.
			Assert.Equal(new Vector3(0, 0, 2), player.position);
			Assert.True(ChrTools.CheckVisibility(gaunt, player, Consts.LM_AI_VISIBLE_OBSTACLES));
		}
	}
}
