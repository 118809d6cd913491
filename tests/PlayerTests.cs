using System.Collections.Generic;
using System.IO;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Records each signal it gets as one string: the type, then each datum after a space. The
	/// asserts compare these strings, so a change in a datum's text breaks them.
	/// </summary>
	public class SignalProbe : CoreObject
	{
		public List<string> received = new List<string>();

		public Value OnSignal(CoreObject sender, int type, params Value[] data)
		{
			string s = type.ToString();
			foreach (Value v in data)
			{
				object o = v.ToObject();
				// A Unity object is written by its name. Anything else is written by its string
				// form, and a null datum adds an empty word after the space.
				s += " " + (o is Object ? ((Object)o).name : "" + o);
			}
			received.Add(s);
			return Value.invalid;
		}
	}

	// A door as a level holds one (the doors' own prefabs are another part's)
	public class PlainDoor : Door
	{
	}

	public class PlayerTests
	{
		// The game started and a player stood in a level: the host, the managers a level holds, the camera, a floor
		private static Host.GameHost Start(out Player player)
		{
			// Each test writes its state to its own folder under the temp path, so no two tests
			// share saves.
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			Host.GameHost host = new Host.GameHost(path, TextWriter.Null);
			alrato.Video.effectsQuality = QualityType.Low; // no blood decals (their art is another part's)
			host.Execute("click _Scene/_MainMenu/NewGame");
			host.Execute("place prefabs/world/ground 0 0 0"); // the level's ground (scenes are not written)
			// Player.instance is read only after the new game and the ground have run for half a
			// second.
			host.Execute("wait 0.5");
			player = Player.instance;
			// The weather holds still: clear sky, the temperature given
			WeatherManager.instance.enabled = false;
			SetWeather(1.0f, 0.0f);
			host.Execute("wait 0.2");
			return host;
		}

		/// <summary>
		/// Writes the private fields by reflection. If a field is renamed, GetField returns null
		/// and the SetValue call throws.
		/// </summary>
		internal static void SetWeather(float visibility, float temperature)
		{
			typeof(WeatherManager).GetField("m_pVisibility", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(WeatherManager.instance, visibility);
			typeof(WeatherManager).GetField("m_pTemperature", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(WeatherManager.instance, temperature);
		}

		// Job 1: move (running is the default), turn to the cursor, walk (run key inverts), crouch; the noise follows
		[Fact]
		public void MoveTurnRunCrouchAndNoise()
		{
			Player player;
			Host.GameHost host = Start(out player);
			Camera camera = PlayerCamera.instance.camera;

			host.Execute("hold W");
			host.Execute("wait 1");
			// Noise is sampled at the end of each one-second phase. Walk is measured as the
			// distance covered since the run phase ended.
			float run = player.position.z, runNoise = player.noiseDistance;
			host.Execute("hold LeftShift");
			host.Execute("wait 1");
			float walk = player.position.z - run, walkNoise = player.noiseDistance;
			host.Execute("release LeftShift");
			// A single press toggles the crouch. It holds through the wait, and standing still
			// afterwards must be quieter still.
			host.Execute("key C");
			host.Execute("wait 1");
			float crouchNoise = player.noiseDistance;
			host.Execute("release W");
			host.Execute("wait 1");
			// Over one second, running covers more than 3 m and walking between 1 and 3 m.
			Assert.True(run > 3.0f && walk > 1.0f && walk < 3.0f);
			Assert.True(runNoise > walkNoise && walkNoise > crouchNoise && crouchNoise > player.noiseDistance);

			// The cursor goes to a point 5 m along +x. Facing it, forward.x above 0.9 means within
			// about 26 degrees of +x (acos 0.9).
			Vector3 right = camera.WorldToScreenPoint(player.position + new Vector3(5.0f, 0.0f, 0.0f));
			host.Execute("mouse " + right.x + " " + right.y);
			host.Execute("wait 1");
			Assert.True(player.faceDirectionForward.x > 0.9f);
		}

		private static BaseEntity Spawn(int id, Vector3 pos)
		{
			return ObjectTools.SpawnBaseEntity(ObjectTools.CreateBaseEntityData(id), pos, Quaternion.identity);
		}

		/// <summary>
		/// Turns a world position into the host's mouse command. The screen point's depth is
		/// dropped.
		/// </summary>
		private static string MouseAt(Vector3 world)
		{
			Vector3 p = PlayerCamera.instance.camera.WorldToScreenPoint(world);
			return "mouse " + p.x + " " + p.y;
		}

		// Job 2: the cursor on an item in reach makes it the aim target; a short press uses it, a hold of 1 s the long use
		[Fact]
		public void AimAndUseShortAndLong()
		{
			Player player;
			Host.GameHost host = Start(out player);
			SignalProbe probe = new GameObject("Probe").AddComponent<SignalProbe>();
			Tools.ConnectSignal(player, Player.ON_CHANGE_AIM_TARGET, probe, probe.OnSignal);
			Tools.ConnectSignal(player, Player.ON_CHANGE_USE_TARGET, probe, probe.OnSignal);
			Tools.ConnectSignal(player, Player.ON_ACTION_COMPLETED, probe, probe.OnSignal);
			// The item lies 0.7 m ahead, within reach of the player at his start.
			BaseEntity meat = Spawn(603001, new Vector3(0.0f, 0.0f, 0.7f));
			int meats = Count(player, 603001);

			host.Execute(MouseAt(meat.position));
			host.Execute("wait 0.5");
			Assert.Equal(meat, player.aimTarget);
			host.Execute("key E");
			// A destroyed Unity object compares equal to null only through the overloaded ==, so
			// == is used here and not Assert.Null.
			Assert.True(meat == null); // an item's use picks it up
			Assert.Equal(meats + 1, Count(player, 603001));

			BaseEntity bandage = Spawn(603002, new Vector3(0.0f, 0.0f, 0.7f));
			int bandages = Count(player, 603002);
			// The cursor is not moved: the bandage lies where the meat lay, under the cursor, and
			// becomes the aim target.
			host.Execute("wait 0.5");
			Assert.Equal(bandage, player.aimTarget);
			host.Execute("hold E");
			host.Execute("wait 0.5");
			// After 0.5 s of holding, neither use has fired. Another 0.6 s takes the hold past the
			// 1 s of the long use.
			Assert.True(bandage != null && player.useTarget == null);
			host.Execute("wait 0.6");
			host.Execute("release E");
			Assert.True(bandage == null);
			Assert.Equal(bandages + 1, Count(player, 603002));
			// Contains checks each signal string but not the order they came in.
			Assert.Contains("207 canned_meat", probe.received);
			Assert.Contains("213 0 True", probe.received);
			Assert.Contains("208 canned_meat True", probe.received);
			Assert.Contains("213 0 False", probe.received);
			Assert.Contains("208 bandage False", probe.received);
		}

		/// <summary>
		/// Returns whatever FindAll returns for the id; the list it fills is not used.
		/// </summary>
		private static int Count(Player player, int id)
		{
			List<InventoryItem> items;
			return player.inventory.FindAll(id, out items);
		}

		/// <summary>
		/// The as-cast gives null for an id that is not an item, and the quantity line then throws.
		/// </summary>
		private static InventoryItem Give(Player player, int id, int quantity)
		{
			ItemData data = ObjectTools.CreateBaseEntityData(id) as ItemData;
			data.quantity = quantity;
			return player.inventory.Add(data);
		}

		/// <summary>
		/// A door built by hand on the Entity layer. Its box is raised 1 m and is 2 m high, so it
		/// spans 0 to 2 m from the ground at pos.
		/// </summary>
		private static Door PlaceDoor(Vector3 pos)
		{
			GameObject go = new GameObject("Door");
			go.layer = LayerMask.NameToLayer("Entity");
			go.transform.position = pos;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0.0f, 1.0f, 0.0f);
			box.size = new Vector3(1.0f, 2.0f, 0.1f);
			Door door = go.AddComponent<PlainDoor>();
			door.Spawn(ObjectTools.CreateBaseEntityData(901001));
			return door;
		}

		// Job 3: switch to the knife and strike the door, switch to the pistol, reload from the rounds carried, fire
		[Fact]
		public void SwitchWeaponsMeleeFireAndReload()
		{
			Player player;
			Host.GameHost host = Start(out player);
			PlayerData data = player.playerData;
			// The knife and the pistol must already be in the starting inventory; Find is not
			// checked for null.
			player.EquipSlot(data.weapon1Slot, player.inventory.Find(601001));
			player.EquipSlot(data.weapon2Slot, player.inventory.Find(601002));
			int rounds = Count(player, 604001);
			Door door = PlaceDoor(new Vector3(0.0f, 0.0f, 1.0f));
			float health = door.health;
			host.Execute(MouseAt(door.center));

			// Alpha2 selects weapon1Slot and Alpha3 weapon2Slot, as the asserts show.
			host.Execute("key Alpha2");
			host.Execute("wait 0.5");
			Assert.Equal(data.weapon1Slot, data.activeWeapon);
			host.Execute("key Mouse0");
			host.Execute("wait 1");
			Assert.True(door.health < health);
			health = door.health;
			// the door off to the side (its near edge some 40 degrees from the way he faces) is outside the knife's 60 degree cone
			door.transform.position = new Vector3(1.3f, 0.0f, 1.0f);
			host.Execute("key Mouse0");
			host.Execute("wait 1");
			Assert.Equal(health, door.health);
			// Moved back in front so the pistol shot, fired straight ahead, hits it.
			door.transform.position = new Vector3(0.0f, 0.0f, 1.0f);

			host.Execute("key Alpha3");
			host.Execute("wait 0.5");
			Assert.Equal(data.weapon2Slot, data.activeWeapon);
			WeaponItemData pistol = data.weapon2Slot.inventoryItem.data as WeaponItemData;
			// The pistol starts empty, so the reload must take all 8 rounds from the ones carried.
			Assert.Equal(0, pistol.ammoCounter);
			host.Execute("key R");
			host.Execute("wait 2.5");
			Assert.Equal(8, pistol.ammoCounter);
			Assert.Equal(rounds - 8, Count(player, 604001));
			host.Execute("key Mouse0");
			// Looked up right after the press, before any wait. Array.Find gives null when there
			// is no flash, and the next assert then fails.
			Impact flash = System.Array.Find(Object.FindObjectsOfType<Impact>(), e => e.baseEntityData.id == 502001);
			Assert.True(flash != null && Vector3.Distance(flash.position, player.activeWeapon.weapon.barrelPosition) < 0.2f);
			host.Execute("wait 0.5");
			Assert.True(flash == null);
			Assert.Equal(7, pistol.ammoCounter);
			Assert.True(door.health < health);
		}

		// Job 5: the conditions run down with time (and the cold), a quick item eaten and a bandage used bring them back
		[Fact]
		public void ConsumeItemsAndConditionsOverTime()
		{
			Player player;
			Host.GameHost host = Start(out player);
			PlayerData data = player.playerData;
			SignalProbe probe = new GameObject("Probe").AddComponent<SignalProbe>();
			Tools.ConnectSignal(player, Player.ON_CHANGE_CONDITION, probe, probe.OnSignal);
			// logicTimeScale is static, so it is set back to 1 right after the wait; later steps
			// then run at normal speed.
			CoreManager.logicTimeScale = 50.0f; // 400 s of play: a third of a world day
			host.Execute("wait 8");
			CoreManager.logicTimeScale = 1.0f;
			Assert.True(data.hunger < 0.75f && data.dehydration < 0.5f && data.fatigue < 0.75f && data.temperature < 0.75f);
			// The exact order of the condition signals depends on the rates of each condition.
			// Changing one rate reorders the list.
			Assert.Equal(new string[] { "200 dehydration", "200 fatigue", "200 temperature", "200 dehydration", "200 hunger" }, probe.received);
			Assert.Equal(SceneUIConsts.C_GREEN, GameObject.Find("_Scene/HUD/HUDRoot/Conditions/HungerIcon").GetComponent<UISprite>().color);
			Assert.Equal(SceneUIConsts.C_YELLOW, GameObject.Find("_Scene/HUD/HUDRoot/Conditions/DehydrationIcon").GetComponent<UISprite>().color);
			// Cleared so the next assert sees only the signals from using the two items.
			probe.received.Clear();

			player.EquipSlot(data.item1Slot, player.inventory.Find(603001));
			player.EquipSlot(data.item2Slot, player.inventory.Find(603002));
			float hunger = data.hunger;
			// Alpha4 makes item1Slot the active quick item and Alpha5 item2Slot; each Q uses the
			// active one.
			host.Execute("key Alpha4");
			host.Execute("key Q");
			host.Execute("key Alpha5");
			host.Execute("key Q");
			Assert.True(data.hunger > hunger + 0.3f);
			Assert.Equal(1, data.item1Slot.inventoryItem.quantity);
			Assert.Equal(new string[] { "200 dehydration", "200 hunger", "200 bleeding" }, probe.received);
		}

		// Job 8: hits take health; the last one kills: the death signal, the dead layer, then the death sequence despawns the player
		[Fact]
		public void DamageAndDeath()
		{
			Player player;
			Host.GameHost host = Start(out player);
			SignalProbe probe = new GameObject("Probe").AddComponent<SignalProbe>();
			Tools.ConnectSignal(player, Chr.ON_DIE, probe, probe.OnSignal);
			HitData hit = new HitData();
			hit.type = HitType.Damage;
			hit.damage = 30.0f;
			hit.point = player.center;
			player.OnHit(hit);
			host.Execute("wait 0.1");
			// A 30 damage hit must leave him alive and below 100 health.
			Assert.True(player.health < 100.0f && !player.isDead);

			// Far more than the health left, so this hit kills.
			hit.damage = 200.0f;
			player.OnHit(hit);
			host.Execute("wait 0.5");
			Assert.True(player.isDead);
			// Exactly one signal, with no data after its type: the death is signalled once.
			Assert.Equal(new string[] { "100" }, probe.received);
			Assert.True(player.m_animator.GetCurrentAnimatorStateInfo(4).IsTag("dead"));
			host.Execute("wait 7");
			// Compared with == so a destroyed player counts as gone.
			Assert.True(Player.instance == null);
		}

		// Job 6: equipment: a weapon in the hand, armour (defence), a bag (capacity), the flashlight (toggled with a
		// press, recharged from the batteries carried with a hold), a quick item
		[Fact]
		public void EquipmentSlotsFlashlightAndCapacity()
		{
			Player player;
			Host.GameHost host = Start(out player);
			PlayerData data = player.playerData;
			float defence = data.defence;
			int capacity = player.maxCarriedWeight;

			Assert.True(player.EquipSlot(data.weapon1Slot, player.inventory.Find(601001)));
			Assert.True(player.EquipSlot(data.armorBodySlot, Give(player, 605001, 1)));
			Assert.True(player.EquipSlot(data.bag1Slot, Give(player, 606001, 1)));
			Assert.True(player.EquipSlot(data.item1Slot, player.inventory.Find(603001)));
			InventoryItem flashlight = player.inventory.Find(607001);
			// Worked example: starting at 0.2, one battery adds 0.5, giving the 0.7 checked after
			// the hold.
			flashlight.data.energyResource = 0.2f;
			Assert.True(player.EquipSlot(data.gadget1Slot, flashlight));
			InventoryItem batteries = Give(player, 610003, 2);
			// One frame or more so the equipped items are placed under their pivots.
			host.Execute("wait 0.1");
			Assert.Equal(player.m_rightHandPivot, data.weapon1Slot.item.transform.parent);
			Assert.Equal(player.m_flashligthPivot, data.gadget1Slot.item.transform.parent);
			Assert.True(data.defence > defence);
			// The bag adds 15000 to the capacity; taking it off at the end must restore the exact
			// value.
			Assert.Equal(capacity + 15000, player.maxCarriedWeight);

			// Both keys are pressed before a single wait, so the weapon and the quick item are
			// selected together.
			host.Execute("key Alpha2");
			host.Execute("key Alpha4");
			host.Execute("wait 0.5");
			Assert.Equal(data.weapon1Slot, data.activeWeapon);
			Assert.Equal(data.item1Slot, data.activeItem);
			Assert.True(data.weapon1Slot.item.visible);

			FlashlightItem light = data.gadget1Slot.flashlight;
			host.Execute("key F");
			Assert.True(light.isActivated && light.light.enabled);
			host.Execute("key F");
			Assert.False(light.isActivated);
			// Held for 1.1 s, past 1 s, so the hold recharges the light instead of toggling it.
			host.Execute("hold F");
			host.Execute("wait 1.1");
			host.Execute("release F");
			Assert.Equal(0.7f, flashlight.energyResource, 3);
			Assert.Equal(1, batteries.quantity);

			player.EquipSlot(data.bag1Slot, null);
			Assert.Equal(capacity, player.maxCarriedWeight);
		}

		/// <summary>
		/// The collider is centred on pos. Callers who want it to stand on the ground raise its
		/// centre themselves.
		/// </summary>
		private static GameObject Box(string name, string layer, Vector3 pos, Vector3 size, bool trigger)
		{
			GameObject go = new GameObject(name);
			go.layer = LayerMask.NameToLayer(layer);
			go.transform.position = pos;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			box.isTrigger = trigger;
			return go;
		}

		// Job 9: the camera follows, zooms, turns, keeps out of walls; vignetting from the weather, frost from the
		// cold; a wall between the camera and the player turns see-through; the fog of war follows the weather
		[Fact]
		public void CameraEffectsSeeThroughWallsAndFogOfWar()
		{
			Player player;
			Host.GameHost host = Start(out player);
			PlayerCamera camera = PlayerCamera.instance;
			host.Execute("hold W");
			host.Execute("wait 1");
			host.Execute("release W");
			host.Execute("wait 2");
			// 4.5 of the 9 m lie along z. The other offset, √(81 − 20.25) ≈ 7.8 m, lies across y
			// and x.
			Assert.Equal(9.0f, Vector3.Distance(camera.position, player.center), 1);
			Assert.Equal(player.center.z - 4.5f, camera.position.z, 1);

			host.Execute("key PageUp");
			host.Execute("wait 3");
			Assert.Equal(10.0f, Vector3.Distance(camera.position, player.center), 1);

			// A flat slab 3 m up and 2 m behind the player, between him and the camera, which
			// stands about 4.5 m behind him.
			GameObject wall = Box("Wall", "CameraObstacle", player.center + new Vector3(0.0f, 3.0f, -2.0f), new Vector3(4.0f, 0.2f, 4.0f), false);
			host.Execute("wait 0.1");
			Assert.True(camera.position.z - player.center.z > -2.0f); // pulled in front of the wall, at its height
			// Object.Destroy acts at the end of the frame; the wait before the next check lets it
			// go.
			Object.Destroy(wall);

			// The same slab again, as a trigger. The roof renderer is made its child before
			// TransparentTrigger is added.
			GameObject seeThrough = Box("SeeThrough", "Trigger", player.center + new Vector3(0.0f, 3.0f, -2.0f), new Vector3(4.0f, 0.2f, 4.0f), true);
			GameObject roof = new GameObject("Roof");
			roof.transform.parent = seeThrough.transform;
			Renderer renderer = roof.AddComponent<MeshRenderer>();
			renderer.material = new Material(Shader.Find("Diffuse"));
			seeThrough.AddComponent<TransparentTrigger>();
			host.Execute("wait 1");
			// Alpha 0.35 while the slab stands between the camera and the player, and 1.0 once it
			// is moved 20 m aside.
			Assert.Equal(0.35f, renderer.material.color.a, 2);

			SetWeather(0.5f, -0.5f);
			CoreManager.logicTimeScale = 50.0f;
			host.Execute("wait 3");
			CoreManager.logicTimeScale = 1.0f;
			Assert.Equal(4.0f, camera.GetComponent<Vignetting>().intensity, 1);
			Assert.True(camera.GetComponent<FrostEffect>().FrostAmount > 0.1f);
			// Worked example: view distance is 20 m at vision 1 and 15 m at vision 0.5.
			Assert.Equal(20.0f - 10.0f * (1.0f - WeatherManager.vision), FogOfWar.instance.viewDistance, 2);
			Assert.True(WeatherManager.vision < 1.0f);

			host.Execute("mouse 500 500");
			// A 100 pixel drag with the right button turns the camera. The angle is checked to the
			// whole degree.
			host.Execute("hold Mouse1");
			host.Execute("mouse 600 500");
			host.Execute("release Mouse1");
			host.Execute("wait 2");
			Assert.Equal(50.0f, camera.transform.eulerAngles.y, 0);
			seeThrough.transform.position += new Vector3(20.0f, 0.0f, 0.0f);
			host.Execute("wait 1");
			Assert.Equal(1.0f, renderer.material.color.a, 2);
		}

		// Job 4: a throwable in the weapon slot: the press shows the arc to the cursor, the release throws it there
		[Fact]
		public void ThrowAlongTheArc()
		{
			Player player;
			Host.GameHost host = Start(out player);
			PlayerData data = player.playerData;
			// Two are given so that one is left in the slot after the throw.
			player.EquipSlot(data.weapon1Slot, Give(player, 610004, 2));
			host.Execute("key Alpha2");
			Vector3 target = player.position + new Vector3(0.0f, 0.0f, 6.0f);
			host.Execute(MouseAt(target));
			host.Execute("wait 0.5");

			LineRenderer arc = player.GetComponent<LineRenderer>();
			host.Execute("hold Mouse0");
			host.Execute("wait 0.2");
			Assert.True(arc.enabled && arc.positionCount > 10);
			host.Execute("release Mouse0");
			// the bottle flies the arc and comes to rest on the ground at the cursor
			host.Execute("wait 2");
			// The thrown bottle is the one not equipped; the stack in the slot still counts as
			// equipped.
			Item bottle = System.Array.Find(Object.FindObjectsOfType<Item>(), i => i.id == 610004 && !i.isEquiped);
			Assert.False(arc.enabled);
			Assert.True(Vector3.Distance(bottle.position, target) < 0.5f);
			Assert.Equal(1, Count(player, 610004));
		}

		// A hidden place or a car as a level holds one (their own prefabs are another part's): a body and an aim trigger
		private static T PlaceEntity<T>(int id, Vector3 pos, Vector3 size) where T : Entity
		{
			GameObject go = Box(typeof(T).Name, "Entity", pos, size, false);
			// Raised half the height so the box stands on pos. For example, a height of 2 puts the
			// centre at 1.
			go.GetComponent<BoxCollider>().center = new Vector3(0.0f, size.y * 0.5f, 0.0f);
			// Added before T, so they are already there when T's Awake runs inside AddComponent.
			if (typeof(Vehicle).IsAssignableFrom(typeof(T)))
			{
				go.AddComponent<Rigidbody>();
				go.AddComponent<AudioSource>();
			}
			T entity = go.AddComponent<T>();
			// The aim trigger is a child with the same box, on the Aim layer.
			GameObject aim = Box("Aim", "Aim", pos, size, true);
			aim.GetComponent<BoxCollider>().center = new Vector3(0.0f, size.y * 0.5f, 0.0f);
			aim.transform.parent = go.transform;
			aim.AddComponent<AimTrigger>();
			return entity;
		}

		// Job 7: hide in a wardrobe and come out; get into the car (long use), start the engine, drive, get out
		[Fact]
		public void HideAndDrive()
		{
			Player player;
			Host.GameHost host = Start(out player);
			HiddenPlace wardrobe = PlaceEntity<HiddenPlace>(804001, new Vector3(0.0f, 0.0f, 1.0f), new Vector3(1.2f, 2.0f, 0.6f));
			wardrobe.Spawn(ObjectTools.CreateBaseEntityData(804001));
			host.Execute(MouseAt(wardrobe.center));
			host.Execute("wait 0.5");
			Assert.Equal(wardrobe, player.aimTarget);
			host.Execute("key E");
			Assert.Equal(wardrobe, player.parentEntity);
			Assert.True(player.isHidden);
			host.Execute("key E");
			Assert.False(player.isInEntity);
			Assert.True(Vector3.Distance(player.position, Vector3.zero) < 0.1f);
			// with a pad the wardrobe in reach (its body beside its aim trigger) is the aim target too
			Control.type = ControlType.Joystick;
			try { host.Execute("wait 0.2"); Assert.Equal(wardrobe, player.aimTarget); }
			finally { Control.type = ControlType.MouseKeyboard; }
			Object.Destroy(wardrobe.gameObject);
			host.Frame(); // gone before the car stands where it stood

			Gaz gaz = PlaceEntity<Gaz>(401001, new Vector3(0.0f, 0.0f, 3.0f), new Vector3(1.8f, 1.5f, 4.5f));
			// The hand-built car's fields are set before Spawn: one door 1.6 m to its left, no
			// hover points, and a full tank of 60.
			gaz.m_audio = gaz.GetComponent<AudioSource>();
			gaz.m_doors = new Vector3[] { new Vector3(-1.6f, 0.0f, 0.0f) };
			gaz.m_hoverPoints = new GameObject[0];
			gaz.m_disel = gaz.m_diselTank = 60.0f;
			gaz.m_fuelRate = 0.001f;
			gaz.Spawn(ObjectTools.CreateBaseEntityData(401001));
			host.Execute("wait 0.5");
			Assert.Equal(gaz, player.aimTarget);
			// the long use drives (its only choice); the held key does not get him out again
			host.Execute("hold E");
			// A 1.5 s hold is past the 1 s long use.
			host.Execute("wait 1.5");
			host.Execute("release E");
			Assert.Equal(gaz, player.parentVehicle);
			host.Execute("key Space");
			host.Execute("wait 1.5");
			Assert.True(gaz.engineIsStarted);
			float z = gaz.position.z;
			host.Execute("hold W");
			host.Execute("wait 2");
			host.Execute("release W");
			Assert.True(gaz.position.z > z + 1.0f);
			host.Execute("key E");
			Assert.False(player.isInEntity);
			// He gets out by the door, within 3 m of the car.
			Assert.True(Vector3.Distance(player.position, gaz.position) < 3.0f);
		}

		// Job 4: the campfire kit as the quick item: its phantom follows the cursor, the click places the campfire
		[Fact]
		public void PlaceACampfire()
		{
			Player player;
			Host.GameHost host = Start(out player);
			PlayerData data = player.playerData;
			player.EquipSlot(data.item1Slot, player.inventory.Find(603003));
			Vector3 target = player.position + new Vector3(0.0f, 0.0f, 1.1f);
			host.Execute(MouseAt(target));
			host.Execute("key Alpha4");
			host.Execute("key Q");
			host.Execute("wait 0.3");
			Campfire phantom = Object.FindObjectOfType<Campfire>();
			// Placing the kit with Q shows a phantom at the cursor before anything is built.
			Assert.True(phantom != null && Vector3.Distance(phantom.position, target) < 0.2f);
			host.Execute("key Mouse0");
			host.Execute("wait 0.3");
			Campfire[] campfires = Object.FindObjectsOfType<Campfire>();
			// Single: the phantom is gone, and the one campfire is a new object, not the phantom.
			Assert.Single(campfires);
			Assert.True(campfires[0] != phantom && Vector3.Distance(campfires[0].position, target) < 0.2f);
			Assert.Equal(0, Count(player, 603003));

			// a long use of the campfire opens its panel; the campfire stays the use target while the key is held
			host.Execute("hold E");
			host.Execute("wait 1.5");
			Assert.Equal(campfires[0], player.useTarget);
			Assert.Equal(SceneUIManager.state, UIState.SidePanel);
			host.Execute("release E");
			host.Execute("wait 0.2");
			// Releasing the key keeps the campfire as the use target.
			Assert.Equal(campfires[0], player.useTarget);
		}
	}
}
