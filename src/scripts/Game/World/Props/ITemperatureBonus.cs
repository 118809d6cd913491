namespace alrato
{
	/// <summary>
	/// Something that warms who stands near it (a lit campfire).
	/// </summary>
	public interface ITemperatureBonus
	{
		// degrees added for the target where it stands now (0 when out of reach)
		float CalcTemperatureBonus(Entity target);

		// the most it adds
		float temperatureBonus { get; }
	}
}
