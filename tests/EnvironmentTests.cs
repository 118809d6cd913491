using System.IO;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AreaProbe : BaseObject
	{
	}

	public class StepProbe : Chr
	{
		public void Walk()
		{
			m_pMovementType = MovementType.Walk;
		}
	}

	public class EnvironmentTests
	{
		private static Host.GameHost Start()
		{
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			return new Host.GameHost(path, TextWriter.Null);
		}

		private static T Place<T>(Host.GameHost host, string prefab, Vector3 position) where T : Component
		{
			GameObject go = (GameObject)Object.Instantiate(Resources.Load(prefab), position, Quaternion.identity);
			host.Frame();
			return go.GetComponentInChildren<T>();
		}

		// The player's camera with the effects it drives (no player to follow: it stays where it is put).
		private static PlayerCamera Camera(Host.GameHost host)
		{
			GameObject go = new GameObject("_Camera");
			go.SetActive(false);
			go.AddComponent<UnityEngine.Camera>();
			go.AddComponent<Vignetting>();
			go.AddComponent<HearingEffect>();
			go.AddComponent<FrostEffect>();
			GameObject hearing = new GameObject("HearingCamera", typeof(UnityEngine.Camera));
			hearing.transform.parent = go.transform;
			go.AddComponent<PlayerCamera>().m_hearingCamera = hearing.GetComponent<UnityEngine.Camera>();
			go.SetActive(true);
			host.Frame();
			return go.GetComponent<PlayerCamera>();
		}

		private static void SetEffects(Host.GameHost host, string quality)
		{
			host.Execute("click Options/Video/Effects");
			host.Execute("click Options/Video/Effects/Drop-down List/" + quality);
		}

		[Fact]
		public void WeatherRunsWithTheGameTimeAndSaves()
		{
			Host.GameHost host = Start();
			WeatherManager weather = Place<WeatherManager>(host, "core/_Weather", Vector3.zero);
			weather.Prepare();
			Vignetting vignetting = Camera(host).GetComponent<Vignetting>();

			// game time and day length: 0.35 of the day (8:24), the sun up
			float time = weather.m_time;
			host.Execute("wait 20");
			Assert.Equal(time + 20.0f / WeatherManager.dayLength, weather.m_time, 3);
			Assert.Equal(20.0f / WeatherManager.dayLength, WeatherManager.gameTime, 3);
			Assert.True(weather.m_sun.enabled);
			Assert.True(weather.m_sun.intensity > 0.0f);

			// a phase scheme runs: snow and wind follow the phase, temperature the time and the phase
			ValueDictionary state = weather.Serialize().ToDictionary();
			Assert.True((int)state["current_phase_scheme"] >= 1);
			Assert.True(weather.m_snowSystem.emissionRate > 0.0f);
			Assert.True(weather.m_windLightSource.isPlaying || weather.m_windMediumSource.isPlaying || weather.m_windHighSource.isPlaying);
			Assert.InRange(WeatherManager.temperature, -20.0f, 5.0f);
			Assert.InRange(WeatherManager.visibility, 0.05f, 1.0f);
			Assert.Equal((1.0f - WeatherManager.visibility) * 8.0f, vignetting.intensity, 1);

			// pause stops it
			CoreManager.Pause();
			time = weather.m_time;
			host.Execute("wait 5");
			Assert.Equal(time, weather.m_time);
			Assert.False(weather.m_windLightSource.isPlaying || weather.m_windMediumSource.isPlaying || weather.m_windHighSource.isPlaying);
			CoreManager.Resume();

			// night: the sun is down, the ambient dark
			weather.m_time = 0.95f;
			host.Execute("wait 1");
			Assert.False(weather.m_sun.enabled);

			// saved with the game and loaded back
			string file = Path.Combine(Application.persistentDataPath, "weather.dat");
			JSON.Save(file, weather.Serialize());
			float savedTime = weather.m_time, savedGameTime = WeatherManager.gameTime, savedPhase = weather.phase;
			host.Execute("wait 3");
			Assert.True(weather.Deserialize(JSON.Load(file)));
			Assert.Equal(savedTime, weather.m_time, 3);
			Assert.Equal(savedGameTime, WeatherManager.gameTime, 3);
			Assert.Equal(savedPhase, weather.phase);
		}

		[Fact]
		public void HitsSplatBloodWithinTheQualityLimit()
		{
			Host.GameHost host = Start();
			Place<TerrainManager>(host, "world/terrain", new Vector3(-500.0f, 0.0f, -500.0f));
			DecalManager decals = Place<DecalManager>(host, "core/_Weather", Vector3.zero);

			// medium effects: up to 64 splats (the newest is drawn before the oldest goes)
			for (int i = 0; i < 70; ++i)
				DecalManager.Splat(MaterialType.Blood, new Vector3(i * 0.1f, 0.25f, 0.0f), new Vector3(1.0f, 1.5f, 1.0f));
			DS_Decals blood = decals.transform.Find("blood_splatter(Clone)").GetComponent<DS_Decals>();
			Assert.Equal(65, blood.DecalCount);
			Assert.Equal(65 * 4, blood.DecalsMeshRenderers[0].MeshFilter.sharedMesh.vertices.Length);
			DecalManager.Splat(MaterialType.AlienOrganic, Vector3.zero, Vector3.one);
			Assert.Equal(1, decals.transform.Find("alien_organic_splatter(Clone)").GetComponent<DS_Decals>().DecalCount);

			// low effects clear them and splat nothing
			SetEffects(host, "Low");
			host.Frame();
			Assert.Null(decals.transform.Find("blood_splatter(Clone)"));
			DecalManager.Splat(MaterialType.Blood, Vector3.zero, Vector3.one);

			// high effects prepare them again, up to 96
			SetEffects(host, "High");
			for (int i = 0; i < 100; ++i)
				DecalManager.Splat(MaterialType.Blood, new Vector3(i * 0.1f, 0.25f, 0.0f), new Vector3(1.0f, 1.5f, 1.0f));
			Assert.Equal(97, decals.transform.Find("blood_splatter(Clone)").GetComponent<DS_Decals>().DecalCount);
		}

		[Fact]
		public void TriggersTrackAreasAndFadeWalls()
		{
			Host.GameHost host = Start();

			// an area trigger tracks what enters and leaves
			AreaTrigger area = Place<AreaTrigger>(host, "world/area_trigger", new Vector3(0.0f, 1.5f, 0.0f));
			GameObject mover = new GameObject("Mover", typeof(BoxCollider), typeof(Rigidbody), typeof(AreaProbe));
			mover.GetComponent<Rigidbody>().isKinematic = true;
			mover.transform.position = new Vector3(10.0f, 1.0f, 0.0f);
			host.Execute("wait 0.1");
			Assert.Empty(area.objects);
			mover.transform.position = new Vector3(0.5f, 1.0f, 0.0f);
			host.Execute("wait 0.1");
			Assert.Contains(mover.GetComponent<AreaProbe>(), area.objects);
			mover.transform.position = new Vector3(10.0f, 1.0f, 0.0f);
			host.Execute("wait 0.1");
			Assert.Empty(area.objects);

			// a see-through wall fades to 0.35 with the transparent shader and back
			TransparentTrigger wall = Place<TransparentTrigger>(host, "world/transparent_wall", new Vector3(0.0f, 1.5f, 5.0f));
			Material material = wall.transform.parent.GetComponent<Renderer>().material;
			Shader normal = material.shader;
			wall.Activate(ActivationType.Activation);
			host.Frame();
			Assert.Equal("transparent_diffuse", material.shader.name);
			Assert.InRange(material.color.a, 0.36f, 0.99f);
			host.Execute("wait 0.5");
			Assert.Equal(0.35f, material.color.a);
			wall.Activate(ActivationType.Deactivation);
			host.Execute("wait 0.5");
			Assert.Equal(1.0f, material.color.a);
			Assert.Same(normal, material.shader);

			// the tiled texture plays 4 x 2 frames at 8 a second, twice, then hides
			TiledTextureAnimation tiled = Place<TiledTextureAnimation>(host, "world/tiled_texture", Vector3.zero);
			Material frames = tiled.GetComponent<Renderer>().sharedMaterial;
			Assert.True(tiled.isPlaying);
			Assert.Equal(new Vector2(0.25f, 0.5f), frames.GetTextureScale("_MainTex"));
			host.Execute("wait 0.3");
			Assert.Equal(new Vector2(0.5f, 0.5f), frames.GetTextureOffset("_MainTex"));
			host.Execute("wait 0.5");
			Assert.Equal(new Vector2(0.5f, 0.0f), frames.GetTextureOffset("_MainTex"));
			host.Execute("wait 1.5");
			Assert.False(tiled.isPlaying);
			Assert.False(tiled.GetComponent<Renderer>().enabled);
		}

		[Fact]
		public void SnowDustFollowsTheCameraAndQuality()
		{
			Host.GameHost host = Start();
			Place<WeatherManager>(host, "core/_Weather", Vector3.zero).Prepare();
			Vector3 eye = Camera(host).position;

			// the near area's edge 12.5 m from the camera, the other one 72.5 m
			SnowDustManager dust = Place<SnowDustManager>(host, "weather/snow_dust", new Vector3(eye.x + 17.5f, 0.0f, eye.z));
			GameObject near = dust.transform.Find("Area 1").gameObject, far = dust.transform.Find("Area 2").gameObject;

			// medium effects: on within 13 m of the camera, emitting by the weather's phase
			host.Execute("wait 0.5");
			Assert.True(near.activeSelf);
			Assert.False(far.activeSelf);
			ParticleSystem particles = near.GetComponent<ParticleSystem>();
			Assert.True(particles.isPlaying);
			AnimationCurve rate = near.GetComponent<SnowDustArea>().m_emissionRate;
			float phase = WeatherManager.instance.phase;
			Assert.InRange(particles.emissionRate, rate.Evaluate(phase - 0.05f) * 0.5f, rate.Evaluate(phase + 0.05f) * 0.5f);

			// low effects: within 12 m only
			SetEffects(host, "Low");
			host.Execute("wait 0.5");
			Assert.False(near.activeSelf);

			// high effects: within 14 m
			SetEffects(host, "High");
			host.Execute("wait 0.5");
			Assert.True(near.activeSelf);
			Assert.False(far.activeSelf);
		}

		[Fact]
		public void FootstepsSoundNearTheListenerAndPrintTheTerrain()
		{
			Host.GameHost host = Start();
			Place<TerrainManager>(host, "world/terrain", new Vector3(-500.0f, 0.0f, -500.0f));
			FootStepManager steps = Place<FootStepManager>(host, "core/_Weather", Vector3.zero);
			DS_Decals prints = steps.transform.Find("foot_prints(Clone)").GetComponent<DS_Decals>();

			GameObject go = new GameObject("Walker");
			go.SetActive(false);
			AudioSource source = go.AddComponent<AudioSource>();
			StepProbe walker = go.AddComponent<StepProbe>();
			walker.m_footStepsAudioSource = source;
			foreach (string leg in new[] { "Left", "Right" })
			{
				GameObject foot = new GameObject(leg);
				foot.transform.parent = go.transform;
				walker.m_legsPivots.Add(foot.transform);
			}
			go.SetActive(true);
			walker.Walk();
			go.transform.position = new Vector3(2.0f, 0.0f, 0.0f);

			// a step on the snowy terrain near the listener sounds; a character's own step leaves no print
			walker.OnFootStep(0);
			Assert.True(source.isPlaying);
			Assert.Equal(0, prints.DecalCount);

			// the player's steps print the terrain (the leg's uv rectangle), also out of hearing
			source.Stop();
			go.transform.position = new Vector3(20.0f, 0.0f, 0.0f);
			FootStepManager.FootStep(walker, 1, true, true);
			Assert.False(source.isPlaying);
			Assert.Equal(1, prints.DecalCount);
			Assert.Equal(prints.uvRectangles[1].lowerLeftUV, prints.DecalsMeshRenderers[0].MeshFilter.sharedMesh.uv[0]);

			// low effects: no prints
			SetEffects(host, "Low");
			host.Frame();
			Assert.Null(steps.transform.Find("foot_prints(Clone)"));
			FootStepManager.FootStep(walker, 0, true, true);
			Assert.Null(steps.transform.Find("foot_prints(Clone)"));
		}
	}
}
