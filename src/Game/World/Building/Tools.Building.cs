using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// What the floors an entity stands on do to it: the averages over its active floors.
	/// </summary>
	public static partial class Tools
	{
		// The mean light of the floors at the time of day; white with no floor.
		public static Color CalcAverageBuildingAmbient(IEnumerable<BuildingFloor> floors, float time)
		{
			Color sum = Color.clear;
			int count = 0;

			if (floors != null)
			{
				foreach (BuildingFloor floor in floors)
				{
					if (floor != null)
					{
						sum += floor.GetAmbient(time);
						++count;
					}
				}
			}

			return count > 0 ? sum / count : Color.white;
		}

		// The mean factor of the noise made on the floors (blows, shots, dropped items); 1 with no floor.
		public static float CalcAverageBuildingNoise(IEnumerable<BuildingFloor> floors)
		{
			return Average(floors, floor => floor.noiseFactor, 1.0f);
		}

		// The mean factor of the steps' noise on the floors; 1 with no floor.
		public static float CalcAverageBuildingMoveNoise(IEnumerable<BuildingFloor> floors)
		{
			return Average(floors, floor => floor.moveNoiseFactor, 1.0f);
		}

		// The mean warmth the floors add (degrees); 0 with no floor.
		public static float CalcAverageTemperature(IEnumerable<BuildingFloor> floors)
		{
			return Average(floors, floor => floor.temperature, 0.0f);
		}

		// The mean factor of the wind's volume heard on the floors; 1 with no floor.
		public static float CalcAverageWindSoundVolumeFactor(IEnumerable<BuildingFloor> floors)
		{
			return Average(floors, floor => floor.windSoundVolumeFactor, 1.0f);
		}

		private static float Average(IEnumerable<BuildingFloor> floors, System.Func<BuildingFloor, float> value, float none)
		{
			float sum = 0.0f;
			int count = 0;

			if (floors != null)
			{
				foreach (BuildingFloor floor in floors)
				{
					if (floor != null)
					{
						sum += value(floor);
						++count;
					}
				}
			}

			return count > 0 ? sum / count : none;
		}
	}
}
