/*
 * Drives the player character from input: each frame it turns mouse or stick input into a cursor
 * point on a horizontal plane, a facing, a move direction and at most one chosen command, then
 * feeds these to the character controller and the animator layers. Update reads input and runs
 * actions, transparency, fog and highlight checks; FixedUpdate picks aim and use targets and moves
 * the body; LateUpdate turns the body and the flashlight. A single action state
 * (actionTypeInternal) plus a one-entry queue (m_pNextAction) governs attacks, reloads, weapon
 * changes, item placement and throws, and the Finish* methods return it to Idle. Equipment lives
 * in slots held by PlayerData, and the Equip* methods spawn item objects and attach them to
 * pivots. Entering an entity or vehicle parents and hides the player and sends control through the
 * entity path instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// FogOfWar is required so that the GetComponent call in Awake finds it; UpdateAim,
	/// UpdateFogOfWar and the ray sweeps all read its view angle and distance.
	/// </summary>
	[RequireComponent(typeof(FogOfWar))]
	public abstract class Player : Chr, INoiseSource
	{
		/// <summary>
		/// Commands that UpdateAction picks from the input each frame; None is -1 so that the real
		/// commands count up from 0.
		/// </summary>
		public enum Action : int
		{
			None = -1,
			Unarmed,
			Weapon1,
			Weapon2,
			Fire,
			Reload,
			Use,
			Flashlight,
			Item1,
			Item2,
			UseItem,
			UseItemConfirm,
			Throw,
			ThrowConfirm
		};

		/// <summary>
		/// Values of the action state kept in m_pAction; they are sent as the int argument of the
		/// ON_START_ACTION, ON_ACTION_* and ON_CHANGE_ACTION_TYPE signals.
		/// </summary>
		public enum ActionType : int
		{
			Idle = 0,
			Attack = 1,
			Reload = 2,
			ChangeWeapon = 3,
			UseItem = 4,
			Throw = 5,
		};

		/// <summary>
		/// Commands available while seated in a vehicle; DoVehicleAction picks at most one per
		/// frame.
		/// </summary>
		private enum VehicleAction : int
		{
			None = -1,
			EngineToogle = 0,
			GetOut,
		};

		/// <summary>
		/// Signal ids are offsets from 200, so this block runs from 200 to 215; the trailing notes
		/// give the payload each signal carries.
		/// </summary>
		public const int ON_CHANGE_CONDITION = 200;
		public const int ON_CHANGE_ACTIVE_WEAPON = ON_CHANGE_CONDITION + 1;
		public const int ON_CHANGE_GADGET = ON_CHANGE_CONDITION + 2;
		public const int ON_CHANGE_ARMOR = ON_CHANGE_CONDITION + 3;
		public const int ON_CHANGE_BAG = ON_CHANGE_CONDITION + 4;
		public const int ON_CHANGE_USE_ITEM = ON_CHANGE_CONDITION + 5;
		public const int ON_CHANGE_PARENT_ENTITY = ON_CHANGE_CONDITION + 6;
		public const int ON_CHANGE_AIM_TARGET = ON_CHANGE_CONDITION + 7;
		public const int ON_CHANGE_USE_TARGET = ON_CHANGE_CONDITION + 8;
		public const int ON_UPDATE = ON_CHANGE_CONDITION + 9;
		public const int ON_WEAPON_START_RELOAD = ON_CHANGE_CONDITION + 10;
		public const int ON_WEAPON_RELOADED = ON_CHANGE_CONDITION + 11;
		public const int ON_START_ACTION = ON_CHANGE_CONDITION + 12; // <int actionType>
		public const int ON_ACTION_COMPLETED = ON_CHANGE_CONDITION + 13; // <int actionType>
		public const int ON_ACTION_CANCELED = ON_CHANGE_CONDITION + 14; // <int actionType>
		public const int ON_CHANGE_ACTION_TYPE = ON_CHANGE_CONDITION + 15; // <int newActionType> <int prevActionType>

		/// <summary>
		/// Passed as the argument of ON_START_ACTION, ON_ACTION_COMPLETED and ON_ACTION_CANCELED so
		/// that listeners can tell the long-press use from the long-press flashlight.
		/// </summary>
		public const int C_ACTION_USE_TARGET = 0;
		public const int C_ACTION_FLASHLIGHT = 1;

		/// <summary>
		/// Limit on the twist between legs and upper body in UpdateBody, and the angle past which
		/// an idle body turns to follow the face in UpdateControl.
		/// </summary>
		private const float C_MAX_UPPER_BODY_ANGLE = 45.0f;
		/// <summary>
		/// Used as a per-second Slerp factor; at 60 frames per second 2π × 0.0167 ≈ 0.105 of the
		/// remaining turn is covered each frame.
		/// </summary>
		private const float C_ROTATION_SPEED = Mathf.PI * 2;
		private const float C_WEAPON_ACTIVATION_SPEED = 8.0f;
		/// <summary>
		/// Sector angle passed to Tools.PointInSectorValue for enemy targets and for the
		/// single-point checks on usable objects.
		/// </summary>
		private const float C_MIN_AIM_TARGET_ANGLE = 10.0f;
		/// <summary>
		/// The wider sector angle used only for the sampled grid points in the use-target sweep.
		/// </summary>
		private const float C_MIN_AIM_USE_ANGLE = 20.0f;
		/// <summary>
		/// Radius around the body within which usable triggers are collected, and the depth of the
		/// sweep grid.
		/// </summary>
		private const float C_AIM_USE_RADIUS = 0.75f;
		private const float C_NOISE_SPEED = 6.0f;
		private const float C_WEIGHT_RUN_LERP_SPEED = 6.0f;
		private const float C_WEIGHT_CROUCH_LERP_SPEED = 8.0f;
		/// <summary>
		/// Snap thresholds for the lerped weights; the MIN value also serves as the stick dead zone
		/// and as a tiny ray offset.
		/// </summary>
		private const float C_WEIGHT_LERP_MIN = 0.001f;
		private const float C_WEIGHT_LERP_MAX = 0.999f;
		/// <summary>
		/// Once the run weight reaches 0.2, Attack enters the Attack state but neither fires nor
		/// plays an animation.
		/// </summary>
		private const float C_ATTACK_MAX_RUN_WEIGHT = 0.2f;
		/// <summary>
		/// Hold time, in CoreManager.time seconds, that turns a press of the flashlight or use key
		/// into its long form; it also scales alternativeActionProgress.
		/// </summary>
		private const float C_IN_ATTACK_TIME = 1.0f;
		private const float C_JOYSTICK_CURSOR_SPEED = 8.0f;
		private const float C_MAX_USE_TARGET_DISTANCE = 1.5f;
		/// <summary>
		/// A quarter of the 13 sample rays in UpdateEffects; because 13 does not divide evenly, the
		/// switch falls between 3 clear rays (0.23) and 4 (0.31).
		/// </summary>
		private const float C_WALL_VISION_THRESHOLD = 1.0f / 4.0f;

		//--------------------------------------------	animator
		private const int AL_WALK = 0;
		private const int AL_RUN = 1;
		private const int AL_CROUCH = 2;
		private const int AL_ATTACK = 3;
		private const int AL_DEAD = 4;

		private const string AP_SPEED = "speed";
		private const string AP_DIRECTION = "direction";
		private const string AP_WEAPON = "weapon";
		private const string AP_ATTACK = "attack";
		private const string AP_DEAD = "dead";
		private const string AP_ATTACK_RESET = "attack_reset";

		/// <summary>
		/// State tags that UpdateAction compares with GetActiveWeaponType().ToString() to learn
		/// when a weapon change has reached its new pose.
		/// </summary>
		private const string AT_NO_WEAPON = "-1";
		private const string AT_MELEE = "1";
		private const string AT_PISTOLET = "2";
		private const string AT_SHORT_RIFLE = "3";
		private const string AT_SHOTGUN = "5";
		private const string AT_THROW = "6";
		
		private const string AT_IDLE = "idle";
		private const string AT_DEAD = "dead";

		private const string C_ATTACK_EVENT = "OnAttackEvent";
		private const string C_ATTACK_FINISH = "OnAttackFinish";
		//--------------------------------------------	end animator

		private const float C_NOARMORED_HIT_ANGLE = 45.0f;

		/// <summary>
		/// Weapons attach to this pivot; throws start from it and melee hits use it as the origin.
		/// </summary>
		public Transform m_rightHandPivot = null;
		/// <summary>
		/// The flashlight item attaches here, and UpdateGadgets turns it toward the cursor.
		/// </summary>
		public Transform m_flashligthPivot = null;
		/// <summary>
		/// UpdateBody rolls m_upperBody against the twist it gives m_body, so that the upper part
		/// keeps following the face.
		/// </summary>
		public Transform m_upperBody = null;
		public Transform m_body = null;
		protected FogOfWar m_pFogOfWar = null;

		/// <summary>
		/// Set by the last Awake to run; exposed through the static instance property.
		/// </summary>
		private static Player s_instance = null;

		private LineRenderer m_pTrajectoryRenderer;
		/// <summary>
		/// Horizontal plane through the player's feet; the mouse cursor is projected onto it, and
		/// Update moves it to the current position.
		/// </summary>
		private Plane m_pMovementPlane;
		/// <summary>
		/// Rotation that holds only the camera's yaw, so that stick and key directions map to
		/// screen up and screen right on the ground.
		/// </summary>
		private Quaternion m_pScreenMovementSpace;
		private Vector3 m_pScreenMovementForward = Vector3.zero;
		private Vector3 m_pScreenMovementRight = Vector3.zero;
		/// <summary>
		/// Facing axes rebuilt from m_pFaceDirection each control frame; UpdateControl compares the
		/// move direction against them to pick the animation direction.
		/// </summary>
		private Vector3 m_pFacingForward = Vector3.zero;
		private Vector3 m_pFacingRight = Vector3.zero;
		/// <summary>
		/// Body direction is the yaw that the legs aim at; it differs from the face when strafing
		/// or walking backwards.
		/// </summary>
		private float m_pBodyAngleDelta = 0;
		private Vector3 m_pBodyDirection = Vector3.zero;
		private AttackType m_pAttackType = AttackType.No;
		/// <summary>
		/// Leg of the last footstep, -1 after a reset, so that OnFootStep can report whether the
		/// leg alternated.
		/// </summary>
		private int m_pLastStepLeg = -1;
		private Vector3 m_pCursorScreenPos = Vector3.zero;
		private Vector3 m_pCursorWorldPos = Vector3.zero;
		/// <summary>
		/// Stick aiming steers m_pCursorDirection toward m_pCursorDirectionTarget, and the cursor
		/// sits at most one unit from the player along it.
		/// </summary>
		private Vector3 m_pCursorDirectionTarget = Vector3.zero;
		private Vector3 m_pCursorDirection = Vector3.zero;
		/// <summary>
		/// Fire latch: it is set by a fresh fire1 press and cleared whenever input is blocked or a
		/// key command is chosen.
		/// </summary>
		private bool m_pCanFire = false;

		/// <summary>
		/// Time.time at which Attack, Reload or ChangeWeapon began, and 0 otherwise; an Attack
		/// state ends one second after it.
		/// </summary>
		private float m_pLastActionTime = 0.0f;
		private ActionType m_pAction = ActionType.Idle;
		/// <summary>
		/// The item being placed and its phantom preview entity, both live only while the state is
		/// UseItem.
		/// </summary>
		private InventoryItem m_pActionItem = null;
		private Entity m_pActionActor = null;
		/// <summary>
		/// Last valid throw path, redrawn by UpdateThrowTrajectory and set to null when the cursor
		/// point can't be reached.
		/// </summary>
		private Vector3[] m_pActionTrajectory;

		/// <summary>
		/// True from Attack until FinishAttack; while no attack type is set, it blocks new Fire
		/// commands.
		/// </summary>
		private bool m_pAttack = false;
		/// <summary>
		/// One queued action and, for ChangeWeapon, its target slot; they run once the state
		/// returns to Idle.
		/// </summary>
		private ActionType m_pNextAction = ActionType.Idle;
		private InventorySlot m_pNextWeapon = null;

		/// <summary>
		/// Entity the player is inside, plus the vehicle view of it when it is a vehicle, and the
		/// position to go back to when leaving an entity that isn't a vehicle.
		/// </summary>
		private Entity m_pParentEntity = null;
		private Vehicle m_pVehicle = null;
		private Vector3 m_pBeforeEntityPosition = Vector3.zero;
		/// <summary>
		/// The aim target is recomputed each physics step; the use target persists until FinishUse,
		/// until the player is too far or until its link is destroyed.
		/// </summary>
		private BaseObject m_pAimTarget = null;
		private BaseObject m_pUseTarget = null;
		/// <summary>
		/// Run default flipped by the run toggle key; holding the run key inverts it for as long as
		/// it is held.
		/// </summary>
		private bool m_pRunEnabled = true;
		private bool m_pControlled = false;
		private bool m_pRunning = false;
		private bool m_pCrouching = false;
		private bool m_pHearing = false;
		/// <summary>
		/// The gadget slot that currently holds a flashlight, or null; EquipFlashlight allows at
		/// most one.
		/// </summary>
		private InventorySlot m_pFlashlight = null;
		private DirectionType m_pDirectionType = DirectionType.No;
		/// <summary>
		/// Animator layer weights; walk is whatever remains after run and crouch, and UpdateMove
		/// blends the speeds with the same weights.
		/// </summary>
		private float m_pWalkWeight = 0.0f;
		private float m_pRunWeight = 0.0f;
		private float m_pCrouchWeight = 0.0f;
		/// <summary>
		/// Smoothed noise level reported to NoiseManager through noiseDistance.
		/// </summary>
		private float m_pNoise = 0.0f;
		/// <summary>
		/// Transparent triggers now active because they lie between the player and the camera.
		/// </summary>
		private List<TransparentTrigger> m_pTransparentTriggers = new List<TransparentTrigger>();
		/// <summary>
		/// Long-press state for the use key: the candidate target, whether a hold is running and
		/// when it began.
		/// </summary>
		private BaseObject m_pUseTargetLong = null;
		private bool m_pUseTargetAlternativeUse = false;
		private float m_pUseTargetTime = 0.0f;
		/// <summary>
		/// Long-press state for the flashlight key, handled the same way as the use key.
		/// </summary>
		private bool m_pFlashlightAlternativeUse = false;
		private float m_pFlashlightTime = 0.0f;
		/// <summary>
		/// Minimum (x) and maximum (y) distance along the facing at which the flashlight aims.
		/// </summary>
		private static Vector2 C_FLASHLIGHT_VIEW_RANGE = new Vector2(1.0f, 8f);
		/// <summary>
		/// Sound infos loaded in Spawn; each play site checks for null first.
		/// </summary>
		private AudioItemInfo m_pDropItemSound;
		private AudioItemInfo m_pPlaceSound;
		private AudioItemInfo m_pPickupSound;
		private AudioItemInfo m_pThrowSound;
		private AudioItemInfo m_pSwitchWeapon;
		private AudioItemInfo m_pSwitchWeaponMelee;
		private AudioItemInfo m_pSwitchWeaponTech;
		private AudioItemInfo m_pSwitchWeaponFirearm;

		/// <summary>
		/// Caches components, points the cursor at the player and keeps the object across scene
		/// loads.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			s_instance = this;

			// Update replaces this plane from the current position on every frame that isn't
			// paused and in which the player is alive.
			m_pMovementPlane = new Plane(Vector3.up, m_pTransform.position);
			m_pMovementPlane.distance = m_pTransform.position.y;

			m_pTrajectoryRenderer = GetComponent<LineRenderer>();

			m_pFogOfWar = GetComponent<FogOfWar>();

			m_pCursorScreenPos = Vector2.zero;
			m_pCursorWorldPos = position;

			// The player survives scene loads, so Despawn has to destroy the GameObject itself.
			DontDestroyOnLoad(this);
		}

		protected override void Start()
		{
			base.Start();
		}

		/// <summary>
		/// Links the player to the scene managers, registers it as a noise source and loads the
		/// action sounds.
		/// </summary>
		public override void Spawn(BaseEntityData data)
		{			
			base.Spawn(data);

			Tools.CreateLink(this, CoreManager.instance);
			Tools.CreateLink(this, WeatherManager.instance);
			Tools.CreateLink(this, SceneUIManager.instance);
			Tools.CreateLink(this, SceneManager.instance);
			NoiseManager.ManageNoise(this);
			// Seeding the last position makes the first velocity in UpdateMove zero instead of a
			// jump from a stale point.
			m_pLastPosition = position;
			UpdateFogOfWar();

			m_pDropItemSound = InfoManager.GetActionAudioInfo("drop_item");
			m_pPickupSound = InfoManager.GetActionAudioInfo("pickup_item");
			m_pPlaceSound = InfoManager.GetActionAudioInfo("place");
			m_pThrowSound = InfoManager.GetActionAudioInfo("throw");
			m_pSwingMeleeSound = InfoManager.GetActionAudioInfo("swing_melee");
			m_pSwingUnarmedSound = InfoManager.GetActionAudioInfo("swing_unarmed");

			m_pSwitchWeapon = InfoManager.GetActionAudioInfo("switch_weapon");
			m_pSwitchWeaponMelee = InfoManager.GetActionAudioInfo("switch_weapon_melee");
			m_pSwitchWeaponTech = InfoManager.GetActionAudioInfo("switch_weapon_tech");
			m_pSwitchWeaponFirearm = InfoManager.GetActionAudioInfo("switch_weapon_firearm");
		}

		/// <summary>
		/// Deactivates every transparent trigger the player still holds before the GameObject is
		/// destroyed, so none is left active.
		/// </summary>
		public override void Despawn()
		{
			base.Despawn();
			UnmanageTransparentTriggers();
			Destroy(this.gameObject);
			NoiseManager.UnmanageNoise(this);
		}

		/// <summary>
		/// Spawns from data and returns the Player component; if the spawned entity has none, it is
		/// despawned again and null is returned.
		/// </summary>
		public static Player Spawn(PlayerData data, Vector3 pos, Quaternion rot)
		{
			BaseEntity baseEntity = ObjectTools.SpawnBaseEntity(data, pos, rot, null);
			if(baseEntity == null) {
				return null;
			}

			Player player = baseEntity.GetComponent<Player>();
			if(player != null) return player;

			ObjectTools.Despawn(baseEntity);
			return null;
		}

		/// <summary>
		/// Returns false only for a null player; otherwise it despawns that player and returns
		/// true.
		/// </summary>
		public static bool Despawn(Player player)
		{
			if(player == null) {
				return false;
			}

			player.Despawn();
			return true;
		}

		/// <summary>
		/// Base deserialization runs first so that the inventory is filled before the slot uids are
		/// looked up in it. Each slot re-equips with signals off; an unknown uid leaves the slot as
		/// it is. Only an invalid data value returns false.
		/// </summary>
		public override bool Deserialize(Value data)
		{
			base.Deserialize(data);

			if(!data.isValid) return false;

			ValueDictionary slots = (ValueDictionary)data["player"]["slots"];

			InventoryItem inventoryItem;

			//active weapon
			int actWeapon = (int)slots["active_weapon"];

			//weapon 1
			inventoryItem = inventory.Find(slots["weapon_1_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(weapon1Slot, inventoryItem, false);
				if(actWeapon == 1) ActivateWeaponImmediately(weapon1Slot);
			}
			
			//weapon 2
			inventoryItem = inventory.Find(slots["weapon_2_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(weapon2Slot, inventoryItem, false);
				if(actWeapon == 2) ActivateWeaponImmediately(weapon2Slot);
			}

			//active item
			int actItem = (int)slots["active_item"];

			//item1
			inventoryItem = inventory.Find(slots["item_1_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(item1Slot, inventoryItem, false);
				if(actItem == 1) ActivateItemImmediately(item1Slot);
			}

			//item2
			inventoryItem = inventory.Find(slots["item_2_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(item2Slot, inventoryItem, false);
				if(actItem == 2) ActivateItemImmediately(item2Slot);
			}

			//armor body
			inventoryItem = inventory.Find(slots["armor_body_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(armorBodySlot, inventoryItem, false);
			}

			//armor head
			inventoryItem = inventory.Find(slots["armor_head_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(armorHeadSlot, inventoryItem, false);
			}
			
			//data
			ActivationData actData = new ActivationData(ActivationType.Activation, this);
			actData.immediately = true;

			//gadget 1 
			inventoryItem = inventory.Find(slots["gadget_1_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(gadget1Slot, inventoryItem, false);
				// A missing activated flag reads as false, so the gadget stays inactive.
				bool act_1 = slots.GetValue<bool>("gadget_1_activated", false);
				if (act_1) {
					gadget1Slot.item.Activate(actData);
				}
			}

			//gadget 2
			inventoryItem = inventory.Find(slots["gadget_2_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(gadget2Slot, inventoryItem, false);
				bool act_2 = slots.GetValue<bool>("gadget_2_activated", false);
				if (act_2) {
					gadget2Slot.item.Activate(actData);
				}
			}

			//gadget 3
			inventoryItem = inventory.Find(slots["gadget_3_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(gadget3Slot, inventoryItem, false);
				bool act_3 = slots.GetValue<bool>("gadget_3_activated", false);
				if (act_3) {
					gadget3Slot.item.Activate(actData);
				}
			}

			//bag 1 
			inventoryItem = inventory.Find(slots["bag_1_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(bag1Slot, inventoryItem, false);
			}

			//bag 2
			inventoryItem = inventory.Find(slots["bag_2_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(bag2Slot, inventoryItem, false);
			}

			//bag 3
			inventoryItem = inventory.Find(slots["bag_3_uid"].ToString());
			if(inventoryItem != null) {
				EquipSlot(bag3Slot, inventoryItem, false);
			}

			return true;
		}

		/// <summary>
		/// Order matters: data, fog and highlight are updated before the death check; a living
		/// player then recomputes the screen axes and the cursor before control, and the per-frame
		/// checks run last.
		/// </summary>
		protected void Update()
		{
			if(CoreManager.isPaused) return;

			UpdateData();
			// Once the player is dead, the fog view is no longer refreshed.
			if(!isDead) UpdateFogOfWar();
			UpdateEffects();
			if(isDead) {
				if(m_animator.enabled) {
					AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(AL_DEAD);
					// The ragdoll takes over once the death-layer state tagged dead is 80%
					// through.
					if(info.IsTag(AT_DEAD) && info.normalizedTime >= 0.8f) {
						EnableRagdoll();
					}
				}
				return;
			}

			m_pMovementPlane.SetNormalAndPosition(Vector3.up, position);

			// Only the camera yaw is kept, so the movement axes stay flat whatever the camera
			// pitch.
			m_pScreenMovementSpace = Quaternion.Euler(0, PlayerCamera.instance.transform.eulerAngles.y, 0);
			m_pScreenMovementForward = m_pScreenMovementSpace * Vector3.forward;
			m_pScreenMovementRight = m_pScreenMovementSpace * Vector3.right;
			UpdateTransparentTriggers();

			// Mouse position is read on every frame; the stick branch then overwrites it with the
			// projected cursor.
			m_pCursorScreenPos = Input.mousePosition;

			if(Control.type == ControlType.MouseKeyboard) {
				m_pCursorWorldPos = Tools.ScreenPointToWorldPointOnPlane(
					m_pCursorScreenPos, m_pMovementPlane, PlayerCamera.instance.camera
				);
			}
			else {
				// When the camera control is engaged, the aim target isn't updated; a stick inside
				// the 0.001 dead zone also leaves the last direction in place, so aim persists
				// after release.
				if(!Control.camera) {
					float x = Control.aimRight;
					float z = -Control.aimForward;
					if(Mathf.Abs(x) > C_WEIGHT_LERP_MIN || Mathf.Abs(z) > C_WEIGHT_LERP_MIN) {
						m_pCursorDirectionTarget = (x * m_pScreenMovementRight + z * m_pScreenMovementForward).normalized;
					}
				}

				// At 60 frames per second 8 × 0.0167 ≈ 0.13 of the gap closes each frame, so the
				// cursor swings smoothly and is shorter than one unit mid-turn.
				m_pCursorDirection = Vector3.Lerp(m_pCursorDirection, m_pCursorDirectionTarget, Time.deltaTime * C_JOYSTICK_CURSOR_SPEED);
				m_pCursorWorldPos = position + m_pCursorDirection;
				m_pCursorScreenPos = PlayerCamera.instance.camera.WorldToScreenPoint(m_pCursorWorldPos);
			}

			// Inside an entity the normal walking control is replaced by entity or vehicle
			// control.
			if(isInEntity) {
				UpdateEntityControl();
			}
			else {
				UpdateControl();
			}

			UpdateSlotsVisibility();
			FrameReset();
		}

		/// <summary>
		/// Aim and movement run in the physics step; UpdateMove divides by Time.fixedDeltaTime, so
		/// it must stay here.
		/// </summary>
		protected void FixedUpdate()
		{
			if(CoreManager.isPaused) return;

			if(isDead) return;

			UpdateAim();
			UpdateMove();
		}

		protected void LateUpdate()
		{
			// Audio updates even while paused or dead, before the early returns.
			UpdateAudio();

			if(CoreManager.isPaused) return;

			if(isDead) return;

			// In Unity, LateUpdate runs after the animator, so the body rotations set here
			// override the animated pose.
			UpdateBody();
			UpdateGadgets();
		}

		protected override void SetVisible(bool v)
		{
			base.SetVisible(v);

			UpdateSlotsVisibility();
		}

		/// <summary>
		/// Toggles the whole GameObject, which stops Update, FixedUpdate and LateUpdate with it.
		/// </summary>
		public void SetEnabled(bool v)
		{
			base.gameObject.SetActive(v);
		}

		/// <summary>
		/// Renderers are hidden while the player is inside an entity and shown otherwise.
		/// </summary>
		public override void UpdateVisible()
		{
			bool v = !isInEntity;
			foreach(Renderer r in m_pRenderers) {
				r.enabled = v;
			}
		}

		public void DisableMove()
		{
			m_pDirectionType = DirectionType.No;
		}

		/// <summary>
		/// The action key takes priority over the engine key; while a full-screen menu is open
		/// nothing happens.
		/// </summary>
		private void DoVehicleAction()
		{
			VehicleAction action = VehicleAction.None;

			if(SceneUIManager.state != UIState.FullScreenMenu) {
				action = Control.actionDown ? VehicleAction.GetOut : Control.vehicleEngine ? VehicleAction.EngineToogle : VehicleAction.None;
			}

			switch(action)
			{
			case VehicleAction.GetOut:
				FromEntity();
				break;

			case VehicleAction.EngineToogle:
				m_pVehicle.EngineToggle();
				break;
			}
		}

		/// <summary>
		/// Inside a plain entity the only command is the action key, which leaves it.
		/// </summary>
		private void DoEntityAction()
		{
			Action action = Action.None;
			if(SceneUIManager.state != UIState.FullScreenMenu) {
				action = Control.actionDown ? Action.Use : Action.None;
			}

			switch(action)
			{
			case Action.Use:
				FromEntity();
				break;
			}
		}

		/// <summary>
		/// Cancels use, action and queue, then finds an exit point: a vehicle supplies one or the
		/// exit is aborted with the player still inside, and other entities return the player to
		/// where it entered.
		/// </summary>
		private void FromEntity()
		{
			if(!isInEntity) return;

			FinishUse();
			FinishAction();
			FinishNextAction();

			Vector3 newPos = position;

			switch(m_pParentEntity.type)
			{
			case EntityData.TYPE_VEHICLE:
				{
					// If no exit position is found, the method returns before any state changes,
					// so the player stays seated.
					if(!m_pVehicle.FindOutPosition(out newPos)) return;
					m_pVehicle.Activate(false);
					m_pVehicle = null;
				}
				break;

			default:
				newPos = m_pBeforeEntityPosition;
				break;
			}

			parent = null;
			position = newPos;
			// The controller was disabled on entry so that it wouldn't collide inside the entity;
			// it is turned back on after the move.
			m_pCharacterController.enabled = true;

			// The entity is kept so that the signal can carry it after the field is cleared.
			Entity oldEntity = m_pParentEntity;
			Tools.DestroyLink(this, m_pParentEntity);
			m_pParentEntity = null;

			SetVisible(true);

			EmitSignal(ON_CHANGE_PARENT_ENTITY, false, oldEntity);
		}

		/// <summary>
		/// Refuses null entities and those that can't hide the player. It cancels activity, clears
		/// the aim target, remembers the position to return to, then parents the player at the
		/// entity's center, hidden and without a controller.
		/// </summary>
		public void ToEntity(Entity entity)
		{
			if(entity == null || !entity.canHide) {
				return;
			}

			FinishUse();
			FinishAction();
			FinishNextAction();

			if(m_pAimTarget != null) {
				m_pAimTarget = null;
				EmitSignal(ON_CHANGE_AIM_TARGET, m_pAimTarget);
			}

			m_pParentEntity = entity;
			Tools.CreateLink(this, m_pParentEntity);
			m_pBeforeEntityPosition = position;

			switch(m_pParentEntity.type)
			{
			case EntityData.TYPE_VEHICLE:
				m_pVehicle = m_pParentEntity as Vehicle;
				m_pVehicle.Activate(true);
				break;
			}

			parent = m_pParentEntity.transform;
			position = m_pParentEntity.center;
			m_body.localRotation = Quaternion.identity;
			m_pCharacterController.enabled = false;
			SetVisible(false);

			EmitSignal(ON_CHANGE_PARENT_ENTITY, true, m_pParentEntity);
		}
		
		/// <summary>
		/// Re-chooses the enemy target and the usable aim target each physics step. Stick control
		/// scores nearby AI by sector value; mouse control casts from the cursor. Usable triggers
		/// near the body are then scored over several sample points, and the lowest value that
		/// passes wins.
		/// </summary>
		private void UpdateAim()
		{
			m_pTarget.SetDirectionTarget(m_pRealFaceDirection);
			BaseObject lastAimTarget = m_pAimTarget;
			// The aim target is cleared before the search so that a frame with no candidate ends
			// with none, and lastAimTarget lets the change signal fire only when the pick differs.
			m_pAimTarget = null;
			
			if(isInEntity) {
				return;
			}
			
			Trigger aimTargetTrigger = null;
			AI aimTargetAI = null;
			Collider[] aimUseColliders = null;
			float angle;
			
			// Half the view angle is where the sweep grid starts, on the left edge of the view.
			float viewAngle = m_pFogOfWar.viewAngle * 0.5f;
			if(Control.isJoystick) {
				// targetAI
				float aimDistance = m_pFogOfWar.viewDistance + 1.0f;
				
				float targetDot = 1.0f;
				AI bestTargetAI = null;
				
				Collider[] aimTargetColliders = Physics.OverlapSphere(
					center, aimDistance, Consts.LM_AIM_TARGET
				);
				for(int i = 0; i < aimTargetColliders.Length; ++i) {
					aimTargetAI = aimTargetColliders[i].collider.GetComponent<AI>();
					if(aimTargetAI == null || !aimTargetAI.canAim) continue;
					
					angle = Tools.PointInSectorValue(center, aimTargetAI.center, m_pRealFaceDirection, aimDistance, C_MIN_AIM_TARGET_ANGLE);
					if(angle <= 1 && angle <= targetDot) {
						targetDot = angle;
						bestTargetAI = aimTargetAI;
					}
				}
				
				if(bestTargetAI != null) {
					m_pTarget.SetTarget(bestTargetAI);
				}
				
				// For sticks, every aim-layer collider within 0.75 of the center is a use
				// candidate.
				aimUseColliders = Physics.OverlapSphere(center, C_AIM_USE_RADIUS, Consts.LM_AIM);
			}
			else {
				// target
				Ray camRay = PlayerCamera.instance.camera.ScreenPointToRay(m_pCursorScreenPos);
				
				RaycastHit pHit;
				// Inside a building, the ray restarts 0.001 past its first hit on the raycast
				// layer, so that geometry doesn't block the cursor pick.
				if(isInBuilding && Physics.Raycast(camRay, out pHit, 30.0f, Consts.LM_RAYCAST_LAYER)) {
					camRay = new Ray(pHit.point + camRay.direction * C_WEIGHT_LERP_MIN, camRay.direction);
				}

				Entity entity = null;

				RaycastHit[] aimTargetHits = Physics.RaycastAll(
					camRay, 30.0f, Consts.LM_RAYCAST_LAYER | Consts.LM_AIM
				);

				// Hits on the raycast layer and colliders without a Trigger are skipped; entity
				// ends up as the one from the last trigger examined.
				for(int i = 0; i < aimTargetHits.Length; ++i) {
					if(aimTargetHits[i].collider.gameObject.layer == Consts.L_RAYCAST_LAYER) continue;

					aimTargetTrigger = aimTargetHits[i].collider.GetComponent<Trigger>();
					if(aimTargetTrigger == null) continue;

					entity = aimTargetTrigger.relatedObject as Entity;
					if(entity == null) {
						entity = aimTargetHits[i].collider.GetComponent<Entity>();
					}
					
					if(aimTargetTrigger != null && aimTargetTrigger.canUse) {
						// A usable trigger within 0.75 of the center or the feet becomes the only
						// use candidate, and the scan stops there.
						if(Vector3.Distance(center, aimTargetHits[i].collider.ClosestPointOnBounds(center)) <= C_AIM_USE_RADIUS ||
							 Vector3.Distance(position, aimTargetHits[i].collider.ClosestPointOnBounds(position)) <= C_AIM_USE_RADIUS
						) {
							aimUseColliders = new Collider[] { aimTargetHits[i].collider };
							break;
						}
					}
				}

				// The enemy target changes only when the picked entity is an AI that can be aimed
				// at; otherwise m_pTarget keeps what it had.
				aimTargetAI = entity as AI;
				if(entity != null && entity.canAim && aimTargetAI != null) {
					m_pTarget.SetTarget(entity);
				}
			}

			// Scoring for use candidates: targetDot keeps the lowest sector value found so far
			// across all candidates, and a sample counts only if no obstacle ray hits between the
			// origin and the point.
			if(aimUseColliders != null) {
				float aimDistance = C_AIM_USE_RADIUS;
				float targetDot = 1;
				Trigger targetTrigger = null;

				const int HEIGHT_PERIODS = 3;
				const int ANGLE_PERIODS = 5;

				// Example: with a view angle of 90, angleSpan is 18 and the five rays sit at -45,
				// -27, -9, 9 and 27 degrees; distSpan is 0.25, giving rings at 0.25, 0.5 and 0.75.
				float angleSpan = m_pFogOfWar.viewAngle / ANGLE_PERIODS;
				float distSpan = aimDistance / HEIGHT_PERIODS;
				for(int i = 0; i < aimUseColliders.Length; ++i) {
					aimTargetTrigger = aimUseColliders[i].collider.GetComponent<Trigger>();
					if(aimTargetTrigger == null) continue;
					aimTargetAI = aimTargetTrigger.relatedObject as AI;

					if(aimTargetAI == null) {
						aimTargetAI = aimUseColliders[i].collider.GetComponent<AI>();
					}

					// Living AI are skipped, so only dead bodies or non-AI triggers can become use
					// targets.
					if(aimTargetAI != null && !aimTargetAI.isDead) continue;
					
					Vector3 p = aimUseColliders[i].ClosestPointOnBounds(center);
					angle = Tools.PointInSectorValue(center, p, m_pRealFaceDirection, aimDistance, C_MIN_AIM_TARGET_ANGLE);
					if(angle <= 1 && angle <= targetDot && 
						 !Physics.Raycast(center, p - center, Vector3.Distance(p, center), Consts.LM_PLAYER_AIM_OBSTACLES)
					) {
						targetDot = angle;
						targetTrigger = aimTargetTrigger;
					}

					p = aimUseColliders[i].ClosestPointOnBounds(position);
					Debug.DrawLine(position, p, Color.yellow);
					angle = Tools.PointInSectorValue(position, p, m_pRealFaceDirection, aimDistance, C_MIN_AIM_TARGET_ANGLE);
					if(angle <= 1 && angle <= targetDot &&
						 !Physics.Raycast(position, p - position, Vector3.Distance(p, position), Consts.LM_PLAYER_AIM_OBSTACLES)
					) {
						targetDot = angle;
						targetTrigger = aimTargetTrigger;
					}

					for(int j = 1; j <= HEIGHT_PERIODS; ++j) {
						for(int k = 0; k < ANGLE_PERIODS; ++k) {
							Vector3 dir = (Quaternion.Euler(0f, -viewAngle + angleSpan * k, 0f) * m_pRealFaceDirection).normalized;
							p = aimUseColliders[i].ClosestPointOnBounds(center + dir * (distSpan * j));
							// Grid samples use the 20-degree sector instead of 10, so points near
							// the sides of the body still count.
							angle = Tools.PointInSectorValue(center, p, m_pRealFaceDirection, aimDistance, C_MIN_AIM_USE_ANGLE);
							if(angle <= 1 && angle <= targetDot &&
								 !Physics.Raycast(center, p - center, Vector3.Distance(p, center), Consts.LM_PLAYER_AIM_OBSTACLES)
							) {
								targetDot = angle;
								targetTrigger = aimTargetTrigger;
							}
						}
					}
					
					// The feet-level grid runs only while no trigger has been chosen yet,
					// including by earlier candidates.
					if(targetTrigger == null) {
						for(int j = 1; j <= HEIGHT_PERIODS; ++j) {
							for(int k = 0; k < ANGLE_PERIODS; ++k) {
								Vector3 dir = (Quaternion.Euler(0f, -viewAngle + angleSpan * k, 0f) * m_pRealFaceDirection).normalized;
								p = aimUseColliders[i].ClosestPointOnBounds(position + dir * (distSpan * j));
								angle = Tools.PointInSectorValue(position, p, m_pRealFaceDirection, aimDistance, C_MIN_AIM_USE_ANGLE);
								if(angle <= 1 && angle <= targetDot &&
									 !Physics.Raycast(position, p - position, Vector3.Distance(p, position), Consts.LM_PLAYER_AIM_OBSTACLES)
								) {
									targetDot = angle;
									targetTrigger = aimTargetTrigger;
								}
							}
						}
					}
				}
				
				// A trigger with a related BaseObject reports that object; a bare trigger reports
				// itself.
				if(targetTrigger != null) {
					m_pAimTarget = GetAimTargetByTrigger(targetTrigger);
				}
			}

			if(m_pAimTarget != lastAimTarget) {
				EmitSignal(ON_CHANGE_AIM_TARGET, m_pAimTarget);
			}
		}

		private BaseObject GetAimTargetByTrigger(Trigger trigger)
		{
			BaseObject aimTarget = null;
			aimTarget = trigger.relatedObject as BaseObject;
			if(aimTarget == null) aimTarget = trigger;
			return aimTarget;
		}

		/// <summary>
		/// For each removed item, the active weapon or item is deactivated first, then the single
		/// slot holding it is emptied (the else-if chain stops at the first match); the base
		/// handler runs last.
		/// </summary>
		public override void OnRemoveInventoryItems(List<InventoryItem> items)
		{
			for(int i = 0; i < items.Count; ++i) {
				if(activeWeapon != null && items[i] == activeWeapon.inventoryItem) {
					ActivateWeaponImmediately(null);
				}
				else if(activeItem != null && items[i] == activeItem.inventoryItem) {
					ActivateItemImmediately(null);
				}

				if(items[i] == weapon1Slot.inventoryItem) {
					EquipSlot(weapon1Slot, null);
				}
				else if(items[i] == weapon2Slot.inventoryItem) {
					EquipSlot(weapon2Slot, null);
				}
				else if(m_pFlashlight != null && items[i] == m_pFlashlight.inventoryItem) {
					EquipSlot(m_pFlashlight, null);
				}
				else if(item1Slot != null && items[i] == item1Slot.inventoryItem) {
					EquipSlot(item1Slot, null);
				}
				else if(item2Slot != null && items[i] == item2Slot.inventoryItem) {
					EquipSlot(item2Slot, null);
				}
				else if(bag1Slot != null && items[i] == bag1Slot.inventoryItem) {
					EquipSlot(bag1Slot, null);
				}
				else if(bag2Slot != null && items[i] == bag2Slot.inventoryItem) {
					EquipSlot(bag2Slot, null);
				}
				else if(bag3Slot != null && items[i] == bag3Slot.inventoryItem) {
					EquipSlot(bag3Slot, null);
				}
				else if(armorBodySlot != null && items[i] == armorBodySlot.inventoryItem) {
					EquipSlot(armorBodySlot, null);
				}
				else if(armorHeadSlot != null && items[i] == armorHeadSlot.inventoryItem) {
					EquipSlot(armorHeadSlot, null);
				}
			}

			base.OnRemoveInventoryItems(items);
		}

		public override void OnUpdateInventoryItems(List<InventoryItem> items)
		{
			base.OnUpdateInventoryItems(items);
		}

		/// <summary>
		/// Despawns the slot's current item object, moves the inventory item into this inventory if
		/// it belongs to another, then spawns a fresh Item and places it in the slot. A failed slot
		/// Equip returns false before the highlight and signal steps.
		/// </summary>
		protected override bool EquipItem(InventorySlot slot, InventoryItem inventoryItem, bool signal)
		{
			if(slot == null) return false;

			Item item = slot.Unequip();
			if(item != null) Item.Despawn(item);

			if(inventoryItem != null) {
				if(inventory != inventoryItem.inventory) {
					inventory.AddImmediately(inventoryItem);
				}

				item = Item.Spawn(inventoryItem, null);

				if(!slot.Equip(inventoryItem, item)) {
					return false;
				}
			}

			m_highlightObject.Reinit();

			if(signal) {
				// PlayerData is told only when signal is true; Deserialize passes false.
				entityData.OnEquipInventorySlot(slot, inventoryItem);
			}

			return true;
		}

		/// <summary>
		/// Checks CanEquip once, then routes by which slot object it is; slots not listed fall
		/// through to the base class.
		/// </summary>
		public override bool EquipSlot(InventorySlot slot, InventoryItem item, bool signal)
		{
			if(!slot.CanEquip(item)) return false;

			if(slot == weapon1Slot || slot == weapon2Slot)
				return EquipWeapon(slot, item, signal, false);
			if(slot == gadget1Slot || slot == gadget2Slot || slot == gadget3Slot)
				return EquipGadget(slot, item, signal);
			if(slot == armorHeadSlot || slot == armorBodySlot)
				return EquipArmor(slot, item, signal);
			if(slot == bag1Slot || slot == bag2Slot || slot == bag3Slot)
				return EquipBag(slot, item, signal);
			if(slot == item1Slot || slot == item2Slot)
				return EquipUseItem(slot, item, signal);

			return base.EquipSlot(slot, item, signal);
		}

		public bool EquipArmor(InventorySlot slot, InventoryItem armor)
		{
			return EquipArmor(slot, armor, true);
		}

		/// <summary>
		/// An item already sitting in a different slot is removed from it first, so one item never
		/// occupies two slots; armor attaches to the root transform with no offset.
		/// </summary>
		public bool EquipArmor(InventorySlot slot, InventoryItem armor, bool signal)
		{
			if(armor != null) {
				if(!slot.CanEquip(armor)) return false;

				if(armor.slot != null && armor.slot != slot)
					EquipItem(armor.slot, null, signal);

				if(EquipItem(slot, armor, signal)) {
					ItemTools.AttachTo(m_pTransform, slot.item, Vector3.zero, Quaternion.identity);
				}
			}
			else {
				EquipItem(slot, null, signal);
			}

			return true;
		}

		public bool EquipUseItem(InventorySlot slot, InventoryItem item)
		{
			return EquipUseItem(slot, item, true);
		}

		/// <summary>
		/// A placement in progress is cancelled first because its phantom belongs to whatever item
		/// was in use.
		/// </summary>
		public bool EquipUseItem(InventorySlot slot, InventoryItem item, bool signal)
		{
			if(actionTypeInternal == ActionType.UseItem) FinishUseItem();

			if(item != null) {
				if(!slot.CanEquip(item)) return false;

				if(item.slot != null && item.slot != slot)
					EquipItem(item.slot, null, signal);

				if(item == null && activeItem == slot) {
					ActivateItemImmediately(null);
				}

				if(EquipItem(slot, item, signal)) {
					ItemTools.AttachTo(m_pTransform, slot.item, Vector3.zero, Quaternion.identity);
				}
			}
			else {
				EquipItem(slot, null, signal);
				// Emptying the active item slot also clears the active item.
				if(activeItem == slot) ActivateItemImmediately(null);
			}

			if(signal) EmitSignal(ON_CHANGE_USE_ITEM);
			return true;
		}

		public bool EquipBag(InventorySlot slot, InventoryItem bag)
		{
			return EquipBag(slot, bag, true);
		}

		public bool EquipBag(InventorySlot slot, InventoryItem bag, bool signal)
		{
			if(bag != null) {
				if(!slot.CanEquip(bag)) return false;

				if(bag.slot != null && bag.slot != slot)
					EquipItem(bag.slot, null, signal);

				if(EquipItem(slot, bag, signal)) {
					ItemTools.AttachTo(m_pTransform, slot.item, Vector3.zero, Quaternion.identity);
				}
			}
			else {
				EquipItem(slot, null, signal);
			}

			return true;
		}

		public bool EquipGadget(InventorySlot slot, InventoryItem gadget)
		{
			return EquipGadget(slot, gadget, true);
		}

		/// <summary>
		/// Flashlight gadgets go through EquipFlashlight so that m_pFlashlight tracks them;
		/// clearing the flashlight's slot also clears that reference.
		/// </summary>
		public bool EquipGadget(InventorySlot slot, InventoryItem gadget, bool signal)
		{
			if(gadget != null) {
				if(!slot.CanEquip(gadget)) return false;

				GadgetItemInfo gadgetInfo = gadget.info as GadgetItemInfo;
				if(gadgetInfo.gadgetType == GadgetType.Flashlight) {
					EquipFlashlight(slot, gadget, signal);
				}
				else {
					EquipItem(slot, gadget, signal);
				}
			}
			else {
				EquipItem(slot, null, signal);
				if(slot == m_pFlashlight) {
					EquipFlashlight(m_pFlashlight, null, signal);
				}
			}
			
			return true;
		}

		/// <summary>
		/// Empties the previous flashlight slot first, so at most one flashlight is equipped, and
		/// cancels any long press on the flashlight key, signalling the cancel if one was running.
		/// </summary>
		private void EquipFlashlight(InventorySlot slot, InventoryItem flashlight, bool signal)
		{
			if(m_pFlashlight != null) EquipItem(m_pFlashlight, null, signal);
			if(flashlight != null) {
				if(EquipItem(slot, flashlight, signal)) {
					ItemTools.AttachTo(m_flashligthPivot, slot.item, Vector3.zero, Quaternion.identity);
					m_pFlashlight = slot;
				}
			}
			else {
				m_pFlashlight = null;
			}

			if(m_pFlashlightAlternativeUse) {
				EmitSignal(ON_ACTION_CANCELED, C_ACTION_FLASHLIGHT);
			}

			m_pFlashlightAlternativeUse = false;
			m_pFlashlightTime = 0.0f;
		}

		public bool EquipWeapon(InventorySlot slot, InventoryItem weapon)
		{
			return EquipWeapon(slot, weapon, true, false);
		}

		/// <summary>
		/// isActiveWeapon is read before equipping: if the active slot gets a new weapon, it is
		/// re-activated so that the new item gets the owner and the reload signals.
		/// </summary>
		public bool EquipWeapon(InventorySlot slot, InventoryItem weapon, bool signal, bool activate)
		{
			if(weapon != null) {
				bool isActiveWeapon = playerData.activeWeapon == slot;
				if(!slot.CanEquip(weapon)) return false;

				if(weapon.isEquiped && weapon.slot != slot)
					EquipItem(weapon.slot, null, signal);

				if(EquipItem(slot, weapon, signal)) {
					// Weapons hang from the right-hand pivot; UpdateSlotsVisibility then hides
					// every weapon except the active one.
					ItemTools.AttachTo(m_rightHandPivot, slot.item, Vector3.zero, Quaternion.identity);
					if(activate || isActiveWeapon) {
						ActivateWeaponImmediately(slot);
					}
				}
			}
			else {
				EquipItem(slot, null, signal);
				if(activeWeapon == slot) {
					ActivateWeaponImmediately(null);
				}
			}

			UpdateSlotsVisibility();
			return true;
		}

		public bool RechargeFlashlight()
		{
			return RechargeFlashlight(null, 1);
		}

		/// <summary>
		/// Works only with an equipped flashlight; a null energy item takes the overload that needs
		/// no energy item.
		/// </summary>
		public bool RechargeFlashlight(InventoryItem energy, int quantity)
		{
			if(m_pFlashlight != null && m_pFlashlight.isEquiped) {
				if(energy == null) {
					return ItemTools.RechargeItem(m_pFlashlight.inventoryItem, quantity);
				}
				else {
					return ItemTools.RechargeItem(m_pFlashlight.inventoryItem, energy, quantity);
				}
			}

			return false;
		}

		/// <summary>
		/// Each Finish method checks its own state, so the order leaves nothing half-cleared.
		/// Setting Idle emits ON_CHANGE_ACTION_TYPE only if the state changes, and only the
		/// flashlight hold sends a cancel signal.
		/// </summary>
		public void FinishAction()
		{
			FinishAttack();
			FinishUseItem();
			FinishThrowItem();

			actionTypeInternal = ActionType.Idle;
			m_pLastActionTime = 0;

			if(m_pFlashlightAlternativeUse) {
				EmitSignal(ON_ACTION_CANCELED, C_ACTION_FLASHLIGHT);
			}
			
			m_pFlashlightAlternativeUse = m_pUseTargetAlternativeUse = false;
			m_pFlashlightTime = m_pUseTargetTime = 0.0f;
		}

		/// <summary>
		/// Item entities are added through their inventory item; other entities are added through
		/// the item data they create on use. Before the entity is despawned, use and aim targets
		/// pointing at it are released.
		/// </summary>
		public override bool PickupEntity(Entity entity)
		{
			if(entity == null || !entity.canPickup) {
				return false;
			}

			Item item = entity as Item;
			if(item != null) {
				InventoryItem invItem = inventory.Add(item.inventoryItem);
				if(invItem != null) {
					if(item == m_pUseTarget) FinishUse();
					if(item == m_pAimTarget) FinishAim();
					Item.Despawn(item);
					if(m_pPickupSound != null) AudioManager.PlayEffect(m_pPickupSound);
				}
				return invItem != null;
			}
			else {
				ItemData itemData = entity.entityData.CreateOnUseData() as ItemData;
				if(itemData != null) {
					InventoryItem invItem = inventory.Add(itemData);
					if(invItem != null) {
						if(entity == m_pUseTarget) FinishUse();
						if(entity == m_pAimTarget) FinishAim();
						ObjectTools.DespawnBaseEntity(entity);
						if(m_pPickupSound != null) AudioManager.PlayEffect(m_pPickupSound);
						return true;
					}
				}
			}

			return false;
		}

		public override bool DropItem(InventoryItem item)
		{
			if(base.DropItem(item)) {
				if(m_pDropItemSound != null) AudioManager.PlayEffect(m_pDropItemSound);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Called from the attack animation event; the path runs from the hand to the cursor. Items
		/// stored separately leave the inventory whole; others lose one unit. The item flies at
		/// speed 10 with a random spin.
		/// </summary>
		public bool ThrowItem()
		{
			if(activeWeapon == null || !activeWeapon.isThrowable) {
				return false;
			}

			InventoryItem invItem = activeWeapon.inventoryItem;

			Vector3 throwPos = m_rightHandPivot.position;
			Vector3[] trajectory = null;

			if(ChrTools.CanThrow(this, throwPos, m_pCursorWorldPos, Consts.LM_THROW, out trajectory)) {

				bool canThrow = false;
				if(invItem.storedSeparately) {
					canThrow = invItem.inventory.Remove(invItem);
				}
				else {
					invItem = Inventory.Subtract(invItem, 1);
					canThrow = invItem != null;
				}
	
				if(canThrow) {
					ThrowData throwData =  new ThrowData();
					throwData.trajectory = trajectory;
					throwData.speed = 10.0f;
					throwData.rotation = Quaternion.Euler(
						UnityEngine.Random.Range(0.0f, 360.0f),
						UnityEngine.Random.Range(0.0f, 360.0f),
						UnityEngine.Random.Range(0.0f, 360.0f)
					);

					Item item = Item.Throw(invItem.data, throwData);
					if(item != null) {
						if(m_pThrowSound != null) AudioManager.PlayEffect(m_pThrowSound, center);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Enters the Throw state and shows the path; UpdateAction then recomputes the path each
		/// frame until confirmed or cancelled.
		/// </summary>
		private bool BeginThrowItem()
		{
			if(activeWeapon != null && activeWeapon.isThrowable) {
				actionTypeInternal = ActionType.Throw;
				m_pLastActionTime = 0;
				m_pTrajectoryRenderer.enabled = true;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Clears the path and its line and returns to Idle; it does nothing unless the state is
		/// Throw.
		/// </summary>
		public void FinishThrowItem()
		{
			if(actionTypeInternal != ActionType.Throw) {
				return;
			}

			m_pActionTrajectory = null;
			m_pTrajectoryRenderer.SetVertexCount(0);
			m_pTrajectoryRenderer.enabled = false;
			actionTypeInternal = ActionType.Idle;
			m_pLastActionTime = 0;
		}

		private void UpdateThrowTrajectory()
		{
			if(m_pActionTrajectory != null && m_pTrajectoryRenderer != null) {
				m_pTrajectoryRenderer.SetVertexCount(m_pActionTrajectory.Length);
				for(int i = 0; i < m_pActionTrajectory.Length; ++i) {
					m_pTrajectoryRenderer.SetPosition(i, m_pActionTrajectory[i]);
				}
			}
		}

		/// <summary>
		/// Items used on a target spawn a phantom copy parented to the player, tinted blue, and
		/// enter UseItem so that UpdateAction can move it to the cursor; anything else goes to the
		/// base use.
		/// </summary>
		public override bool UseItem(InventoryItem item)
		{
			FinishUseItem();

			UsableItemData usableItemData = item.usableItem;

			if(usableItemData != null) {
				if(usableItemData.usageType == UsageType.OnTarget) {
					m_pActionActor = ObjectTools.SpawnBaseEntity(
						usableItemData.CreateOnUseData(), Vector3.zero, Quaternion.identity, null
					) as Entity;

					if(m_pActionActor != null) {
						m_pActionItem = item;
						m_pActionActor.visible = true;
						m_pActionActor.parent = transform;
						m_pActionActor.SetPhantom(true);
						m_pActionActor.phantomMaterial.color = Consts.PC_BLUE;

						Tools.CreateLink(this, m_pActionActor);

						actionTypeInternal = ActionType.UseItem;
						m_pLastActionTime = 0;

						return true;
					}
				}
			}

			return base.UseItem(item);
		}

		/// <summary>
		/// Removes the phantom and its link and signals the use-item change, then returns to Idle;
		/// it does nothing outside UseItem.
		/// </summary>
		public void FinishUseItem()
		{
			if(actionTypeInternal != ActionType.UseItem) {
				return;
			}

			if(m_pActionActor != null) {
				m_pActionActor.visible = false;
				m_pActionActor.parent = null;
				Tools.DestroyLink(this, m_pActionActor);
				ObjectTools.Despawn(m_pActionActor);
				m_pActionActor = null;
				
				EmitSignal(ON_CHANGE_USE_ITEM);
			}

			m_pActionItem = null;

			actionTypeInternal = ActionType.Idle;
			m_pLastActionTime = 0;
		}

		private void FinishNextAction()
		{
			m_pNextAction = ActionType.Idle;
			m_pNextWeapon = null;
		}

		private void FinishAttack()
		{
			m_pAttackType = AttackType.No;
			m_pAttack = false;
		}

		/// <summary>
		/// Releases the link to the use target and clears both use references, signalling null.
		/// </summary>
		public void FinishUse()
		{
			if(m_pUseTarget != null) {
				ReleaseLink(m_pUseTarget);
				m_pUseTargetTime = 0.0f;
				m_pUseTarget = null;
				m_pUseTargetLong = null;

				EmitSignal(ON_CHANGE_USE_TARGET, null, false);
			}
		}

		public void FinishAim()
		{
			if(m_pAimTarget != null) {
				ReleaseLink(m_pAimTarget);
				m_pAimTarget = null;

				EmitSignal(ON_CHANGE_AIM_TARGET, null);
			}
		}

		/// <summary>
		/// State and time are set before any check, so even an attack skipped for running counts as
		/// Attack and times out after one second. Types -1, 1 and 6 need no Shot because their hit
		/// or throw happens in OnAttack.
		/// </summary>
		private bool Attack()
		{
			actionTypeInternal = ActionType.Attack;
			m_pLastActionTime = Time.time;

			if(m_pRunWeight >= C_ATTACK_MAX_RUN_WEIGHT) {
				return true;
			}

			bool attack = false;

			int weaponType = GetActiveWeaponType();

			if(weaponType != -1 && weaponType != 1 && weaponType != 6) {
				attack = activeWeapon.weapon.Shot(m_pTarget);
			}
			else {
				attack = true;
			}

			if(attack) {
				m_pAttack = true;
				m_pAttackType = ItemTools.GetWeaponAttackType(weaponType);

				// Plays the attack-layer state for the weapon type; 6 (throwable) plays the throw
				// state, whose event throws the item.
				switch(weaponType) {
				case 1:
					m_animator.Play("melee_weapon", AL_ATTACK);
					break;

				case 2:
					m_animator.Play("pistolet", AL_ATTACK);
					break;

				case 5:
					m_animator.Play("shotgun", AL_ATTACK);
					break;
					
				case 3:
					m_animator.Play("short_rifle", AL_ATTACK);
					break;
					
				case -1:
					m_animator.Play("melee", AL_ATTACK);
					break;
					
				case 6:
					m_animator.Play("throw", AL_ATTACK);
					break;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Enters Reload only if the weapon accepts the reload; UpdateAction ends the state once
		/// the weapon is no longer in action.
		/// </summary>
		private void ReloadWeapon()
		{
			if(activeWeapon != null && activeWeapon.weapon.Reload()) {
				actionTypeInternal = ActionType.Reload;
				m_pLastActionTime = Time.time;
			}
		}

		/// <summary>
		/// Animation event handler: melee attack types hit from the hand pivot at the current
		/// target; any other type goes to ThrowItem, which does nothing unless the active weapon is
		/// throwable.
		/// </summary>
		private void OnAttack(int i)
		{
			if(m_pAttackType == AttackType.Melee || m_pAttackType == AttackType.MeleeWeapon) {
				BaseObject meleeTarget = m_pTarget.target;

				MeleeAttack(
					m_rightHandPivot, Consts.LM_PLAYER_MELEE, meleeTarget
				);
			}
			else {
				ThrowItem();
			}
		}

		/// <summary>
		/// Relays the weapon's reload start to listeners on the player; connected in ActivateWeapon
		/// and ActivateWeaponImmediately.
		/// </summary>
		private Value OnWeaponStartReload(CoreObject sender, int type, params Value[] data)
		{
			EmitSignal(ON_WEAPON_START_RELOAD);
			return true;
		}

		private Value OnWeaponReloaded(CoreObject sender, int type, params Value[] data)
		{
			EmitSignal(ON_WEAPON_RELOADED);
			return true;
		}

		/// <summary>
		/// End-of-attack event: it puts the attack layer back to idle and clears the attack flags.
		/// </summary>
		private void OnAttackFinish(int i)
		{
			m_animator.Play(AT_IDLE, AL_ATTACK);
			FinishAttack();
		}

		public override void OnHit(HitData hit)
		{
			chrData.ReceiveDamage(hit.damage);
			
			DecalManager.Splat(this, hit);
			
			EmitSignal(4, hit);
		}

		/// <summary>
		/// Drops the weapon and item, cancels every action and control flag, then switches the
		/// animator to the death layer alone. -2 is a value that neither the direction cast nor
		/// GetActiveWeaponType produces.
		/// </summary>
		public override void OnDie()
		{
			base.OnDie();

			ActivateWeaponImmediately(null);
			ActivateItemImmediately(null);
			FinishUse();
			FinishAction();
			FinishNextAction();

			FrameReset();
			ResetControl();

			m_animator.SetLayerWeight(AL_WALK, 0);
			m_animator.SetLayerWeight(AL_RUN, 0);
			m_animator.SetLayerWeight(AL_CROUCH, 0);
			m_animator.SetLayerWeight(AL_ATTACK, 0);
			m_animator.SetLayerWeight(AL_DEAD, 1);
			m_animator.SetBool(AP_DEAD, true);
			m_animator.SetFloat(AP_SPEED, 0);
			m_animator.SetInteger(AP_DIRECTION, -2);
			m_animator.SetBool(AP_ATTACK, false);
			m_animator.SetInteger(AP_WEAPON, -2);

			UpdateSlotsVisibility();

			NoiseManager.UnmanageNoise(this);

			// Noise stops first, then the scene's death sequence starts one second later.
			Coroutine.StartCoroutineWithResult(this, UpdateDie());
		}

		private IEnumerator UpdateDie()
		{
			yield return StartCoroutine(Coroutine.WaitForRealSeconds(1.0f));

			SceneManager.instance.StartDie();
		}

		/// <summary>
		/// Casts from the player to the camera on the trigger layer and collects the
		/// TransparentTriggers that are hit. Triggers no longer hit are deactivated and released,
		/// and new ones are added without duplicates. The loop runs backwards because entries drop
		/// from the list in OnDestroyLinks when links are released.
		/// </summary>
		private void UpdateTransparentTriggers()
		{
			RaycastHit[] hits = Physics.RaycastAll(
				center, (PlayerCamera.instance.center - center).normalized, 
			  Vector3.Distance(PlayerCamera.instance.center, center), Consts.LM_TRIGGER
			);

			Trigger trigger;
			TransparentTrigger transparentTrigger;
			List<TransparentTrigger> newTriggers = new List<TransparentTrigger>();
			for(int i = 0; i < hits.Length; ++i) {
				trigger = hits[i].collider.GetComponent<Trigger>();
				if(trigger != null) {
					transparentTrigger = trigger.targetTrigger as TransparentTrigger;
					if(transparentTrigger != null) {
						newTriggers.Add(transparentTrigger);
					}
				}
			}

			// When neither list has anything in it, there is nothing to change.
			if(!newTriggers.IsEmpty() || !m_pTransparentTriggers.IsEmpty()) {
				bool bFindTrigger = false;
				for(int i = m_pTransparentTriggers.Count - 1; i >= 0; --i) {
					bFindTrigger = false;
					for(int j = 0; j < newTriggers.Count; ++j) {
						if(newTriggers[j] == m_pTransparentTriggers[i]) {
							bFindTrigger = true;
							break;
						}
					}

					if(!bFindTrigger) {
						m_pTransparentTriggers[i].Activate(ActivationType.Deactivation);
						ReleaseLink(m_pTransparentTriggers[i]);
					}
				}

				for(int i = 0; i < newTriggers.Count; ++i) {
					ManageTransparentTrigger(newTriggers[i]);
				}
			}
		}

		/// <summary>
		/// Turns this frame's input into at most one command, advances the current action state,
		/// carries out the command or queues it, and finally runs any queued action once the state
		/// is Idle.
		/// </summary>
		private void UpdateAction()
		{
			Action action = Action.None;
			// Input counts only when the mouse isn't over a UI window and no full-screen menu is
			// open; otherwise the fire latch drops.
			bool mouseOver = !SceneUIManager.isMouseOverWindow && SceneUIManager.state != UIState.FullScreenMenu;
			if(mouseOver) {
				// Priority: confirming a placement, the use-item key, unarmed, weapon 1, weapon 2,
				// item 1, item 2, then reload.
				action = actionTypeInternal == ActionType.UseItem && Control.useItemConfirm ? Action.UseItemConfirm :
					Control.useItem ? Action.UseItem :
					(Control.unarmed ? Action.Unarmed :
					Control.weapon1 ? Action.Weapon1 : 
					Control.weapon2 ? Action.Weapon2 :
					Control.item1 ? Action.Item1 :
					Control.item2 ? Action.Item2 :
					Control.reload ? Action.Reload : Action.None);

				if(action == Action.None) {
					if(m_pFlashlight != null) {
						// Flashlight long press: pressing starts the timer. If the key is still
						// held or released after one second, the flashlight recharges; released
						// sooner, it toggles. Example: down at 10.0 and up at 10.4 toggles, while
						// still held at 11.0 recharges.
						if(Control.flashlight || Control.flashlightUp || Control.flashlightDown) {
							if(!m_pFlashlightAlternativeUse) {
								if(Control.flashlightDown) {
									m_pFlashlightAlternativeUse = true;
									m_pFlashlightTime = CoreManager.time;
									EmitSignal(ON_START_ACTION, C_ACTION_FLASHLIGHT);
								}
							}
							else if(m_pFlashlightAlternativeUse) {
								if((CoreManager.time - m_pFlashlightTime) >= C_IN_ATTACK_TIME && (Control.flashlight || Control.flashlightUp)) {
									m_pFlashlightAlternativeUse = false;
									m_pFlashlightTime = 0.0f;
									RechargeFlashlight();
									EmitSignal(ON_ACTION_COMPLETED, C_ACTION_FLASHLIGHT, true);
								}
								else if(Control.flashlightUp) {
									m_pFlashlightAlternativeUse = false;
									m_pFlashlightTime = 0.0f;
									m_pFlashlight.flashlight.Toggle();
									EmitSignal(ON_ACTION_COMPLETED, C_ACTION_FLASHLIGHT, false);
								}
							}
						}
						else {
							m_pFlashlightAlternativeUse = false;
							m_pFlashlightTime = 0.0f;
						}
					}
					else {
						m_pFlashlightAlternativeUse = false;
						m_pFlashlightTime = 0.0f;
					}

					if(Control.action || Control.actionUp || Control.actionDown) {
						// Use long press starts only on an aim target while nothing is in use; the
						// candidate is linked at once.
						if(m_pUseTarget == null && m_pUseTargetLong == null && m_pAimTarget != null) {
							if(Control.actionDown) {
								m_pUseTargetLong = m_pAimTarget;
								m_pUseTargetAlternativeUse = true;
								m_pUseTargetTime = CoreManager.time;
								Tools.CreateLink(this, m_pUseTargetLong);
								EmitSignal(ON_START_ACTION, C_ACTION_USE_TARGET);
							}
						}
						else if(m_pUseTarget == null && m_pUseTargetLong != null && m_pUseTargetLong == m_pAimTarget) {
							// Held one second: the target becomes the use target and the long
							// reference is kept, so isUseTargetLong reads true. Released sooner: a
							// short use that clears the long reference.
							if((CoreManager.time - m_pUseTargetTime) >= C_IN_ATTACK_TIME && (Control.action || Control.actionUp)) {
								m_pUseTarget = m_pUseTargetLong;
								m_pUseTargetAlternativeUse = false;
								m_pUseTargetTime = 0.0f;
								Tools.CreateLink(this, m_pUseTarget);
								EmitSignal(ON_ACTION_COMPLETED, C_ACTION_USE_TARGET, false);
								EmitSignal(ON_CHANGE_USE_TARGET, m_pUseTarget, false);
							}
							else if(Control.actionUp) {
								m_pUseTarget = m_pUseTargetLong;
								m_pUseTargetLong = null;
								m_pUseTargetAlternativeUse = false;
								m_pUseTargetTime = 0.0f;
								Tools.CreateLink(this, m_pUseTarget);
								EmitSignal(ON_ACTION_COMPLETED, C_ACTION_USE_TARGET, true);
								EmitSignal(ON_CHANGE_USE_TARGET, m_pUseTarget, true);
							}

						}
						else if(m_pUseTargetLong != null) {
							ReleaseLink(m_pUseTargetLong);
							m_pUseTargetLong = null;
							m_pUseTargetAlternativeUse = false;
							m_pUseTargetTime = 0.0f;
						}
					}
					else {
						if(m_pUseTargetLong != null) {
							ReleaseLink(m_pUseTargetLong);
							m_pUseTargetLong = null;
						}
						m_pUseTargetAlternativeUse = false;
						m_pUseTargetTime = 0.0f;
					}

					// Only fire1 sets the latch, so auto-fire needs a fresh fire1 after any frame
					// that blocked input or picked a key command.
					m_pCanFire = Control.fire1 || m_pCanFire;
					if(m_pCanFire) {
						if(activeWeapon == null) {
							if(Control.fire1 || Control.fire1Auto) {
								action = Action.Fire;
							}
						}
						else if(actionTypeInternal != ActionType.Throw) {
							// Single-shot weapons fire on fire1 and auto weapons on fire1Auto; a
							// throwable starts aiming on fire1, and during a throw fire1End
							// confirms.
							if(Control.fire1 && !activeWeapon.isThrowable && activeWeapon.weaponData != null && !activeWeapon.weaponData.autoAttackEnabled) {
								action = Action.Fire;
							}
							else if(Control.fire1Auto && !activeWeapon.isThrowable && activeWeapon.weaponData != null && activeWeapon.weaponData.autoAttackEnabled) {
								action = Action.Fire;
							}
							else if(Control.fire1 && activeWeapon.isThrowable) {
								action = Action.Throw;
							}
						}
						else {
							if(Control.fire1End) {
								action = Action.ThrowConfirm;
							}
						}
					}
				}
				else {
					m_pCanFire = false;
				}
			}
			else {
				m_pCanFire = false;
			}

			if(actionTypeInternal == ActionType.Attack) {
				// An Attack state ends one second after it began, and the animator check then
				// fixes any attack layer left out of idle.
				if(Time.time > m_pLastActionTime + 1.0f) {
					FinishAction();
					CheckNotRegularSituations();
				}
			}
			else if(actionTypeInternal == ActionType.Reload) {
				if(activeWeapon == null || !activeWeapon.weapon.isInAction) {
					FinishAction();
				}
			}
			else if(actionTypeInternal == ActionType.ChangeWeapon) {
				int newType = GetActiveWeaponType();

				// A weapon change ends when layer 0 reaches the state tagged with the new type,
				// for example "2" for type 2; throwables end at once.
				if(newType == 6 || m_animator.GetCurrentAnimatorStateInfo(0).IsTag(newType.ToString()))
					FinishAction();
			}
			else if(actionTypeInternal == ActionType.Throw) {
				// Any other command cancels the throw, and pressing throw again cancels it and is
				// consumed so that it doesn't restart.
				if(action != Action.None && action != Action.ThrowConfirm) {
					if(action == Action.Throw) action = Action.None;
					FinishAction();
				}
				else {
					Vector3[] trajectory = null;
					// The preview path starts at the center, while ThrowItem starts the real throw
					// from the hand pivot.
					if(ChrTools.CanThrow(this, center, m_pCursorWorldPos, Consts.LM_THROW, out trajectory)) {
						m_pActionTrajectory = trajectory;
					}
					else {
						m_pActionTrajectory = null;
					}

					UpdateThrowTrajectory();

					// Confirming needs a valid path; FinishAction then Attack plays the throw
					// animation, whose event performs the throw.
					if(m_pActionTrajectory != null && action == Action.ThrowConfirm) {
						FinishAction();
						Attack();
					}
				}
			}
			else if(actionTypeInternal == ActionType.UseItem) {

				// As with throws, another command cancels placement and a second use-item press is
				// consumed.
				if(action != Action.None && action != Action.UseItemConfirm) {
					if(action == Action.UseItem) action = Action.None;
					FinishAction();
				}
				else if(m_pActionActor != null) {
					bool canPlace = false;
					Vector3 placePos;

					canPlace = ChrTools.CanPlace(
						this, m_pActionActor, m_pCursorWorldPos, Consts.LM_FLOOR, Consts.LM_PLAYER_USE_OBSTACLES, out placePos
					);

					// A confirm on an invalid spot is ignored and the state stays UseItem; a valid
					// one spawns the placed entity, activates it if needed and spends one item.
					if(action == Action.UseItemConfirm) {
						if(canPlace) {
							BaseEntity ba = ObjectTools.SpawnBaseEntity(
								m_pActionItem.data.CreateOnUseData(), placePos, Quaternion.identity, null
							);

							if(ba != null) {
								if(!ba.isActivated) {
									ba.Activate(true, this);
								}

								m_pActionItem.DecreaseQuantity(1);
								if(m_pPlaceSound != null) AudioManager.PlayEffect(m_pPlaceSound);
							}
							
							FinishAction();
						}
					}
					else {
						// The preview follows the cursor and turns red where placement fails.
						m_pActionActor.phantomMaterial.SetColor("_TintColor", canPlace ? Consts.PC_BLUE : Consts.PC_RED);
						m_pActionActor.position = placePos;
						m_pActionActor.rotation = Quaternion.identity;
					}
				}
				else {
					FinishAction();
				}
			}

			switch(action)
			{
			case Action.Item1:
			case Action.Item2:
				// Use-item slots switch at once, with no action state or animation.
				ActivateItemImmediately(action == Action.Item1 ? item1Slot : item2Slot);
				break;

			case Action.UseItem:
				if(activeItem != null && activeItem.isUsable) {
					// While another action runs, the use is queued instead.
					if(actionTypeInternal != ActionType.Idle) {
						m_pNextAction = ActionType.UseItem;
					}
					else {
						UseItem(activeItem.inventoryItem);
					}
				}
				break;

			case Action.Throw:
				if(activeWeapon != null && activeWeapon.isThrowable && actionTypeInternal == ActionType.Idle) {
					BeginThrowItem();
				}
				break;

			case Action.Unarmed:
			case Action.Weapon1:
			case Action.Weapon2:
				// Unarmed leaves slot null; picking the slot that is already active does nothing,
				// which also keeps ActivateWeapon from toggling it off.
				InventorySlot slot = null;
				if(action == Action.Weapon1) slot = weapon1Slot;
				else if(action == Action.Weapon2) slot = weapon2Slot;

				if(slot == activeWeapon) break;

				// Interruptible ranged attacks and reloads are cancelled for the switch; other
				// busy states or a non-idle attack layer queue the switch.
				if((actionTypeInternal == ActionType.Attack && m_pAttackType == AttackType.RangedInterruptible) ||
					actionTypeInternal == ActionType.Reload
					) {
					FinishAction();
				}

				if(actionTypeInternal != ActionType.Idle &&
					((actionTypeInternal == ActionType.Attack && (m_pAttackType != AttackType.No && m_pAttackType != AttackType.RangedInterruptible)) ||
					actionTypeInternal == ActionType.ChangeWeapon ||
					actionTypeInternal == ActionType.Reload ||
					!m_animator.GetCurrentAnimatorStateInfo(AL_ATTACK).IsTag(AT_IDLE))
					) {

					m_pNextAction = ActionType.ChangeWeapon;
					m_pNextWeapon = slot;
				}
				else {
					ActivateWeapon(slot);
				}
				break;

			case Action.Fire:
				// Fire is dropped during a weapon change, a reload or when something is queued,
				// and while a non-interruptible attack runs.
				if(actionTypeInternal == ActionType.ChangeWeapon || actionTypeInternal == ActionType.Reload || m_pNextAction != ActionType.Idle) {
					break;
				}
				else if(actionTypeInternal == ActionType.Attack && (m_pAttackType != AttackType.No && m_pAttackType != AttackType.RangedInterruptible)) {
					break;
				}

				// With no attack type set, a still-raised attack flag or a non-idle attack layer
				// means the last swing hasn't finished.
				if(m_pAttackType == AttackType.No && (m_pAttack || !m_animator.GetCurrentAnimatorStateInfo(AL_ATTACK).IsTag(AT_IDLE))) {
					break;
				}

				Attack();
				break;

			case Action.Reload:
				if(actionTypeInternal == ActionType.Reload) {
					break;
				}

				// Reload interrupts an interruptible ranged attack; if anything else is running or
				// there is no weapon, it is queued.
				if(actionTypeInternal == ActionType.Attack && m_pAttackType == AttackType.RangedInterruptible) {
					FinishAction();
				}

				if(actionTypeInternal != ActionType.Idle || activeWeapon == null) {
					m_pNextAction = ActionType.Reload;
				}
				else {
					ReloadWeapon();
				}
				break;
			}

			// The queue runs only from Idle, and each branch clears it; a ChangeWeapon with no
			// queued slot selects unarmed.
			if(actionTypeInternal == ActionType.Idle) {
				switch(m_pNextAction)
				{
				case ActionType.UseItem:
					if(activeItem != null)
						UseItem(activeItem.inventoryItem);
					
					FinishNextAction();
					break;

				case ActionType.ChangeWeapon:
					ActivateWeapon(m_pNextWeapon);
					FinishNextAction();
					break;

				case ActionType.Reload:
					ReloadWeapon();
					FinishNextAction();
					break;
				}
			}
		}

		/// <summary>
		/// -1 means no weapon, 6 means throwable, and any other value is the weapon data's own
		/// type.
		/// </summary>
		private int GetActiveWeaponType()
		{
			int type = -1;

			if(activeWeapon != null) {
				if(activeWeapon.isThrowable) {
					type = 6;
				}
				else {
					WeaponItemData data = activeWeapon.itemData as WeaponItemData;
					type = data.weaponType;
				}
			}

			return type;
		}

		/// <summary>
		/// True when a wall-visibility collider lies between the point and the camera; inside a
		/// building, a first hit on the raycast layer doesn't count as a wall.
		/// </summary>
		private bool TestWallVisionRay(Vector3 origin, Vector3 camPos)
		{
			RaycastHit pHit;
			if(Physics.Raycast(origin, camPos - origin, out pHit, Vector3.Distance(origin, camPos), Consts.LM_WALL_VISIBILITY)) {
				if(isInBuilding && pHit.collider.gameObject.layer == Consts.L_RAYCAST_LAYER) {
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Samples 13 points on the body: eight on a ring 0.35 out at head height and five up the
		/// axis. Each ray that reaches the camera counts as clear. With at most 3 clear (3/13 ≈
		/// 0.23), the player is shown through walls; the loop stops at 4.
		/// </summary>
		private void UpdateEffects()
		{
			int rays = 0;
			Vector3 camPos = PlayerCamera.instance.center;
			float side = 0.35f;
			float feet = m_pCrouching ? 1.2f : 1.8f;
			float head = m_pCrouching ? 0.6f : 1.0f;

			Vector3[] points = new Vector3[] {
				new Vector3(side, head, side),
				new Vector3(0, head, side),
				new Vector3(side, head, 0),
				new Vector3(-side, head, -side),
				new Vector3(-side, head, 0),
				new Vector3(0, head, -side),
				new Vector3(side, head, -side),
				new Vector3(-side, head, side),
				new Vector3(0, 0.2f, 0),
				new Vector3(0, 0.2f + (head - 0.2f) / 2.0f, 0),
				new Vector3(0, head, 0),
				new Vector3(0, head + (feet - head) / 2.0f, 0),
				new Vector3(0, feet, 0)
			};

			for(int i = 0; i < points.Length; ++i) {
				if(!TestWallVisionRay(position + points[i], camPos)) rays += 1;
				if((float)rays / 13 >= C_WALL_VISION_THRESHOLD) break;
			}

			bool bShow = ((float)rays / 13 <= C_WALL_VISION_THRESHOLD);
			
			if(m_highlightObject.isConstantly != bShow) {
				Color c = Consts.HC_PLAYER;
				// Alpha is visibility × 0.2, kept between 0.05 and the color's own alpha; it is
				// reapplied only when the show state flips.
				c.a = Mathf.Clamp(WeatherManager.visibility * 0.2f, 0.05f, c.a);
				
				m_highlightObject.ConstantHighlight(bShow, c);
			}
		}

		private void UpdateFogOfWar()
		{
			m_pFogOfWar.viewDistance = visionDistance;
			m_pFogOfWar.viewAngle = visionAngle;
			// In a vehicle, the near view radius grows by 3.
			m_pFogOfWar.nearViewRadius = isInVehicle ? visionNearRadius + 3.0f : visionNearRadius;
		}

		/// <summary>
		/// Starts a ChangeWeapon state, drops signals and ownership from the old weapon and takes
		/// them on the new one. An unequipped slot counts as none, and choosing the active slot
		/// again toggles to unarmed. The switch sound depends on the weapon class: 3, 2 and 0 pick
		/// their own sounds and others pick the generic one.
		/// </summary>
		private void ActivateWeapon(InventorySlot weapon)
		{
			actionTypeInternal = ActionType.ChangeWeapon;
			m_pLastActionTime = Time.time;

			if(weapon != null && !weapon.isEquiped) weapon = null;
			if(activeWeapon != null && activeWeapon.weapon != null) {
				activeWeapon.weapon.DisconnectSignal(WeaponItem.ON_RELOADED, this);
				activeWeapon.weapon.DisconnectSignal(WeaponItem.ON_START_RELOAD, this);
				activeWeapon.weapon.Reset();
				activeWeapon.weapon.owner = null;
			}
			activeWeapon = (activeWeapon == weapon) ? null : weapon;
			if(activeWeapon != null && activeWeapon.weapon != null) {
				activeWeapon.weapon.owner = this;
				activeWeapon.weapon.ConnectSignal(WeaponItem.ON_RELOADED, this, OnWeaponReloaded);
				activeWeapon.weapon.ConnectSignal(WeaponItem.ON_START_RELOAD, this, OnWeaponStartReload);

				switch(activeWeapon.weapon.weaponClass)
				{
				case 3:
					if(m_pSwitchWeaponMelee != null)
						AudioManager.PlayEffect(m_pSwitchWeaponMelee);
					break;
					
				case 2:
					if(m_pSwitchWeaponTech != null)
						AudioManager.PlayEffect(m_pSwitchWeaponTech);
					break;
					
				case 0:
					if(m_pSwitchWeaponFirearm != null)
						AudioManager.PlayEffect(m_pSwitchWeaponFirearm);
					break;

				default:
					if(m_pSwitchWeapon != null)
						AudioManager.PlayEffect(m_pSwitchWeapon);
					break;
				}
			}
		}

		/// <summary>
		/// An unequipped slot is treated as null.
		/// </summary>
		private void ActivateItemImmediately(InventorySlot item)
		{
			if(item != null && !item.isEquiped) item = null;
			activeItem = item;
		}

		/// <summary>
		/// Like ActivateWeapon but with no action state, no toggle and no sound; used for load,
		/// removal, death and re-equip.
		/// </summary>
		private void ActivateWeaponImmediately(InventorySlot weapon)
		{
			FinishAction();

			if(weapon != null && !weapon.isEquiped) weapon = null;
			if(activeWeapon != null && activeWeapon.weapon != null) {
				activeWeapon.weapon.DisconnectSignal(WeaponItem.ON_RELOADED, this);
				activeWeapon.weapon.DisconnectSignal(WeaponItem.ON_START_RELOAD, this);
				activeWeapon.weapon.Reset();
				activeWeapon.weapon.owner = null;
			}
			activeWeapon = weapon;
			if(activeWeapon != null && activeWeapon.weapon != null) {
				activeWeapon.weapon.owner = this;
				activeWeapon.weapon.ConnectSignal(WeaponItem.ON_RELOADED, this, OnWeaponReloaded);
				activeWeapon.weapon.ConnectSignal(WeaponItem.ON_START_RELOAD, this, OnWeaponStartReload);
			}
		}

		/// <summary>
		/// Only the active weapon's item is visible, and nothing is while the player is hidden or
		/// inside an entity; the flashlight follows the player's visibility.
		/// </summary>
		protected virtual void UpdateSlotsVisibility()
		{
			bool visible = !isInEntity && this.visible;

			bool showWeapon = visible && activeWeapon != null;

			if(weapon1Slot.isEquiped) weapon1Slot.item.visible = showWeapon && activeWeapon == weapon1Slot;
			if(weapon2Slot.isEquiped) weapon2Slot.item.visible = showWeapon && activeWeapon == weapon2Slot;
			if(m_pFlashlight != null) m_pFlashlight.flashlight.visible = visible;
		}

		/// <summary>
		/// Clears movement, stance and fire latch and faces the transform's forward; the entity
		/// path calls it each frame.
		/// </summary>
		protected void ResetControl()
		{
			m_pFaceDirection = m_pTransform.forward;
			m_pFacingForward = m_pFaceDirection.normalized;
			m_pFacingRight = (Consts.Q_RIGHT * m_pFacingForward).normalized;
			m_pMoveDirection = Vector3.zero;
			m_pLastStepLeg = -1;
			m_pControlled = false;
			m_pCrouching = false;
			m_pRunning = false;
			m_pHearing = false;
			m_pMovementType = MovementType.Idle;
			m_pBodyDirection = m_pMoveDirection;
			m_pDirectionType = DirectionType.No;
			m_pCanFire = false;
		}

		protected void UpdateControl()
		{
			float axisX = 0;
			float axisY = 0;
			if(SceneUIManager.state != UIState.FullScreenMenu) {
				axisX = Control.moveRight;
				axisY = -Control.moveForward;
			}

			// The face turns to the cursor only when the cursor is more than 0.3 away on the
			// ground, so the player doesn't spin when the cursor is on top of it.
			Vector3 dir = (m_pCursorWorldPos - position).normalized;
			dir.y = 0;
			if(Vector3.Distance(new Vector3(m_pCursorWorldPos.x, 0, m_pCursorWorldPos.z), new Vector3(position.x, 0, position.z)) > 0.3f) {
				m_pFaceDirection = dir;
			}
			else {
				m_pFaceDirection = m_pTransform.forward;
			}

			m_pFacingForward = m_pFaceDirection.normalized;
			m_pFacingRight = (Consts.Q_RIGHT * m_pFacingForward).normalized;

			m_pMoveDirection = (axisX * m_pScreenMovementRight + axisY * m_pScreenMovementForward).normalized;
			m_pControlled = Mathf.Abs(m_pMoveDirection.sqrMagnitude) > C_WEIGHT_LERP_MIN;

			if(SceneUIManager.state != UIState.FullScreenMenu) {
				// Crouch toggles on its key; the run key inverts the run default while held;
				// crouching always cancels running. Example: with run enabled and the run key
				// held, the player walks.
				m_pCrouching = Control.crouch ? !m_pCrouching : m_pCrouching;
				m_pRunEnabled = Control.runToggle ? !m_pRunEnabled : m_pRunEnabled;
				m_pRunning = ((Control.run ? !m_pRunEnabled : m_pRunEnabled) && !m_pCrouching);
				m_pHearing = Control.hearing && !isInVehicle;
			}

			//------------------------- определение внешних настроек движения

			DirectionType directionType = DirectionType.No;

			float forwardDot = Vector3.Dot(m_pFacingForward, m_pMoveDirection);
			float backwardDot = Vector3.Dot(-m_pFacingForward, m_pMoveDirection);
			float rightDot = Vector3.Dot(m_pFacingRight, m_pMoveDirection);
			float leftDot = Vector3.Dot(-m_pFacingRight, m_pMoveDirection);

			// Picks the direction whose dot product is largest; a 0.015 margin lets Up or Down
			// hold its place against a nearly equal side, so diagonal movement doesn't flicker.
			if(
				(forwardDot > backwardDot) &&
				(forwardDot > rightDot || (m_pDirectionType == DirectionType.Up && forwardDot > rightDot - 0.015f)) &&
				(forwardDot > leftDot || (m_pDirectionType == DirectionType.Up && forwardDot > leftDot - 0.015f))
			) {
				directionType = DirectionType.Up;
				m_pBodyDirection = m_pMoveDirection;
			}
			else if(
				(backwardDot > forwardDot) &&
				(backwardDot > rightDot || (m_pDirectionType == DirectionType.Down && backwardDot > rightDot - 0.015f)) &&
				(backwardDot > leftDot || (m_pDirectionType == DirectionType.Down && backwardDot > leftDot - 0.015f))
			) {
				directionType = DirectionType.Down;
				m_pBodyDirection = -m_pMoveDirection;
			}
			else if(rightDot > forwardDot && rightDot > backwardDot && rightDot > leftDot) {
				directionType = DirectionType.Right;
				m_pBodyDirection = Consts.Q_LEFT * m_pMoveDirection;
			}
			else if(leftDot > forwardDot && leftDot > backwardDot && leftDot > rightDot) {
				directionType = DirectionType.Left;
				m_pBodyDirection = Consts.Q_RIGHT * m_pMoveDirection;
			}
			else if(Mathf.Abs(Vector3.Angle(m_pBodyDirection, m_pFaceDirection)) > C_MAX_UPPER_BODY_ANGLE) {
				m_pBodyDirection = m_pFaceDirection;
			}

			UpdateAction();

			// Attack, throw, reload, placement, hearing and overload all cancel running for this
			// frame.
			m_pRunning &= !isInAttack && !isInThrow && !isInReload && !isInUseItem && !isHearing && !isOverload;

			MovementType prevType = m_pMovementType;

			if(m_pRunning) {
				m_pMovementType = MovementType.Run;
			}
			else if(m_pCrouching) {
				m_pMovementType = MovementType.Crouch;
			}
			else if(m_pControlled) {
				m_pMovementType = MovementType.Walk;
			}
			else {
				m_pMovementType = MovementType.Idle;
			}

			// A direction is reported only at half the crouch speed or more, so slight drift plays
			// no directional animation.
			if(m_pSpeed >= chrInfo.crouchSpeed / 2.0f) {
				m_pDirectionType = directionType;
			}
			else {
				m_pDirectionType = DirectionType.No;
			}

			// The band is chosen by measured speed, and noise scales within it. Example: with a
			// walk speed of 2 and a run speed of 4, a speed of 3 is in the run band and gives 0.75
			// × moveNoise.z.
			float noise = 0;
			if(m_pSpeed >= chrInfo.walkSpeed + 0.01f)
				noise = m_pSpeed / chrInfo.runSpeed * moveNoise.z;
			else if(m_pSpeed >= chrInfo.crouchSpeed + 0.01f)
				noise = m_pSpeed / chrInfo.walkSpeed * moveNoise.y;
			else
				noise = m_pSpeed / chrInfo.crouchSpeed * moveNoise.x;

			if(isInBuilding) {
				noise *= Tools.CalcAverageBuildingMoveNoise(activedFloors);
			}

			// Noise eases toward the target, then snaps to 0 below 0.01 and to the maximum within
			// 0.01 of it.
			m_pNoise = Mathf.Lerp(m_pNoise, noise, CoreManager.deltaTime * C_NOISE_SPEED);

			if(m_pNoise < 0.01f) {
				m_pNoise = 0;
			}
			else if(m_pNoise > moveNoise.z - 0.01f) {
				m_pNoise = moveNoise.z;
			}

			// The crouch bounds collider is swapped in only when the movement type changes.
			if(prevType != m_pMovementType) {
				SetBoundsCollider(m_pMovementType == MovementType.Crouch ? m_boundsCrouchCollider : m_boundsCollider);
			}

			if(m_pAimTarget != null) {
				m_pAimTarget.Highlight();
			}

			UpdateAnimation();
		}

		protected void UpdateEntityControl()
		{
			ResetControl();

			switch(m_pParentEntity.type)
			{
			case EntityData.TYPE_VEHICLE:
				UpdateVehicleControl();
				break;

			default:
				{
					Vector3 dir = (m_pCursorWorldPos - position).normalized;
					dir.y = 0;
					if(Vector3.Distance(new Vector3(m_pCursorWorldPos.x, 0, m_pCursorWorldPos.z), new Vector3(position.x, 0, position.z)) > 0.3f) {
						m_pFaceDirection = dir;
					}
					else {
						m_pFaceDirection = m_pTransform.forward;
					}

					m_pFacingForward = m_pFaceDirection.normalized;
					m_pFacingRight = (Consts.Q_RIGHT * m_pFacingForward).normalized;

					DoEntityAction();
				}
				break;
			}
		}

		protected void UpdateVehicleControl()
		{
			float axisX = Control.vehicleRight;
			float axisY = -Control.vehicleForward;

			// Face and body follow the vehicle, and the player itself doesn't move.
			m_pFaceDirection = m_pBodyDirection = m_pVehicle.transform.forward;
			m_pMoveDirection = Vector3.zero;

			Vector3 vehicleDir = new Vector3(axisX, 0, axisY);
			MovementData moveData = new MovementData();
			moveData.movementDirection = vehicleDir;
			m_pVehicle.UpdateControl(moveData);

			DoVehicleAction();
		}

		/// <summary>
		/// Eases face and body toward their targets. Legs get the body yaw, with the twist capped
		/// at ±45; the upper body is rolled back by the same angle. Example: face at 0 and body at
		/// 60 gives a twist of 45 and a roll of -45.
		/// </summary>
		private void UpdateBody()
		{
			if(m_pFaceDirection != Vector3.zero) {
				m_pRealFaceDirection = Vector3.Slerp(m_pRealFaceDirection, m_pFaceDirection, CoreManager.deltaTime * C_ROTATION_SPEED).normalized;
			}

			if(m_pBodyDirection != Vector3.zero) {
				m_pRealBodyDirection = Vector3.Slerp(m_pRealBodyDirection, m_pBodyDirection, CoreManager.deltaTime * C_ROTATION_SPEED).normalized;
			}

			m_pRealFaceForward = m_pRealFaceDirection;
			m_pRealFaceRight = Consts.Q_RIGHT * m_pRealFaceForward;

			if(!isInEntity) {
				if(m_body == null || m_upperBody == null)
					return;
				
				float angleDelta = Mathf.DeltaAngle(
					Tools.HorizontalAngle(m_pRealFaceDirection), Tools.HorizontalAngle(m_pRealBodyDirection)
				);
				angleDelta = Tools.ClampAngle(angleDelta, -C_MAX_UPPER_BODY_ANGLE, C_MAX_UPPER_BODY_ANGLE);
				
				Quaternion deltaRotation = Quaternion.Euler(0, angleDelta, 0);
				Vector3 upperBodyEuler = m_upperBody.localRotation.eulerAngles;
				m_body.rotation = (deltaRotation * Quaternion.Euler(0, Tools.HorizontalAngle(m_pRealFaceDirection), 0));
				m_upperBody.localRotation = Quaternion.Euler(upperBodyEuler.x, upperBodyEuler.y, -angleDelta);
			}
			else {
				// Inside an entity the player is pinned to its center with no body twist.
				position = m_pParentEntity.center;
				m_body.localRotation = Quaternion.identity;
			}
		}

		private void UpdateGadgets()
		{
			if(m_pFlashlight != null && m_pFlashlight.isEquiped) {
				// The aim distance is the cursor distance kept within 1 to 8; a cursor 12 units
				// away aims the beam 8 units ahead.
				float viewRange = Mathf.Clamp(Vector3.Distance(position, m_pCursorWorldPos), C_FLASHLIGHT_VIEW_RANGE.x, C_FLASHLIGHT_VIEW_RANGE.y);
				Vector3 lookPoint = position + m_pRealFaceForward * viewRange;
				m_flashligthPivot.transform.rotation = Quaternion.LookRotation(lookPoint -
					m_flashligthPivot.transform.position, Vector3.up
				);
			}
		}

		private void UpdateMove()
		{
			if(isInEntity) return;

			//---------------------------- определение скорости
			m_pVelocity = (m_pTransform.position - m_pLastPosition) / Time.fixedDeltaTime;
			m_pLocalVelocity = m_pTransform.InverseTransformDirection(m_pVelocity);
			m_pLocalVelocity.y = 0;

			m_pSpeed = m_pLocalVelocity.magnitude;

			m_pLastPosition = m_pTransform.position;

			Vector3 movementDirection = Vector3.zero;
			if(m_pControlled && m_pMoveDirection != Vector3.zero) {
				movementDirection = m_pMoveDirection;
			}

			// Speed is a blend weighted by the animation layers, so the change in pace follows
			// their lerp.
			float speed = m_pRunWeight * chrInfo.runSpeed + m_pWalkWeight * chrInfo.walkSpeed + m_pCrouchWeight * chrInfo.crouchSpeed;

			Vector3 move = movementDirection.normalized * CoreManager.fixedDeltaTime * speed;
			// Gravity is added as one step's worth of displacement, not as accumulated velocity;
			// with a step of 0.02 that is about 0.196 units down.
			move += Physics.gravity * CoreManager.fixedDeltaTime;

			m_pCharacterController.Move(move);
		}

		private void UpdateAnimation()
		{
			//---run---
			m_pRunWeight = Mathf.Lerp(m_pRunWeight, Mathf.InverseLerp(0, 1, m_pMovementType == MovementType.Run && m_pSpeed > 0 ? 1 : 0), CoreManager.deltaTime * C_WEIGHT_RUN_LERP_SPEED);
			if(m_pRunWeight < C_WEIGHT_LERP_MIN) {
				m_pRunWeight = 0;
			}
			else if(m_pRunWeight > C_WEIGHT_LERP_MAX) {
				m_pRunWeight = 1;
			}

			//---crouch---
			m_pCrouchWeight = Mathf.Lerp(m_pCrouchWeight, Mathf.InverseLerp(0, 1, m_pMovementType == MovementType.Crouch ? 1 : 0), CoreManager.deltaTime * C_WEIGHT_CROUCH_LERP_SPEED);
			if(m_pCrouchWeight < C_WEIGHT_LERP_MIN) {
				m_pCrouchWeight = 0;
			}
			else if(m_pCrouchWeight > C_WEIGHT_LERP_MAX) {
				m_pCrouchWeight = 1;
			}

			//---walk---
			m_pWalkWeight = Mathf.Clamp01(1.0f - m_pRunWeight - m_pCrouchWeight);
			
			if(m_animator != null) {
				m_animator.SetFloat(AP_SPEED, m_pSpeed);
				m_animator.SetInteger(AP_DIRECTION, (int)m_pDirectionType);
				int weaponType = GetActiveWeaponType();
				// Throwables use the type 1 pose in the animator.
				if(weaponType == 6) weaponType = 1;
				m_animator.SetInteger(AP_WEAPON, weaponType);
	
				m_animator.SetLayerWeight(AL_WALK, m_pWalkWeight);
				m_animator.SetLayerWeight(AL_RUN, m_pRunWeight);
				m_animator.SetLayerWeight(AL_CROUCH, m_pCrouchWeight);
				m_animator.SetLayerWeight(AL_ATTACK, 1.0f);
			}
		}

		/// <summary>
		/// On frames that CoreManager.FrameIsUpdatable(2) admits, drops a use target more than 1.5
		/// away, measured from its collider bounds when it has a collider.
		/// </summary>
		protected void FrameReset()
		{
			if(CoreManager.FrameIsUpdatable(2)) {
				if(m_pUseTarget != null) {
					if(m_pUseTarget.collider != null) {
						if(Vector3.Distance(m_pUseTarget.collider.ClosestPointOnBounds(center), center) > C_MAX_USE_TARGET_DISTANCE) {
							FinishUse();
						}
					}
					else if(Vector3.Distance(m_pUseTarget.center, center) > C_MAX_USE_TARGET_DISTANCE) {
						FinishUse();
					}
				}

				CheckNotRegularSituations();
			}
		}

		/// <summary>
		/// Idle with no attack but a non-idle attack layer means an animation event was missed, so
		/// the layer is forced back to idle.
		/// </summary>
		private void CheckNotRegularSituations()
		{
			if(actionTypeInternal == ActionType.Idle && m_pAttackType == AttackType.No) {
				if(!m_animator.GetCurrentAnimatorStateInfo(AL_ATTACK).IsTag(AT_IDLE)) {
					Log.Warning("Not Regular situation: Player control reseted!");
					m_animator.Play(AT_IDLE, AL_ATTACK);
				}
			}
		}

		public void UpdateSignal()
		{
			EmitSignal(ON_UPDATE);
		}

		public void UnmanageTransparentTriggers()
		{
			for(int i = m_pTransparentTriggers.Count - 1; i >= 0; --i) {
				m_pTransparentTriggers[i].Activate(ActivationType.Deactivation);
				ReleaseLink(m_pTransparentTriggers[i]);
			}

			m_pTransparentTriggers.Clear();
		}

		public void UnmanageTransparentTrigger(TransparentTrigger trigger)
		{
			for(int i = 0; i < m_pTransparentTriggers.Count; ++i) {
				if(m_pTransparentTriggers[i] == trigger) {
					trigger.Activate(ActivationType.Deactivation);
					ReleaseLink(trigger);
					break;
				}
			}
		}

		public void ManageTransparentTrigger(TransparentTrigger trigger)
		{
			for(int i = 0; i < m_pTransparentTriggers.Count; ++i) {
				if(m_pTransparentTriggers[i] == trigger) {
					return;
				}
			}

			Tools.CreateLink(this, trigger);
			trigger.Activate(ActivationType.Activation);
			m_pTransparentTriggers.Add(trigger);
		}

		/// <summary>
		/// Only controlled, living movement makes footsteps; the last argument is true when the leg
		/// differs from the last one.
		/// </summary>
		public override void OnFootStep(int leg)
		{
			if(!isMoving || !m_pControlled || isDead) return;

			FootStepManager.FootStep(this, leg, !isInBuilding, m_pLastStepLeg != leg);

			m_pLastStepLeg = leg;
		}

		public override void OnCreateLink(ILinkable another)
		{
			base.OnCreateLink(another);
		}

		/// <summary>
		/// Clears every reference to a destroyed link so that no target points at a dead object,
		/// and removes it from the transparent trigger list.
		/// </summary>
		public override void OnDestroyLinks(List<ILinkable> links)
		{
			base.OnDestroyLinks(links);

			for(int i = 0; i < links.Count; ++i) {
				ILinkable link = links[i];
				if(link == m_pUseTarget) {
					m_pUseTargetTime = 0;
					m_pUseTarget = null;
					m_pUseTargetLong = null;
					EmitSignal(ON_CHANGE_USE_TARGET, null, false);
				}

				if(link == m_pUseTargetLong) {
					m_pUseTargetLong = null;
				}

				if(link == m_pAimTarget) {
					m_pAimTarget = null;
					EmitSignal(ON_CHANGE_AIM_TARGET, null);
				}

				for(int j = m_pTransparentTriggers.Count - 1; j >= 0; j--) {
					if(link == m_pTransparentTriggers[j]) {
						m_pTransparentTriggers.RemoveAt(j);
					}
				}
			}
		}

		public List<CraftingRecipe> GetCraftingRecipes()
		{
			return playerData.GetCraftingRecipes();
		}

		public bool GetCraftingData(CraftingRecipe recipe, out CraftingData data)
		{
			return playerData.GetCraftingData(recipe, out data);
		}

		private bool isInAction
		{
			get {
				return actionTypeInternal != ActionType.Idle;
			}
		}

		private bool isInAttack
		{
			get {
				return actionTypeInternal == ActionType.Attack;
			}
		}

		private bool isInReload
		{
			get {
				return actionTypeInternal == ActionType.Reload;
			}
		}

		private bool isInUseItem
		{
			get {
				return actionTypeInternal == ActionType.UseItem;
			}
		}

		private bool isInThrow
		{
			get {
				return actionTypeInternal == ActionType.Throw;
			}
		}

		private bool isAttack
		{
			get {
				return m_pAttackType != AttackType.No;
			}
		}

		/// <summary>
		/// Every state change goes through this setter, which emits ON_CHANGE_ACTION_TYPE only when
		/// the value really changes.
		/// </summary>
		private ActionType actionTypeInternal
		{
			get {
				return m_pAction;
			}

			set {
				ActionType prevType = actionTypeInternal;
				m_pAction = value;
				if(prevType != m_pAction) {
					EmitSignal(ON_CHANGE_ACTION_TYPE, m_pAction, prevType);
				}
			}
		}

		/// <summary>
		/// Only Reload reports progress, taken from the weapon; every other state reads 0.
		/// </summary>
		public float actionProgress
		{
			get {
				switch(actionTypeInternal) {
				case ActionType.Reload:
					WeaponItem pWeapon = activeWeapon == null ? null : activeWeapon.weapon;
					if(pWeapon != null) {
						return pWeapon.actionProgress;
					}
					
					break;
				}
				
				return 0.0f;
			}
		}

		public override int type { get { return DataType.Player; } }

		public PlayerData playerData { get { return entityData as PlayerData; } }
		public PlayerInfo playerInfo { get { return playerData.playerInfo; } }
		public float noiseDistance { get { return m_pNoise; } }
		public override int carriedWeight { get { return playerData.weight; } }
		public int maxCarriedWeight { get { return playerData.carriedWeight; } }
		public ActionType actionType { get { return actionTypeInternal; } }
		public override bool isHidden { get { return isInEntity; } }
		public override float hiddenLevel { get { return isHidden ? 1.0f : 0.0f; } }
		public Quaternion screenMovementSpace { get { return m_pScreenMovementSpace; } }
		public Vector3 screenMovementForward { get { return m_pScreenMovementForward; } }
		public Vector3 screenMovementRight { get { return m_pScreenMovementRight; } }
		public float temperatureMultiplier { get { return playerData.temperatureMultiplier; } }

		public bool isInEntity { get { return m_pParentEntity != null; } }
		public bool isInVehicle { get { return m_pVehicle != null; } }
		public bool isHearing { get { return m_pHearing; } }
		public bool isControlled { get { return m_pControlled; } }
		/// <summary>
		/// Movement counts only while the player is giving input, not when something else moves it.
		/// </summary>
		public override bool isMoving { get { return isControlled && base.isMoving; } }

		public Vehicle parentVehicle { get { return m_pVehicle; } }
		public Entity parentEntity { get { return m_pParentEntity; } }

		public BaseObject aimTarget { get { return m_pAimTarget; } }
		public BaseObject useTarget { get { return m_pUseTarget; } }
		/// <summary>
		/// True only after a completed long use, which keeps both references set.
		/// </summary>
		public bool isUseTargetLong { get { return m_pUseTarget != null && m_pUseTargetLong != null; } }
		public bool isInAlternativeAction { get { return m_pUseTargetAlternativeUse || m_pFlashlightAlternativeUse; } }
		/// <summary>
		/// Example: 0.5 seconds into a hold gives 0.5; the value is capped at 1.
		/// </summary>
		public float alternativeActionProgress {
			get {
				if(m_pUseTargetAlternativeUse) {
					return Mathf.Clamp01((CoreManager.time - m_pUseTargetTime) / C_IN_ATTACK_TIME);
				}
				else if(m_pFlashlightAlternativeUse) {
					return Mathf.Clamp01((CoreManager.time - m_pFlashlightTime) / C_IN_ATTACK_TIME);
				}
				return 0.0f;
			}
		}
		public bool weaponInAction {
			get {
				WeaponItem pWeapon = activeWeapon == null ? null : activeWeapon.weapon;
				if(pWeapon != null) {
					return pWeapon.isInAction;
				}
				return false;
			}
		}
		
		public bool isReloading {
			get {
				WeaponItem pWeapon = activeWeapon == null ? null : activeWeapon.weapon;
				if(pWeapon != null) {
					return pWeapon.isReloading;
				}
				return false;
			}
		}
		public float weaponActionProgress {
			get {
				WeaponItem pWeapon = activeWeapon == null ? null : activeWeapon.weapon;
				if(pWeapon != null) {
					return pWeapon.actionProgress;
				}
				return 0.0f;
			}
		}
		public bool isOverload { get { return inventory.isOverload; } }
		public byte picklockSkill { get { return playerData.picklock; } }
		public byte craftingSkill { get { return playerData.crafting; } }
		
		//--------<slots>--------
		public InventorySlot activeWeapon {
			// Stored on PlayerData; the setter is private, so changes go through the Activate
			// methods.
			get { return playerData.activeWeapon; }
			private set { playerData.activeWeapon = value; }
		}

		public InventorySlot weapon1Slot { get { return playerData.weapon1Slot; } }
		public InventorySlot weapon2Slot { get { return playerData.weapon2Slot; } }
		public InventorySlot armorBodySlot { get { return playerData.armorBodySlot; } }
		public InventorySlot armorHeadSlot { get { return playerData.armorHeadSlot; } }
		public InventorySlot gadget1Slot { get { return playerData.gadget1Slot; } }
		public InventorySlot gadget2Slot { get { return playerData.gadget2Slot; } }
		public InventorySlot gadget3Slot { get { return playerData.gadget3Slot; } }
		public InventorySlot bag1Slot { get { return playerData.bag1Slot; } }
		public InventorySlot bag2Slot { get { return playerData.bag2Slot; } }
		public InventorySlot bag3Slot { get { return playerData.bag3Slot; } }
		public InventorySlot activeItem {
			get { return playerData.activeItem; }
			private set { playerData.activeItem = value; }
		}

		public InventorySlot item1Slot { get { return playerData.item1Slot; } }
		public InventorySlot item2Slot { get { return playerData.item2Slot; } }
		public InventorySlot flashlight { get { return m_pFlashlight; } }
		//--------</slots>--------

		public static Player instance { get { return s_instance; } }

		/// <summary>
		/// Explicit interface member exposing the building flag to the noise system.
		/// </summary>
		bool INoiseSource.isInBuilding { get { return isInBuilding; } }
	}
}
