/*
 * Holds shared values for the scene UI: layout sizes and timings, panel ids, colours, and string
 * identifiers for HUD, menu, panel, list and texture elements. Almost every member is a public
 * const; the three colours and the selector offset are static fields instead, because Color and
 * RectOffset values cannot be compile-time constants. Nothing here is computed or checked. A value
 * only has meaning for the code that reads it, so each string must match its counterpart exactly,
 * character for character.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// As a static class it cannot be instantiated, and members are read as SceneUIConsts.NAME;
	/// const members are copied into the calling code when it is compiled.
	/// </summary>
	public static class SceneUIConsts
	{
		/// <summary>
		/// Sizes are ints and timings are floats; nothing in this class fixes their units, so the
		/// reading code decides how a value is measured.
		/// </summary>
		public const int DRAG_ICON_SIZE = 64;
		public const float DRAG_START_TIME = 0.2f;
		public const float DRAG_ICON_SHOWHIDE_TIME = 0.4f;
		/// <summary>
		/// The three context menu button values belong together: the width, the height and the gap
		/// between neighbouring buttons.
		/// </summary>
		public const int CONTEXT_MENU_BTN_WIDTH = 390;
		public const int CONTEXT_MENU_BTN_HEIGHT = 60;
		public const int CONTEXT_MENU_BTN_SPACING = 2;
		public const float LUCH_CLOSING_TIME = 0.25f;
		public const float ACTION_PROGRESS_DELAY = 0.25f;

		/// <summary>
		/// These are texture names held as strings, not texture references, so a typo shows up only
		/// when the name fails to match.
		/// </summary>
		public const string ACTIVE_TAB_TEXTURE = "TabActive";
		public const string INACTIVE_TAB_TEXTURE = "TabInactive";
		public const float OPACITY_CONTEXT_MENU = 0.5f; 
		/// <summary>
		/// Unity's RectOffset constructor takes left, right, top and bottom, so this is left -6,
		/// right 0, top 2 and bottom -10. It is a static field rather than readonly, so any code
		/// can replace or mutate it, and every later reader sees that change.
		/// </summary>
		public static RectOffset ITEM_LIST_SELECTOR_OFFSET = new RectOffset(-6, 0, 2, -10);

		/// <summary>
		/// The suffix is a plain string, so it is appended as it stands with no formatting.
		/// </summary>
		public const string UNITS_STRING_HOURS = "h";

		public const float  REMINDER_REPEAT_TIME = 30.0f;

		public const float 	INTERACTION_DISTANCE = 4.0f;

		/// <summary>
		/// These side indices are kept apart from the PANEL_ ids, although their values overlap:
		/// C_LEFT_PANEL and PANEL_INVENTORY are both 0, so comparing one set with the other would
		/// match by accident.
		/// </summary>
		public const int C_LEFT_PANEL = 0;
		public const int C_RIGHT_PANEL = 1;
		public const int C_DRAG_DELTA = 10;

		/// <summary>
		/// Unity's three-argument Color constructor takes red, green and blue floats in the 0 to 1
		/// range and sets alpha to 1. Like the offset above, these colours are assignable static
		/// fields shared by every reader.
		/// </summary>
		public static Color C_RED = new Color(0.93333334f, 0.10980392f, 0.14117648f);
		public static Color C_YELLOW = new Color(0.95686275f, 0.6862745f, 0f);
		public static Color C_GREEN = new Color(0.07058824f, 0.5882353f, 0.39607844f);

		/// <summary>
		/// PANEL_NONE uses -1 to stay below every real panel id, and those start at 0. No PANEL_ id
		/// takes 1, so the ids run 0, then 2 through 10, and are not contiguous.
		/// </summary>
		public const int PANEL_NONE = -1;
		public const int	PANEL_INVENTORY = 0;
		public const int PANEL_JOURNAL = 2;
		public const int PANEL_MAP = 3;
		public const int PANEL_INFO = 4;
		public const int PANEL_SKILLS = 5;
		public const int PANEL_QUESTS = 6;
		public const int PANEL_CRAFT = 7;
		public const int PANEL_LOOT = 8;
		public const int PANEL_BARTER = 9;
		public const int PANEL_VEHICLE = 10;

		#region UI SCENE CONSTANTS

		/// <summary>
		/// Each R_ value is an exact-match identifier. Renaming a constant leaves its value alone,
		/// but editing a value changes what every user of that constant matches.
		/// </summary>
		public const string R_HUD_ACTION_GROUP = "actions_group";
		public const string R_HUD_ACTION = "action";
		public const string R_HUD_ACTION_LABEL = "action_label";
		public const string R_HUD_MENU_BUTTON = "b_menu";
		
		public const string R_HUD_HEALTH_ICON = "health_icon";
		public const string R_HUD_HEALTH_LABEL = "health_label";

		public const string R_HUD_TEMPERATURE_ICON = "temperature_icon";
		public const string R_HUD_TEMPERATURE_LABEL = "temperature_label";

		public const string R_HUD_CENTER_TEXT = "center_text"; // where to show some temp messages

		/// <summary>
		/// The HUD item group, which covers active item, weapon, quantity and the three ammo
		/// strings, is shared by whatever code shows the held item.
		/// </summary>
		public const string R_HUD_ITEM_GROUP = "items_group";
		public const string R_HUD_ACTIVE_ITEM = "active_item";
		public const string R_HUD_WEAPON = "weapon";
		public const string R_HUD_ITEM = "item";
		public const string R_HUD_ITEM_QUANTITY = "item_quantity";
		public const string R_HUD_AMMO_MAGAZINE = "ammo_magazine";
		public const string R_HUD_AMMO_ALL = "ammo_all";
		public const string R_HUD_AMMO_TYPE = "ammo_type";
		
		/// <summary>
		/// The vehicle strings form their own group, with separate labels for speed, distance and
		/// engine status.
		/// </summary>
		public const string R_HUD_VEHICLE = "vehicle";
		public const string R_HUD_VEHICLE_SPEEDOMETER = "vehicle_speedometer";
		public const string R_HUD_VEHICLE_ENGINE_STATUS = "vehicle_engine_status";
		public const string R_HUD_VEHICLE_ENGINE_STATUS_LABEL = "vehicle_engine_status_label";
		public const string R_HUD_VEHICLE_SPEED_LABEL = "vehicle_speed_label";
		public const string R_HUD_VEHICLE_KM_LABEL = "vehicle_km_label";
		

		public const string R_HUD_SELECT_ACTION = "select_action"; 
		public const string R_HUD_SELECT_ACTION_BUTTON = "select_action_button"; 
		
		public const string R_HUD_CONDITION = "condition";
		public const string R_HUD_CONDITION_CONTAINER = "condition_container";

		public const string R_MENU_BACK = "menu_back";
		public const string R_MENU_CLOSE = "menu_close";

		/// <summary>
		/// The left and right panel names line up with C_LEFT_PANEL and C_RIGHT_PANEL only by
		/// naming; no code here links the strings to the indices.
		/// </summary>
		public const string R_LEFT_PANEL = "l_panel";
		public const string R_RIGHT_PANEL = "r_panel";
		public const string R_LEFT_PANEL_BACK = "l_panel_back";
		public const string R_RIGHT_PANEL_BACK = "r_panel_back";
		public const string R_BUTTON_INV = "b_inv";
		public const string R_BUTTON_JOURNAL = "b_journal";
		public const string R_BUTTON_MAP = "b_map";
		public const string R_BUTTON_R1 = "b_r1";
		public const string R_BUTTON_R2 = "b_r2";
		public const string R_BUTTON_R3 = "b_r3";
		public const string R_BUTTON_R4 = "b_r4";

		public const string R_WINDOW_ACTION = "w_action";
		public const string R_DRAGGABLE = "draggable";
		public const string R_ACTION_BOX = "action_button";

		public const string R_INVENTORY_BAGS_GROUP = "inventory_bags_group";
		/// <summary>
		/// Bag identifiers count from 0, so three bags are named here, bag0 to bag2.
		/// </summary>
		public const string R_INVENTORY_BAG0 = "inventory_bag0";
		public const string R_INVENTORY_BAG1 = "inventory_bag1";
		public const string R_INVENTORY_BAG2 = "inventory_bag2";

		public const string R_INVENTORY_ITEMS = "inventory_items";

		public const string R_INVENTORY_FENIX_ICON = "inventory_fenix_icon";
		public const string R_INVENTORY_FENIX = "inventory_fenix";
		public const string R_INVENTORY_FENIX_GROUP = "inventory_fenix_group";

		public const string R_INVENTORY_WEIGHT_ICON = "inventory_weight_icon";
		public const string R_INVENTORY_WEIGHT = "inventory_weight";
		public const string R_INVENTORY_WEIGHT_GROUP = "inventory_weight_group";

		public const string R_INVENTORY_ICON_GROUP = "inventory_icon_group";
		public const string R_INVENTORY_ICON = "inventory_icon";
		public const string R_INVENTORY_ICON_LABEL = "inventory_icon_label";
		public const string R_INVENTORY_DESCRIPTION_GROUP = "inventory_desc_group";
		public const string R_INVENTORY_DESCRIPTION = "inventory_desc";
		public const string R_INVENTORY_STATS = "inventory_stats";
		public const string R_INVENTORY_STATS_GROUP = "inventory_stats_group";
		public const string R_INVENTORY_LIST_VIEW = "inventory_item_list";
		public const string R_INVENTORY_LIST_SCROLL = "inventory_scroll";
		public const string R_INVENTORY_LIST_ITEM_TEMLATE = "inventory_t_item";
		public const string R_INVENTORY_LIST_ITEM_EQUIPED = "inventory_item_equiped";
		public const string R_INVENTORY_ITEM_ACTIVE = "inventory_item_active";
		public const string R_INVENTORY_LIST_ITEM_LABEL = "iventory_item_label";
		public const string R_INVENTORY_LIST_FILTER_SEPARATOR = "inventory_list_filter_separator";
		/// <summary>
		/// The five filter buttons, all, armor, weapon, supplies and misc, are repeated with a
		/// loot_ prefix further down.
		/// </summary>
		public const string R_INVENTORY_BUTTON_ALL = "inventory_all";
		public const string R_INVENTORY_BUTTON_ARMOR = "inventory_armor";
		public const string R_INVENTORY_BUTTON_WEAPON = "inventory_weapon";
		public const string R_INVENTORY_BUTTON_SUPPLIES = "inventory_supplies";
		public const string R_INVENTORY_BUTTON_MISC = "inventory_misc";


		public const string R_JOURNAL_ARCHIVE_GROUP = "journal_archive_group";
		public const string R_JOURNAL_ARCHIVE_LIST = "journal_archive_list";
		public const string R_JOURNAL_ARCHIVE_CONTENT = "journal_archive_content";
		public const string R_JOURNAL_ARCHIVE_SCROLL = "journal_archive_scroll";
		public const string R_JOURNAL_ICON_GROUP = "journal_icon_group";
		public const string R_JOURNAL_DESCRIPTION_GROUP = "journal_description_group";
		public const string R_JOURNAL_DESCRIPTION_LIST = "journal_description_list";
		public const string R_JOURNAL_DECRIPTION_CONTENT = "journal_description_content";
		public const string R_JOURNAL_DESCRIPTION_SCROLL = "journal_description_srcoll";

		public const string R_INFO_CONDITION = "info_condition";

		public const string R_INFO_HP = "info_hp";

		public const string R_INFO_LOG = "info_log";

		public const string R_INFO_WEAPON = "info_weapon";
		public const string R_INFO_ARMOR = "info_armor";
		/// <summary>
		/// Weapon slot identifiers count from 1, unlike the bag identifiers above, which count from
		/// 0.
		/// </summary>
		public const string R_INFO_ITEMS_WEAPON1 = "info_weapon1";
		public const string R_INFO_ITEMS_WEAPON2 = "info_weapon2";
		public const string R_INFO_ITEMS_WEAPON1_LABEL = "info_weapon1_label";
		public const string R_INFO_ITEMS_WEAPON2_LABEL = "info_weapon2_label";
		public const string R_INFO_ITEMS_HEAD = "info_head";
		public const string R_INFO_ITEMS_HEAD_LABEL = "info_head_label";
		public const string R_INFO_ITEMS_BODY = "info_body";
		public const string R_INFO_ITEMS_BODY_LABEL = "info_body_label";
		public const string R_INFO_ITEMS_FLASH = "info_flash";

		/// <summary>
		/// Three gadget slots and two consumable slots are named here, each group with its own
		/// label string.
		/// </summary>
		public const string R_INFO_GADGETS_CONSUMABLES = "info_gadget_consumables";
		public const string R_INFO_GADGET1 = "info_gadget1";
		public const string R_INFO_GADGET2 = "info_gadget2";
		public const string R_INFO_GADGET3 = "info_gadget3";
		public const string R_INFO_GADGETS_LABEL = "info_gadgets_label";
		public const string R_INFO_CONSUMABLE1 = "info_consumables1";
		public const string R_INFO_CONSUMABLE2 = "info_consumables2";
		public const string R_INFO_CONSUMABLES_LABEL = "info_consumables_label";

		public const string R_INFO_OTHER = "info_other";
		public const string R_INFO_HEALTH_ICON = "info_health_icon";
		public const string R_INFO_HEALTH = "info_health";
		public const string R_INFO_CONDITION_BAR = "info_condition_bar";
		public const string R_INFO_CONDITION_LABEL = "info_condition_label";
		public const string R_INFO_CONDITION_GROUP = "info_condition_group";

		public const string R_QUESTS_GROUP1 = "quests_group1";
		public const string R_QUESTS_LIST = "quests_list";
		public const string R_QUESTS_LIST_CONTENT = "quests_list_content";
		public const string R_QUESTS_LIST_SCROLL = "quests_list_scroll";
		public const string R_QUESTS_LIST_TEMPLATE = "quests_list_t_item";
		public const string R_QUESTS_GROUP2 = "quests_group2";
		public const string R_QUESTS_DESCRIPTION = "quests_description";
		public const string R_QUESTS_DESCRIPTION_CONTENT = "quests_description_content";
		public const string R_QUESTS_DESCRIPTION_SCROLL = "quests_description_scroll";

		/// <summary>
		/// The loot strings mirror the inventory list strings: icon, description, stats, list view,
		/// scroll, item template, separator and the same five filters.
		/// </summary>
		public const string R_LOOT_ITEMS = "loot_items";
		public const string R_LOOT_ICON_GROUP = "loot_icon_group";
		public const string R_LOOT_ICON = "loot_icon";
		public const string R_LOOT_ICON_LABEL = "loot_icon_label";
		public const string R_LOOT_DESCRIPTION = "loot_desc";
		public const string R_LOOT_DESCRIPTION_GROUP = "loot_desc_group";
		public const string R_LOOT_STATS = "loot_stats";
		public const string R_LOOT_STATS_GROUP = "loot_stats_group";
		public const string R_LOOT_LIST_VIEW = "loot_item_list";
		public const string R_LOOT_LIST_SCROLL = "loot_scroll";
		public const string R_LOOT_LIST_ITEM_TEMLATE = "loot_t_item";
		public const string R_LOOT_LIST_FILTER_SEPARATOR = "loot_list_filter_separator";
		public const string R_LOOT_BUTTON_ALL = "loot_all";
		public const string R_LOOT_BUTTON_ARMOR = "loot_armor";
		public const string R_LOOT_BUTTON_WEAPON = "loot_weapon";
		public const string R_LOOT_BUTTON_SUPPLIES = "loot_supplies";
		public const string R_LOOT_BUTTON_MISC = "loot_misc";

		/// <summary>
		/// The slider box strings cover the slider, its label and separate confirm and cancel
		/// buttons.
		/// </summary>
		public const string R_SLIDER_BOX = "slider_box";
		public const string R_SLIDER = "slider";
		public const string R_SLIDER_LABEL = "slider_label";
		public const string R_SLIDER_CONFIRM_BUTTON = "slider_confirm_button";
		public const string R_SLIDER_CANCEL_BUTTON = "slider_cancel_button";

		#endregion

		#region TEXTURE CONSTANTS

		public const string T_HUD_BASE_ICONS = "base";
		public const string T_HUD_CONDITIONS = "conditions";
		public const string T_PROGRESS_BAR_BG = "health_bar_bg";
		public const string T_PROGRESS_BAR_FG = "health_bar_fg";

		/// <summary>
		/// This holds the same string value as R_INVENTORY_LIST_ITEM_EQUIPED, but the two constants
		/// are separate, so changing one leaves the other untouched.
		/// </summary>
		public const string T_INVENTORY_ITEM_EQUIPED = "inventory_item_equiped";

		/// <summary>
		/// Although they sit in the texture region, these are C_-prefixed condition keys, stored as
		/// plain lowercase strings.
		/// </summary>
		public const string C_CONDITION_BLEEDING = "bleeding";
		public const string C_CONDITION_TEMPERATURE = "temperature";
		public const string C_CONDITION_BURNS = "burns";
		public const string C_CONDITION_FRACTURES = "fractures";
		public const string C_CONDITION_HUNGER = "hunger";
		public const string C_CONDITION_FATIQUE = "fatique";
		public const string C_CONDITION_DEHYDRATION = "dehydration";

		public const string T_MENU_BACK = "single_screen_gui";
		public const string T_ALPHA_75 = "alpha_75";
		public const string T_MENU_GRID = "grid_3";
		
		public const string T_FENIX_ICON = "fenix";
		public const string T_WEIGHT_ICON = "weight";

		#endregion

	}

}
