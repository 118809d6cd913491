/*
 * Vehicle entity data that adds one value, "temperature_bonus", read from the parameters and 0
 * when absent.
 */
namespace alrato
{
	public class VehicleInfo : EntityInfo
	{
		protected float m_pTemperatureBonus;

		public VehicleInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pTemperatureBonus = parameters.GetValue<float>("temperature_bonus", 0.0f);
		}

		// warmth for whoever sits inside
		public float temperatureBonus { get { return m_pTemperatureBonus; } }
	}
}
