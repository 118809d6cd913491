using System.Collections.Generic;
using System.IO;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PlayerTests
	{
		// The game started and a player stood in a level: the host, the managers a level holds, the camera, a floor
		private static Host.GameHost Start(out Player player)
		{
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			Host.GameHost host = new Host.GameHost(path, TextWriter.Null);
			new GameObject("_Scene", typeof(LoadManager), typeof(SceneManager), typeof(NoiseManager), typeof(HearingManager));
			// The weather holds still: clear sky, the temperature given
			WeatherManager weather = new GameObject("_Weather").AddComponent<WeatherManager>();
			weather.enabled = false;
			weather.m_vision = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f));
			SetWeather(1.0f, 0.0f);
			Object.Instantiate(Resources.Load("core/_Camera"));
			GameObject floor = new GameObject("Floor");
			BoxCollider box = floor.AddComponent<BoxCollider>();
			box.center = new Vector3(0.0f, -0.5f, 0.0f);
			box.size = new Vector3(100.0f, 1.0f, 100.0f);
			player = Player.Spawn(ObjectTools.CreateBaseEntityData(101000) as PlayerData, Vector3.zero, Quaternion.identity);
			host.Execute("wait 0.2");
			return host;
		}

		private static void SetWeather(float visibility, float temperature)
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
			float run = player.position.z, runNoise = player.noiseDistance;
			host.Execute("hold LeftShift");
			host.Execute("wait 1");
			float walk = player.position.z - run, walkNoise = player.noiseDistance;
			host.Execute("release LeftShift");
			host.Execute("key C");
			host.Execute("wait 1");
			float crouchNoise = player.noiseDistance;
			host.Execute("release W");
			host.Execute("wait 1");
			System.Console.WriteLine("run " + run + " " + runNoise + " walk " + walk + " " + walkNoise + " crouch " + crouchNoise + " idle " + player.noiseDistance + " " + player.movementType);
			Assert.True(run > 3.0f && walk > 1.0f && walk < 3.0f);
			Assert.True(runNoise > walkNoise && walkNoise > crouchNoise && crouchNoise > player.noiseDistance);

			Vector3 right = camera.WorldToScreenPoint(player.position + new Vector3(5.0f, 0.0f, 0.0f));
			host.Execute("mouse " + right.x + " " + right.y);
			host.Execute("wait 1");
			System.Console.WriteLine("face " + player.faceDirectionForward + " " + right);
			Assert.True(player.faceDirectionForward.x > 0.9f);
		}
	}
}
