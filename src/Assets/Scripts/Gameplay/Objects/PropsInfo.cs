/*
 * Describes interactive props as entity info subclasses: construction reads plain values from the
 * parameters, while Prepare and LatePrepare are hooks, empty in the base, for work that needs
 * other loaded data. The campfire uses Prepare to turn its fuel item ids and activation resources
 * into item objects through InfoManager, so those lists stay empty until Prepare runs. The radio
 * reads its clip list straight away. Resting places, hiding places and containers add nothing
 * beyond the base data.
 */
using UnityEngine;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// An interactive object placed in the world (containers, campfires, beds, hiding places, radios).
	/// </summary>
	public class PropsInfo : EntityInfo
	{
		public PropsInfo(int id, ValueDictionary parameters) : base(id, parameters) { }

		public virtual void Prepare()
		{
		}

		public virtual void LatePrepare()
		{
		}
	}

	public class RestingPlaceInfo : PropsInfo
	{
		public RestingPlaceInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	public class HiddenPlaceInfo : PropsInfo
	{
		public HiddenPlaceInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	public class ContainerInfo : PropsInfo
	{
		public ContainerInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	/// <summary>
	/// A campfire: burns "energy_items" as fuel, warms within "temperature_bonus_range" and may need
	/// "activate_resources" to be lit.
	/// </summary>
	public class CampfireInfo : PropsInfo
	{
		protected float m_pEnergyConsumptionTime;
		protected float m_pEnergyResource;
		protected bool m_pDestroyOnOutOfResource;
		protected float m_pTemperatureBonus;
		protected Vector2 m_pTemperatureBonusRange;
		protected bool m_pNeedResourcesToActivate;
		protected List<ItemInfo> m_pEnergyItems = new List<ItemInfo>();
		protected List<ItemResource> m_pActivateResources = new List<ItemResource>();

		public CampfireInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			// Defaults when a key is absent: no consumption time, one energy unit, no bonus, a
			// zero range and no resources needed.
			m_pEnergyConsumptionTime = GetValue<float>("energy_consumption_time", 0.0f);
			m_pEnergyResource = GetValue<float>("energy_resource", 1.0f);
			m_pDestroyOnOutOfResource = GetValue<bool>("destroy_on_out_of_resource", false);
			m_pTemperatureBonus = GetValue<float>("temperature_bonus", 0.0f);
			m_pTemperatureBonusRange = GetValue<Vector2>("temperature_bonus_range", Vector2.zero);
			m_pNeedResourcesToActivate = GetValue<bool>("need_resources_to_activate", false);
		}

		public override void Prepare()
		{
			base.Prepare();

			// Cleared first so a repeated Prepare does not list the fuel items twice.
			m_pEnergyItems.Clear();
			Value items;
			if (m_pParameters.TryGetValue("energy_items", out items))
			{
				foreach (int itemId in items.ToList<int>())
				{
					ItemInfo item = InfoManager.GetItemInfo(itemId);
					// Ids that InfoManager does not know are skipped, so the list may be shorter
					// than "energy_items".
					if (item != null)
					{
						m_pEnergyItems.Add(item);
					}
				}
			}

			Value resources;
			// Replaced rather than appended on each call; without the key it becomes an empty
			// list.
			m_pActivateResources = m_pParameters.TryGetValue("activate_resources", out resources) ? ItemResource.Parse(resources) : new List<ItemResource>();
		}

		public IEnumerable<ItemResource> GetActivateResources()
		{
			// Hands out the stored list itself, not a copy.
			return m_pActivateResources;
		}

		// logic seconds one energy unit burns
		public float energyConsumptionTime { get { return m_pEnergyConsumptionTime; } }
		public float energyResource { get { return m_pEnergyResource; } }
		public List<ItemInfo> energyItems { get { return m_pEnergyItems; } }
		public bool destroyOnOutOfResource { get { return m_pDestroyOnOutOfResource; } }
		public float temperatureBonus { get { return m_pTemperatureBonus; } }
		// full bonus within x metres, none beyond y
		public Vector2 temperatureBonusRange { get { return m_pTemperatureBonusRange; } }
		public bool needResourcesToActivate { get { return m_pNeedResourcesToActivate; } }
	}

	/// <summary>
	/// A radio: plays "clips" (music resources) while it has energy.
	/// </summary>
	public class RadioInfo : PropsInfo
	{
		protected float m_pEnergyConsumptionTime;
		protected float m_pEnergyResource;
		protected string[] m_pClips;

		public RadioInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			// Same defaults as the campfire: 0 consumption time and 1 energy unit.
			m_pEnergyConsumptionTime = GetValue<float>("energy_consumption_time", 0.0f);
			m_pEnergyResource = GetValue<float>("energy_resource", 1.0f);

			Value clips;
			// Read at construction, unlike the campfire's lists; without "clips" it is an empty
			// array, never null.
			m_pClips = parameters.TryGetValue("clips", out clips) ? clips.ToArray<string>() : new string[0];
		}

		// logic seconds one energy unit lasts while playing
		public float energyConsumptionTime { get { return m_pEnergyConsumptionTime; } }
		public float energyResource { get { return m_pEnergyResource; } }
		public string[] clips { get { return m_pClips; } }
	}
}
