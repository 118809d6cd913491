/*
 * Holds the game's shared tuning values, names, tags, colors and physics layer masks in one static
 * class that other code reads directly. Plain numbers and strings are compile-time constants.
 * Colors, vectors, quaternions, lists and layer values are static fields, because C# cannot
 * declare those types const. Layer indices are looked up from Unity layer names once, when the
 * class is first touched, and each mask is then built by OR-ing shifted copies of the layer fields
 * declared above it. The static fields are writable, so a change made at runtime is seen by every
 * reader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using alrato;

namespace alrato
{
	public static class Consts
	{
		public const float   C_EPSILON = 0.001f;
		/// <summary>
		/// A plain string key that is compared by exact text wherever it is looked up.
		/// </summary>
		public const string	 P_DISABLE_DESPAWN_EVENT	= "disable_despawn_event";
		
		// ---------------------------------------------------------------------
		// Characters
		// ---------------------------------------------------------------------		
		public const float   C_AIM_HEIGHT_DIFF	= 3.0f;	// entity/target height difference
		public const float   C_MAX_USE_TARGET_DISTANCE	= 3.0f;
		public const float   C_MAX_USE_TARGET_HEIGHT	= 1.0f;
		public const float   C_MAX_USE_TARGET_ANGLE		= 20.0f;

		public const int	C_ATTEMPT_TO_DROP_ITEM	= 3;
		public const int	C_INVENTORY_ITEM_CAPACITY	= 1;
		
		public const float	C_MAX_NOISE_DISTANCE				= 50;
		public const float	C_MAX_NOISE_DISTANCE_VERTICAL	= 2.5f;
		
		public const float	C_DEFAULT_HEALTH				= 1.0f;
		/// <summary>
		/// Both health defaults are 1.0, so the default health starts at the default maximum.
		/// </summary>
		public const float	C_DEFAULT_MAX_HEALTH			= 1.0f;
	
		public const float	C_REPATH_RATE					= 0.25f;
		public const float	C_AI_MAX_ACTIVE_DISTANCE		= 40.0f;
						
		// ---------------------------------------------------------------------
		// Time - Seconds
		// ---------------------------------------------------------------------
		public const float   C_LOADSCENE_FADE_TIME				= 0.25f;
		/// <summary>
		/// These fade and wait values are in seconds, per the section header. For example, the die
		/// fade of 5.0 lasts twenty times as long as the 0.25 scene-load fade.
		/// </summary>
		public const float   C_RESTING_FADE_TIME				= 1.0f;
		public const float   C_DIE_FADE_TIME					= 5.0f;
		public const float   C_TELEPORTATION_FADE_TIME			= 0.25f;
		public const float   C_ALTERNATIVE_ACTION_TIME			= 1.0f;	// delay between one inventory item and second.
		public const float	 C_PLAYER_DIE_WAIT_TIME				= 1f;
		public const float	 C_CRITICAL_HEALTH_LEVEL			= 5.0f;
		public const float	 C_MAX_RESTING_HEALTH_LOSS			= 0.5f;	// 50% maximum health can be lost
		public const float	 C_RESTING_TIME_FACTOR				= 2.0f;	// each hour of resting will take 2 hours of game time

		/// <summary>
		/// C_FRAME_1 to C_FRAME_8 are the byte values 1 through 8. C_MAX_THRESHOLD_FRAMES equals
		/// the last of them.
		/// </summary>
		public const byte	 C_MAX_THRESHOLD_FRAMES = 8;
		public const byte	 C_FRAME_1	= 1;
		public const byte	 C_FRAME_2	= 2;
		public const byte	 C_FRAME_3	= 3;
		public const byte	 C_FRAME_4	= 4;
		public const byte	 C_FRAME_5	= 5;
		public const byte	 C_FRAME_6	= 6;
		public const byte	 C_FRAME_7	= 7;
		public const byte	 C_FRAME_8	= 8;

		// ---------------------------------------------------------------------
		// Log Jam
		// ---------------------------------------------------------------------
		public const int LOG_LEVEL_INFO = 0;
		/// <summary>
		/// The levels are 0, 4 and 9, not consecutive. Any numeric comparison sorts info below
		/// warning below error, and a value such as 5 falls between warning and error.
		/// </summary>
		public const int LOG_LEVEL_WARNING = 4;
		public const int LOG_LEVEL_ERROR = 9;
		
		// ---------------------------------------------------------------------
		// Sounds
		// ---------------------------------------------------------------------
		public const float	C_FOOT_STEP_AUDIBLE_DISTANCE	= 10.0f;
		public const float	C_VOLUME_FACTOR_WEAPON	= 1.0f;
		/// <summary>
		/// Equal to the audible distance above: both are 10.
		/// </summary>
		public const float	C_MAX_FOOT_STEP_SOUND_DISTANCE	= 10;		
		public const float	C_MAX_SNOW_DUST_DISTANCE		= 10.0f;
		public const float	C_SNOW_QUALITY		= 0.16666667f;			// 6 sounds per 100% snow.
		public const float	C_SNOW_DUST_QUALITY	= 0.16666667f;				// 6 sounds per 100% snow.
		
		// ---------------------------------------------------------------------
		// Dispersion
		// ---------------------------------------------------------------------
		public const float	C_TEST_ACCURACY_DISTANCE	= 5.0f;
		
		// ---------------------------------------------------------------------
		// Temperature
		// ---------------------------------------------------------------------
		public static Vector2	C_TEMPERATURE_RANGE	= new Vector2(-20.0f, 20.0f);
		public const float  C_MAX_TEMPERATURE_BONUS_RADIUS = 5.0f;
		public const float  C_MAX_TEMPERATURE_BONUS_HEIGHT_LIMIT = 2.0f;	// temperature bonus can be applied for any 2-meter height difference in both directions.
		
		// DayTime coeffs:
		public const int C_MINUTES_IN_HOUR = 60;
		public const int C_HOUR_IN_DAY = 24;
		public const int C_DAY_IN_MONTH = 30;
		public const int C_MONTH_IN_YEAR = 12;
		
		// RealTime coeffs:
		public const int C_SECONDS_IN_MINUTE = C_MINUTES_IN_HOUR;
		/// <summary>
		/// C_SECONDS_IN_MINUTE reuses the value 60, so an hour is 60 * 60 = 3600 seconds and a day
		/// is 86,400. A 30-day month is 2,592,000 seconds, and a 12-month year is 31,104,000, which
		/// is a 360-day year. That stays well under int's 2,147,483,647. C# checks const arithmetic
		/// at compile time, so raising a factor until it overflows gives a build error, not a
		/// wrapped value.
		/// </summary>
		public const int C_SECONDS_IN_YEAR = C_SECONDS_IN_MINUTE * C_MINUTES_IN_HOUR * C_HOUR_IN_DAY * C_DAY_IN_MONTH * C_MONTH_IN_YEAR;
		public const int C_SECONDS_IN_MONTH = C_SECONDS_IN_MINUTE * C_MINUTES_IN_HOUR * C_HOUR_IN_DAY * C_DAY_IN_MONTH;
		public const int C_SECONDS_IN_DAY = C_SECONDS_IN_MINUTE * C_MINUTES_IN_HOUR * C_HOUR_IN_DAY;
		public const int C_SECONDS_IN_HOUR = C_SECONDS_IN_MINUTE * C_MINUTES_IN_HOUR;
		
		// ---------------------------------------------------------------------
		// Core
		// ---------------------------------------------------------------------
		public const string N_GAME	= "_Game";
		public const string N_WEATHER = "_Weather";
		public const string N_SCENE = "_Scene";
		public const string N_CAMERA	= "_Camera";
	
		// ---------------------------------------------------------------------
		// Tags
		// ---------------------------------------------------------------------		
		public const string T_PLAYER 			= "Player";
		/// <summary>
		/// Tags are matched as exact strings, so each value must match a tag defined in the Unity
		/// project. MainCamera is Unity's built-in camera tag.
		/// </summary>
		public const string T_GAME				= "Game";			// _Game
		public const string T_SCENE				= "Scene";			// _Scene
		public const string T_WEATHER			= "Weather";		// _Weather
		public const string T_CAMERA			= "MainCamera";		// _Camera
		public const string T_POOL			= "Pool";				// _Pool
		public const string T_SPAWN_PLAYER		= "Spawn_Player";
		public const string T_TERRAIN_MANAGER 	= "TerrainManager";
		public const string T_TERRAIN			= "Terrain";
		public const string T_SNOW_DUST_AREA	= "SnowDustArea";
		public const string T_BUILDING_FLOOR	= "BuildingFloor";
		
		// ---------------------------------------------------------------------
		// Scenes
		// ---------------------------------------------------------------------
		public const string S_PRE_LOAD			= "pre_load";
		public const string S_MAIN				= "main";
		
		// ---------------------------------------------------------------------
		// Interface Layers
		// ---------------------------------------------------------------------		
		public const byte IL_0 = 0;
		public const byte IL_1 = 1;
		public const byte IL_2 = 2;
		public const byte IL_3 = 3;

		public const int FLOOR_NONE = -1;
		public const int FLOOR_0	= 0;
		public const int FLOOR_1	= 1;
		public const int FLOOR_2	= 2;

		// ---------------------------------------------------------------------
		// Prefabs
		// ---------------------------------------------------------------------
		public const string P_GAME		= "core/" + N_GAME;
		/// <summary>
		/// Concatenated at compile time, for example "core/" + "_Game" gives "core/_Game". Renaming
		/// an N_ constant moves the matching path too.
		/// </summary>
		public const string P_WEATHER		= "core/" + N_WEATHER;
		public const string P_CAMERA		= "core/" + N_CAMERA;
		public const string P_SCENE		= "core/" + N_SCENE;
		
		
		// ---------------------------------------------------------------------
		// Text Formatting Tags
		// ---------------------------------------------------------------------
		public const string TAG_WRE_S		= "<fs_wre_tag>";
		/// <summary>
		/// Each _S/_E pair is an opening and a closing marker that differ only by the slash. A
		/// closing marker must keep the same name as its opening one.
		/// </summary>
		public const string TAG_WRE_E		= "</fs_wre_tag>";
		public const string TAG_CONTROL_S	= "<fs_control_tag>";							
		public const string TAG_CONTROL_E = "</fs_control_tag>";
		public const string TAG_TEX_S	= "<fs_tex_tag>";									
		public const string TAG_TEX_E = "</fs_tex_tag>";
		public const string TAG_STRING_S = "<fs_string_tag>";
		public const string TAG_STRING_E = "</fs_string_tag>";	
		public const string TAG_HINT_S	= "<fs_hint_tag>";							
		public const string TAG_HINT_E = "</fs_hint_tag>";

		// ---------------------------------------------------------------------
		// Hud Colors
		// ---------------------------------------------------------------------
		public static Color32	HC_DOOR				= new Color32(0, 255, 0, 100);
		/// <summary>
		/// Alpha 100 of 255 is about 39 percent opacity, while HC_PLAYER uses 128, about 50
		/// percent. Door, props, vehicle, entity, entry-scene-object and PC_GREEN share one green
		/// value. Item and container share one blue, and hidden and resting places share one
		/// yellow. Color32 is a struct, so each field holds its own copy, and reassigning one
		/// leaves the others unchanged.
		/// </summary>
		public static Color32	HC_ITEM				= new Color32(0, 171, 255, 100);
		public static Color32	HC_PROPS			= new Color32(0, 255, 0, 100);
		public static Color32	HC_HIDDEN_PLACE		= new Color32(255, 255, 0, 100);
		public static Color32	HC_RESTING_PLACE	= new Color32(255, 255, 0, 100);
		public static Color32	HC_CONTAINER		= new Color32(0, 171, 255, 100);
		public static Color32	HC_AI				= new Color32(255, 17,  17, 100);
		public static Color32	HC_VEHICLE			= new Color32(0, 255, 0, 100);
		public static Color32	HC_ENTITY			= new Color32(0, 255, 0, 100);
		public static Color32	HC_PLAYER			= new Color32(255, 255, 255, 128);
		public static Color32	HC_ENTRY_PORTAL_OBJECT	= new Color32(0, 0, 255, 100);
		public static Color32	HC_ENTRY_SCENE_OBJECT	= new Color32(0, 255, 0, 100);
		public static Color32	PC_GREEN	= new Color32(0, 255, 0, 100);
		public static Color32	PC_RED		= new Color32(255, 0, 0, 100);
		public static Color32	PC_BLUE		= new Color32(0, 0, 255, 100);

		// ---------------------------------------------------------------------
		// Layers (Game)
		// ---------------------------------------------------------------------
		public static int	L_IGNORE_RAYCAST	= LayerMask.NameToLayer("Ignore Raycast");
		/// <summary>
		/// These lookups run once, during the class's static initialization. If a name is missing
		/// from the project's layer settings, NameToLayer returns -1. C# keeps only the low five
		/// bits of an int shift count, so 1 &lt;&lt; -1 sets bit 31 in every mask that uses that
		/// layer.
		/// </summary>
		public static int	L_AIM				= LayerMask.NameToLayer("Aim");
		public static int	L_AREA				= LayerMask.NameToLayer("Area");
		/// <summary>
		/// The layer name is the T_TERRAIN tag string, so changing that tag constant also changes
		/// this layer lookup. L_PLAYER below works the same way with T_PLAYER.
		/// </summary>
		public static int	L_TERRAIN			= LayerMask.NameToLayer(T_TERRAIN);
		public static int	L_TERRAIN_FOW		= LayerMask.NameToLayer("TerrainFOW");
		public static int	L_DEFAULT			= LayerMask.NameToLayer("Default");
		public static int	L_DEFAULT_INVISIBLE	= LayerMask.NameToLayer("DefaultInvisible");
		public static int	L_TRIGGER			= LayerMask.NameToLayer("Trigger");
		public static int	L_PLAYER			= LayerMask.NameToLayer(T_PLAYER);
		public static int	L_AI				= LayerMask.NameToLayer("AI");
		public static int	L_ENTITY			= LayerMask.NameToLayer("Entity");
		public static int	L_HEARING			= LayerMask.NameToLayer("Hearing");
		public static int	L_RAYCAST_LAYER		= LayerMask.NameToLayer("RaycastLayer");
		public static int	L_OBSTACLE			= LayerMask.NameToLayer("Obstacle");
		public static int	L_MOVEABLE_OBSTACLE	= LayerMask.NameToLayer("MoveableObstacle");
		public static int	L_PATH_OBSTACLE		= LayerMask.NameToLayer("PathObstacle");
		public static int	L_INVISIBLE_OBSTACLE	= LayerMask.NameToLayer("InvisibleObstacle");
		public static int	L_AI_VISION_OBSTACLE	= LayerMask.NameToLayer("AIVisionObstacle");
		public static int	L_CHR_FLOOR		= LayerMask.NameToLayer("ChrFloor");
		public static int	L_OBJECT		= LayerMask.NameToLayer("Object");
		public static int	L_NO_FLASHLIGHT_SHADOWS	= LayerMask.NameToLayer("NoFlashlightShadows");
		public static int	L_CAMERA_OBSTACLE		= LayerMask.NameToLayer("CameraObstacle");
		public static int	L_UI				= LayerMask.NameToLayer("UI");


		// ---------------------------------------------------------------------
		// Layer Masks
		// !!! Unity NameToLayer(string) && NameToMask(string) are so slow.
		// ---------------------------------------------------------------------
		public static int	LM_AIM	= (1 << L_AIM) | (1 << L_ENTITY);
		/// <summary>
		/// Static fields initialize in declaration order, so every mask must stay below the L_
		/// fields it reads. Moved above them, a mask would read 0 and set bit 0 instead.
		/// </summary>
		public static int	LM_AREA	= 1 << L_AREA;
		
		/// <summary>
		/// The Terrain, Default and DefaultInvisible layers. This mask is folded into the
		/// temperature, aim, vehicle, bullet, throw, melee-obstacle, drop-item and flashlight
		/// masks, so editing it changes all of them.
		/// </summary>
		public static int	LM_FLOOR	= (1 << L_TERRAIN) | (1 << L_DEFAULT) | (1 << L_DEFAULT_INVISIBLE);

		public static int	LM_TERRAIN	= 1 << L_TERRAIN;
		public static int	LM_TERRAIN_FOW	= 1 << L_TERRAIN_FOW;

		/// <summary>
		/// Path, invisible and solid obstacles together. LM_PATH_OBSTACLE below holds only the Path
		/// layer.
		/// </summary>
		public static int	LM_PATHFINDING_OBSTACLE	= (1 << L_PATH_OBSTACLE) | (1 << L_INVISIBLE_OBSTACLE) | (1 << L_OBSTACLE);
		
		/// <summary>
		/// Only the Aim layer, so it is LM_AIM without the Entity layer.
		/// </summary>
		public static int	LM_AI_OBJECT_INTERACTION = 1 << L_AIM;
		public static int	LM_PATH_OBSTACLE		= 1 << L_PATH_OBSTACLE;
		public static int	LM_CAMERA_OBSTACLE		= 1 << L_CAMERA_OBSTACLE;
		/// <summary>
		/// Holds only the AI layer.
		/// </summary>
		public static int	LM_AIM_TARGET	= 1 << L_AI;
		public static int	LM_RAYCAST_LAYER	= 1 << L_RAYCAST_LAYER;
		

		
		public static int	LM_PLAYER_VISIBLE_OBSTACLE	= (1 << L_DEFAULT) | (1 << L_TERRAIN) | (1 << L_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE);
		/// <summary>
		/// Spans characters (Player and AI), entities, objects and all four obstacle layers, but
		/// not Default or Terrain.
		/// </summary>
		public static int	LM_PLAYER_USE_OBSTACLES		= (1 << L_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_INVISIBLE_OBSTACLE) | (1 << L_PATH_OBSTACLE) | (1 << L_ENTITY) |
															(1 << L_OBJECT) | (1 << L_PLAYER) | (1 << L_AI);
		public static int	LM_TEMPERATURE_OBSTACLE		= LM_FLOOR | (1 << L_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_INVISIBLE_OBSTACLE);
		/// <summary>
		/// The same bits as LM_TEMPERATURE_OBSTACLE plus the Path layer.
		/// </summary>
		public static int 	LM_PLAYER_AIM_OBSTACLES		= LM_FLOOR | (1 << L_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_INVISIBLE_OBSTACLE) | (1 << L_PATH_OBSTACLE);
		public static int	LM_TEMPERATURE_BONUS		= 1 << L_ENTITY;

		/// <summary>
		/// The only mask here that includes the AIVisionObstacle layer.
		/// </summary>
		public static int	LM_AI_VISIBLE_OBSTACLES		= (1 << L_DEFAULT) | (1 << L_TERRAIN) | (1 << L_ENTITY) | (1 << L_OBJECT) | (1 << L_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_AI_VISION_OBSTACLE);
		public static int	LM_AI_MOVEMENT_OBSTACLES	= (1 << L_OBSTACLE) | (1 << L_ENTITY) | (1 << L_OBJECT);
		
		public static int	LM_VEHICLE_OBSTACLE			= LM_FLOOR | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_INVISIBLE_OBSTACLE) | (1 << L_OBSTACLE) | (1 << L_PATH_OBSTACLE) | (1 << L_ENTITY) | (1 << L_OBJECT);
		public static int	LM_VEHICLE_OUT_STEP_1		= LM_FLOOR | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_INVISIBLE_OBSTACLE) | (1 << L_OBSTACLE) | (1 << L_PATH_OBSTACLE);
		/// <summary>
		/// Ends up with the same bits as LM_VEHICLE_OBSTACLE. Because it is built from STEP_1, it
		/// follows edits to STEP_1 and not edits to that mask.
		/// </summary>
		public static int	LM_VEHICLE_OUT_STEP_2		= LM_VEHICLE_OUT_STEP_1 | (1 << L_ENTITY) | (1 << L_OBJECT);

		/// <summary>
		/// Covers floor, both character layers, entities, objects and solid, invisible and moveable
		/// obstacles, but not the Path layer.
		/// </summary>
		public static int LM_BULLETS		= LM_FLOOR | (1 << L_PLAYER) | (1 << L_AI) | (1 << L_OBSTACLE) | (1 << L_INVISIBLE_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_ENTITY) | (1 << L_OBJECT) ;
		public static int	LM_CLOTS		= (1 << L_PLAYER) | (1 << L_AI);
		/// <summary>
		/// Besides LM_RAYCAST_LAYER, this is the only mask that includes RaycastLayer.
		/// </summary>
		public static int	LM_WALL_VISIBILITY	= (1 << L_OBSTACLE) | (1 << L_OBJECT) | (1 << L_ENTITY) | (1 << L_RAYCAST_LAYER);

		public static int	LM_THROW			= LM_FLOOR | (1 << L_OBSTACLE) | (1 << L_INVISIBLE_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_ENTITY) | (1 << L_OBJECT);
		/// <summary>
		/// Leaves out the Player layer, which LM_AI_MELEE includes. Neither melee mask includes
		/// LM_FLOOR; that sits in LM_MELEE_OBSTACLES.
		/// </summary>
		public static int	LM_PLAYER_MELEE		= (1 << L_AI) | (1 << L_OBSTACLE) | (1 << L_INVISIBLE_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_ENTITY) | (1 << L_OBJECT);

		public static int	LM_AI_VISIBLE_TARGETS	= 1 << L_PLAYER;
		public static int	LM_AI_MELEE				= (1 << L_PLAYER) | (1 << L_AI) | (1 << L_OBSTACLE) | (1 << L_INVISIBLE_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_ENTITY) | (1 << L_OBJECT);
		/// <summary>
		/// Floor and obstacle layers only, with no character, entity or object layers.
		/// </summary>
		public static int	LM_MELEE_OBSTACLES		= LM_FLOOR | (1 << L_INVISIBLE_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_OBSTACLE);

		public static int 	LM_DROP_ITEM	= LM_FLOOR | (1 << L_INVISIBLE_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE) |
												(1 << L_PATH_OBSTACLE) | (1 << L_OBSTACLE) | (1 << L_ENTITY) | (1 << L_OBJECT);
			
		public static int	LM_PLAYER	= 1 << L_PLAYER;
		public static int	LM_TRIGGER	= 1 << L_TRIGGER;

		/// <summary>
		/// Includes characters, entities and objects, but not the Invisible or Path obstacle
		/// layers.
		/// </summary>
		public static int	LM_FLASHLIGHT	= LM_FLOOR | (1 << L_OBSTACLE) | (1 << L_MOVEABLE_OBSTACLE) | (1 << L_AI) | (1 << L_PLAYER) | (1 << L_ENTITY) | (1 << L_OBJECT);
		
		// ---------------------------------------------------------------------
		// Quaternions
		// ---------------------------------------------------------------------		
		public static Quaternion Q_LEFT		= Quaternion.Euler(0.0f, -90.0f, 0.0f);
		/// <summary>
		/// Unity is Y-up and left-handed, so a +90 degree yaw turns forward (0, 0, 1) into right
		/// (1, 0, 0). Q_LEFT's -90 turns it into (-1, 0, 0).
		/// </summary>
		public static Quaternion Q_RIGHT	= Quaternion.Euler(0.0f, 90.0f, 0.0f);
		
		// ---------------------------------------------------------------------
		// Items filters
		// ---------------------------------------------------------------------
		public static List<int>	ITEM_FILTER_INTERNAL_IDS	= new List<int> { 609001 };
		/// <summary>
		/// These are shared, writable List instances. Adding or removing an entry at runtime
		/// changes the list for every reader.
		/// </summary>
		public static List<int>	ITEM_FILTER_ARMOR_TYPES		= new List<int> { 4, 7, 2, 3, 10, 8, 9, 0, 1 };
		public static List<int>	ITEM_FILTER_WEAPON_TYPES	= new List<int> { 5, 7, 2, 3, 10, 8, 9, 0 };
		public static List<int>	ITEM_FILTER_SUPPLIES_TYPES	= new List<int> { 4, 5, 7, 2, 10, 8, 9, 0, 1 };
		public static List<int>	ITEM_FILTER_MISC_TYPES		= new List<int> { 4, 5, 3, 8, 0, 1 };

		// ---------------------------------------------------------------------
		// Temperature
		// ---------------------------------------------------------------------
		public static Color32	TEMPERATURE_MINUS	= new Color32( 0, 0, 229, 255 );
		public static Color32	TEMPERATURE_PLUS	= new Color32( 229, 0, 0, 255 );
		public static Color32	TEMPERATURE_ZERO	= new Color32( 255, 255, 255, 255 );
		/// <summary>
		/// Holds 21 entries with white at index 10. Indices 0 to 9 are blue, with green rising from
		/// 10 to 190 in steps of 20. Indices 11 to 20 mirror them in red-orange, with green falling
		/// from 190 back to 10. The middle entry equals TEMPERATURE_ZERO.
		/// </summary>
		public static Color32[]	TEMPERATURE_COLORS	=
		{
			new Color32( 0, 10, 229, 255 ),
			new Color32( 0, 30, 229, 255 ),	
			new Color32( 0, 50, 229, 255 ),
			new Color32( 0, 70, 229, 255 ),
			new Color32( 0, 90, 229, 255 ),
			new Color32( 0, 110, 229, 255 ),
			new Color32( 0, 130, 229, 255 ),
			new Color32( 0, 150, 229, 255 ),
			new Color32( 0, 170, 229, 255 ),
			new Color32( 0, 190, 229, 255 ),
			new Color32( 255, 255, 255, 255 ),
			new Color32( 229, 190, 0, 255 ),
			new Color32( 229, 170, 0, 255 ),
			new Color32( 229, 150, 0, 255 ),
			new Color32( 229, 130, 0, 255 ),
			new Color32( 229, 110, 0, 255 ),
			new Color32( 229, 90, 0, 255 ),
			new Color32( 229, 70, 0, 255 ),
			new Color32( 229, 50, 0, 255 ),
			new Color32( 229, 30, 0, 255 ),
			new Color32( 229, 10, 0, 255 )
		};
	}
}
