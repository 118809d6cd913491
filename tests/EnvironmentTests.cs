using System.IO;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class EnvironmentTests
	{

		private static string NewDataPath()
		{
			return Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
		}

		// Starts the game and begins a new one from the main menu (the player in the start scene).
		private static Host.GameHost NewGame(string path)
		{
			Host.GameHost host = new Host.GameHost(path, TextWriter.Null);
			host.Execute("click _Scene/_MainMenu/NewGame");
			host.Execute("wait 0.5");
			return host;
		}

		// The effects quality, from the in-game menu's options.
		private static void SetEffects(Host.GameHost host, string quality)
		{
			host.Execute("key Escape");
			host.Execute("click _Scene/_MainMenu/Options");
			host.Execute("click Options/Video/Effects");
			host.Execute("click Options/Video/Effects/Drop-down List/" + quality);
			host.Execute("click Options/Save");
			host.Execute("click _Scene/_MainMenu/Resume");
		}

		// A prefab placed in the level, as the host's place command does.
		private static T Place<T>(Host.GameHost host, string prefab, Vector3 p) where T : Component
		{
			// The invariant culture keeps the decimal separator a point whatever the machine's
			// locale.
			host.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, "place {0} {1} {2} {3}", prefab, p.x, p.y, p.z));
			// This finds the placed object by the prefab's own name, so the placed instance has to
			// carry that name.
			return GameObject.Find(((GameObject)Resources.Load(prefab)).name).GetComponentInChildren<T>();
		}

		[Fact]
		public void WeatherRunsWithTheGameTimeAndSaves()
		{
			string path = NewDataPath();
			Host.GameHost host = NewGame(path);
			WeatherManager weather = WeatherManager.instance;
			Vignetting vignetting = PlayerCamera.instance.GetComponent<Vignetting>();

			// game time and day length: from 0.35 of the day (8:24), the sun up
			float time = weather.m_time, gameTime = WeatherManager.gameTime, startTime = time, startGameTime = gameTime;
			host.Execute("wait 20");
			// The time is a fraction of a day, so 20 s of play adds 20 / dayLength.
			Assert.Equal(time + 20.0f / WeatherManager.dayLength, weather.m_time, 3);
			Assert.Equal(gameTime + 20.0f / WeatherManager.dayLength, WeatherManager.gameTime, 3);
			Assert.True(weather.m_sun.enabled);
			Assert.True(weather.m_sun.intensity > 0.0f);

			// a phase scheme runs: snow and wind follow the phase, temperature the time and the phase, the camera the visibility
			Assert.True((int)weather.Serialize()["current_phase_scheme"] >= 1);
			Assert.True(weather.m_snowSystem.emissionRate > 0.0f);
			Assert.True(weather.m_windLightSource.isPlaying || weather.m_windMediumSource.isPlaying || weather.m_windHighSource.isPlaying);
			Assert.InRange(WeatherManager.temperature, -20.0f, 5.0f);
			Assert.InRange(WeatherManager.visibility, 0.05f, 1.0f);
			// The vignetting is (1 - visibility) * 8, so a visibility of 0.75 gives 2.
			Assert.Equal((1.0f - WeatherManager.visibility) * 8.0f, vignetting.intensity, 1);

			// the in-game menu pauses it
			host.Execute("key Escape");
			time = weather.m_time;
			host.Execute("wait 5");
			Assert.Equal(time, weather.m_time);
			Assert.False(weather.m_windLightSource.isPlaying || weather.m_windMediumSource.isPlaying || weather.m_windHighSource.isPlaying);
			host.Execute("click _Scene/_MainMenu/Resume");

			// in a house: the light of its floor, less of the wind
			Place<TerrainManager>(host, "prefabs/world/terrain", new Vector3(-500.0f, 0.0f, -500.0f));
			Player.instance.position = new Vector3(0.0f, 0.05f, 0.0f);
			BuildingFloor floor = Place<BuildingFloor>(host, "prefabs/world/house", Vector3.zero);
			host.Execute("wait 2");
			Assert.True(Player.instance.isInBuilding);
			Color ambient = weather.m_ambient.Evaluate(weather.m_time) * floor.GetAmbient(weather.m_time);
			Assert.Equal(ambient.r, RenderSettings.ambientLight.r, 2);
			Assert.Equal(ambient.b, RenderSettings.ambientLight.b, 2);
			float wind = Mathf.Max(weather.m_windLightSource.volume, weather.m_windMediumSource.volume, weather.m_windHighSource.volume);
			// Inside a building the wind stays under 0.3 of the background volume.
			Assert.InRange(wind, 0.0f, 0.3f * Audio.backgroundVolume);

			// night: the sun is down
			weather.m_time = 0.95f;
			host.Execute("wait 1");
			Assert.False(weather.m_sun.enabled);

			// saved when leaving the game, loaded back on continue
			time = weather.m_time;
			gameTime = WeatherManager.gameTime;
			host.Execute("key Escape");
			host.Execute("click _Scene/_MainMenu/Leave");
			host.Execute("wait 0.5");
			host = new Host.GameHost(path, TextWriter.Null);
			// The new host has not read the save yet, so its time still differs from the saved
			// one.
			Assert.NotEqual(time, WeatherManager.instance.m_time, 3);
			host.Execute("click _Scene/_MainMenu/Continue");
			host.Execute("wait 0.5");
			Assert.Equal(time, WeatherManager.instance.m_time, 2);
			Assert.Equal(gameTime, WeatherManager.gameTime, 2);

			// a new game after it starts from the weather's start, as the first one does
			host.Execute("key Escape");
			host.Execute("click _Scene/_MainMenu/Leave");
			host.Execute("click _Scene/_MainMenu/NewGame");
			host.Execute("wait 0.5");
			// A new game must not carry over the time saved by the previous one.
			Assert.Equal(startTime, WeatherManager.instance.m_time, 3);
			Assert.Equal(startGameTime, WeatherManager.gameTime, 3);
		}

		[Fact]
		public void HitsSplatBloodWithinTheQualityLimit()
		{
			Host.GameHost host = NewGame(NewDataPath());
			Place<TerrainManager>(host, "prefabs/world/terrain", new Vector3(-500.0f, 0.0f, -500.0f));
			DecalManager decals = DecalManager.instance;

			// medium effects: up to 64 splats (the newest is drawn before the oldest goes)
			for (int i = 0; i < 70; ++i)
				DecalManager.Splat(MaterialType.Blood, new Vector3(i * 0.1f, 0.25f, 0.0f), new Vector3(1.0f, 1.5f, 1.0f));
			DS_Decals blood = decals.transform.Find("blood_splatter(Clone)").GetComponent<DS_Decals>();
			// 70 splats against a limit of 64 leave 65, and each decal has 4 vertices, so the mesh
			// holds 260.
			Assert.Equal(65, blood.DecalCount);
			Assert.Equal(65 * 4, blood.DecalsMeshRenderers[0].MeshFilter.sharedMesh.vertices.Length);
			DecalManager.Splat(MaterialType.AlienOrganic, Vector3.zero, Vector3.one);
			Assert.Equal(1, decals.transform.Find("alien_organic_splatter(Clone)").GetComponent<DS_Decals>().DecalCount);

			// in a building the floor keeps its own splats, shown and hidden with it
			BuildingFloor floor = Place<BuildingFloor>(host, "prefabs/world/house", new Vector3(20.0f, 0.0f, 0.0f));
			DecalManager.Splat(MaterialType.Blood, new Vector3(20.0f, 0.25f, 0.0f), new Vector3(1.0f, 1.5f, 1.0f));
			DS_Decals inside = floor.transform.Find("blood_splatter(Clone)").GetComponent<DS_Decals>();
			Assert.Equal(1, inside.DecalCount);
			// A splat inside the house goes to the floor, and the outdoor count stays at 65.
			Assert.Equal(65, blood.DecalCount);
			floor.visible = false;
			Assert.False(inside.DecalsMeshRenderers[0].gameObject.activeSelf);

			// low effects clear them and splat nothing
			SetEffects(host, "Low");
			// One frame lets the quality change clear the decals.
			host.Frame();
			Assert.Null(decals.transform.Find("blood_splatter(Clone)"));
			DecalManager.Splat(MaterialType.Blood, Vector3.zero, Vector3.one);

			// high effects prepare them again, up to 96
			SetEffects(host, "High");
			for (int i = 0; i < 100; ++i)
				DecalManager.Splat(MaterialType.Blood, new Vector3(i * 0.1f, 0.25f, 0.0f), new Vector3(1.0f, 1.5f, 1.0f));
			// 100 splats against a limit of 96 leave 97.
			Assert.Equal(97, decals.transform.Find("blood_splatter(Clone)").GetComponent<DS_Decals>().DecalCount);
		}

		[Fact]
		public void TriggersTrackAreasAndFadeWalls()
		{
			Host.GameHost host = NewGame(NewDataPath());
			Place<TerrainManager>(host, "prefabs/world/terrain", new Vector3(-500.0f, 0.0f, -500.0f));
			Player player = Player.instance;
			player.position = new Vector3(0.0f, 0.05f, 0.0f);
			host.Execute("wait 0.5");

			// an area trigger 3..7 m ahead tracks the player walking in and out
			AreaTrigger area = Place<AreaTrigger>(host, "prefabs/world/area_trigger", new Vector3(0.0f, 1.5f, 5.0f));
			Assert.Empty(area.objects);
			host.Execute("hold W");
			// The timing relies on the walk taking the player past 3 m within 1 s and past 7 m by
			// 2.5 s.
			host.Execute("wait 1");
			Assert.Contains(player, area.objects);
			host.Execute("wait 1.5");
			Assert.Empty(area.objects);
			host.Execute("release W");

			// a see-through wall between the player and the camera fades to 0.35 with the transparent shader, and back
			TransparentTrigger wall = Place<TransparentTrigger>(host, "prefabs/world/transparent_wall", (player.center + PlayerCamera.instance.center) * 0.5f);
			Material material = wall.transform.parent.GetComponent<Renderer>().material;
			Assert.Equal("transparent_diffuse", material.shader.name);
			// Right after placement the fade is still in progress, so the alpha is between its two
			// ends.
			Assert.InRange(material.color.a, 0.36f, 0.99f);
			host.Execute("wait 0.5");
			Assert.Equal(0.35f, material.color.a);
			// Moved 10 m sideways, the wall is no longer between the player and the camera.
			wall.transform.parent.position += new Vector3(10.0f, 0.0f, 0.0f);
			host.Execute("wait 0.5");
			Assert.Equal(1.0f, material.color.a);
			Assert.Equal("Diffuse", material.shader.name);

			// with a deferred deactivation it waits that long once, then fades back as fast
			wall.m_deferredDeactivation = 0.2f;
			wall.transform.parent.position -= new Vector3(10.0f, 0.0f, 0.0f);
			host.Execute("wait 0.5");
			Assert.Equal(0.35f, material.color.a);
			wall.transform.parent.position += new Vector3(10.0f, 0.0f, 0.0f);
			host.Execute("wait 0.1");
			// 0.1 s into a 0.2 s deferral, the wall still holds its faded alpha.
			Assert.Equal(0.35f, material.color.a);
			host.Execute("wait 0.4");
			Assert.Equal(1.0f, material.color.a);

			// the tiled texture plays 4 x 2 frames at 8 a second, twice, then hides
			TiledTextureAnimation tiled = Place<TiledTextureAnimation>(host, "prefabs/world/tiled_texture", Vector3.zero);
			Material frames = tiled.GetComponent<Renderer>().sharedMaterial;
			Assert.True(tiled.isPlaying);
			Assert.Equal(new Vector2(0.25f, 0.5f), frames.GetTextureScale("_MainTex"));
			// The component works on its own copy of the material, so the loaded resource keeps a
			// scale of 1.
			Assert.Equal(Vector2.one, Resources.Load<Material>("materials/effects/flame").GetTextureScale("_MainTex")); // its own copy
			host.Execute("wait 0.3");
			// At 8 frames a second, 0.3 s is frame 2: column 2 of 4 gives x 0.5, and the top row
			// gives y 0.5. At 0.8 s it is frame 6, the bottom row, so (0.5, 0).
			Assert.Equal(new Vector2(0.5f, 0.5f), frames.GetTextureOffset("_MainTex"));
			host.Execute("wait 0.5");
			Assert.Equal(new Vector2(0.5f, 0.0f), frames.GetTextureOffset("_MainTex"));
			host.Execute("wait 1.5");
			// Two plays of 8 frames take 2 s, and 2.3 s have passed.
			Assert.False(tiled.isPlaying);
			Assert.False(tiled.GetComponent<Renderer>().enabled);
		}

		[Fact]
		public void SnowDustFollowsTheCameraAndQuality()
		{
			Host.GameHost host = NewGame(NewDataPath());
			Vector3 eye = PlayerCamera.instance.position;

			// the near area's edge 12.5 m from the camera, the other one 72.5 m
			SnowDustManager dust = Place<SnowDustManager>(host, "prefabs/world/snow_dust", new Vector3(eye.x + 17.5f, 0.0f, eye.z));
			GameObject near = dust.transform.Find("Area 1").gameObject, far = dust.transform.Find("Area 2").gameObject;

			// medium effects: on within 13 m of the camera, emitting by the weather's phase
			host.Execute("wait 0.5");
			Assert.True(near.activeSelf);
			Assert.False(far.activeSelf);
			ParticleSystem particles = near.GetComponent<ParticleSystem>();
			Assert.True(particles.isPlaying);
			AnimationCurve rate = near.GetComponent<SnowDustArea>().m_emissionRate;
			float phase = WeatherManager.instance.phase;
			// The rate is half the area's curve at the phase. The phase window of 0.05 either side
			// allows for the phase moving during the wait.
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
			Host.GameHost host = NewGame(NewDataPath());
			Place<TerrainManager>(host, "prefabs/world/terrain", new Vector3(-500.0f, 0.0f, -500.0f));
			DS_Decals prints = FootStepManager.instance.transform.Find("foot_prints(Clone)").GetComponent<DS_Decals>();
			Player player = Player.instance;
			player.position = new Vector3(0.0f, 0.05f, 0.0f);
			host.Execute("wait 0.5");

			// steps on the snowy terrain: heard near the listener (with the player), printed with the leg's uv rectangle
			host.Execute("hold W");
			host.Execute("wait 1");
			Assert.True(player.footStepAudioSource.isPlaying);
			Assert.InRange(prints.DecalCount, 1, 10);
			Vector2 uv = prints.DecalsMeshRenderers[0].MeshFilter.sharedMesh.uv[0];
			// The first vertex's uv has to start one of the first two rectangles.
			Assert.True(uv == prints.uvRectangles[0].lowerLeftUV || uv == prints.uvRectangles[1].lowerLeftUV);

			// far from the origin: the listener goes with the player, still heard and printed
			player.position = new Vector3(0.0f, 0.05f, 30.0f);
			int count = prints.DecalCount;
			host.Execute("wait 1.5");
			Assert.True(player.footStepAudioSource.isPlaying);
			Assert.True(prints.DecalCount > count);

			// on an invisible collision mesh over the terrain (no renderer): printed as well
			GameObject collision = new GameObject("collision");
			collision.layer = Consts.L_TERRAIN;
			Mesh mesh = new Mesh();
			mesh.vertices = new Vector3[] { new Vector3(-5.0f, 0.0f, -5.0f), new Vector3(5.0f, 0.0f, -5.0f), new Vector3(-5.0f, 0.0f, 20.0f), new Vector3(5.0f, 0.0f, 20.0f) };
			collision.AddComponent<MeshCollider>().sharedMesh = mesh;
			// The mesh sits 2 cm above the terrain, spans 10 m across and 25 m along z around the
			// player, and has no renderer.
			collision.transform.position = new Vector3(player.position.x, 0.02f, player.position.z);
			host.Execute("wait 0.1");
			// Counted after a 0.1 s wait, so prints from steps already under way are not counted.
			count = prints.DecalCount;
			host.Execute("wait 1");
			Assert.True(prints.DecalCount > count);
			host.Execute("release W");

			// low effects: no prints
			SetEffects(host, "Low");
			// Low effects remove the prints object at once, and walking does not bring it back.
			Assert.Null(FootStepManager.instance.transform.Find("foot_prints(Clone)"));
			host.Execute("hold W");
			host.Execute("wait 1");
			Assert.Null(FootStepManager.instance.transform.Find("foot_prints(Clone)"));
		}
	}
}
