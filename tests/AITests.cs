using System.IO;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AITests
	{
		private readonly Xunit.Abstractions.ITestOutputHelper m_out;
		public AITests(Xunit.Abstractions.ITestOutputHelper o) { m_out = o; }
		private Host.GameHost m_host;
		private Player m_player;

		// A level without a scene: the host's start, a floor, the path graph written by the game's WorldGraph and read back as
		// PathManager loads it, the noise manager and a plain player (101000) standing at the point. The graph is a 1 m grid
		// over x 40..60, z 40..70 (coordinates >= 0, as WorldGraph's areas need).
		private Player World(Vector3 playerPosition)
		{
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			m_host = new Host.GameHost(path, TextWriter.Null);
			UnityEngine.Random.seed = 7;
			Video.effectsQuality = QualityType.Low;
			new GameObject("_Noise", typeof(NoiseManager));

			GameObject floor = new GameObject("Floor");
			floor.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
			floor.transform.position = new Vector3(50, -0.5f, 50);

			AstarPath astar = new GameObject("_Path", typeof(AstarPath), typeof(PathManager)).GetComponent<AstarPath>();
			WorldGraph graph = (WorldGraph)astar.astarData.AddGraph(typeof(WorldGraph));
			WorldGraphNode[,] nodes = new WorldGraphNode[21, 31];
			for (int x = 0; x <= 20; x++)
				for (int z = 0; z <= 30; z++)
					nodes[x, z] = graph.AddNode(new Vector3(40 + x, 0, 40 + z));
			for (int x = 0; x <= 20; x++)
				for (int z = 0; z <= 30; z++)
					for (int dx = 0; dx <= 1; dx++)
						for (int dz = -1; dz <= 1; dz++)
						{
							if ((dx == 0 && dz <= 0) || x + dx > 20 || z + dz < 0 || z + dz > 30)
								continue;
							WorldGraph.AddConnection(nodes[x, z], nodes[x + dx, z + dz], (uint)(nodes[x, z].position - nodes[x + dx, z + dz].position).costMagnitude);
						}
			astar.astarData.DeserializeGraphs(astar.astarData.SerializeGraphs());

			GameObject go = new GameObject("Player");
			go.SetActive(false);
			go.layer = Consts.L_PLAYER;
			go.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
			go.AddComponent<FogOfWar>();
			m_player = go.AddComponent<StasMosin>();
			m_player.enabled = false;
			go.transform.position = playerPosition;
			go.SetActive(true);
			m_player.Spawn(ObjectTools.CreateBaseEntityData(101000));
			return m_player;
		}

		private static Gaunt SpawnGaunt(Vector3 position, float yaw)
		{
			return (Gaunt)ObjectTools.SpawnBaseEntity(ObjectTools.CreateBaseEntityData(301001), position, Quaternion.Euler(0, yaw, 0));
		}

		// Runs frames until the condition holds (false when the time is up).
		private bool WaitFor(System.Func<bool> condition, float seconds)
		{
			for (float t = 0.0f; t < seconds; t += Host.GameHost.FRAME_TIME)
			{
				if (condition())
					return true;
				m_host.Frame();
			}
			return condition();
		}

		// A wall as high as the hip (it stops walking, not sight) that the path graph avoids, as a placed prop marks it.
		private static void Wall(Vector3 center, Vector3 size)
		{
			GameObject wall = new GameObject("Wall");
			wall.layer = Consts.L_INVISIBLE_OBSTACLE;
			wall.AddComponent<BoxCollider>().size = size;
			wall.transform.position = center;
			PathManager.instance.UpdatePathArea(new UpdatePathData(new Bounds(center, size + new Vector3(0.5f, 0, 0.5f)), false));
		}

		[Fact]
		public void GauntIdlesWandersThenFollowsThePlayerAroundAWall()
		{
			Player player = World(new Vector3(50, 0, 30));
			Gaunt gaunt = SpawnGaunt(new Vector3(50, 0, 50), 0);

			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.Idle, 0.2f));
			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.Walk, 20.0f));
			Assert.True(WaitFor(() => Vector3.Distance(gaunt.position, new Vector3(50, 0, 50)) > 1.0f, 10.0f));

			// The player comes in sight beyond the wall: a Gaunt goes round its end (x > 55) and reaches the player.
			ObjectTools.DespawnBaseEntity(gaunt);
			Wall(new Vector3(50, 0.4f, 60), new Vector3(10, 0.8f, 1));
			player.transform.position = new Vector3(50, 0, 64);
			gaunt = SpawnGaunt(new Vector3(50, 0, 56), 0);
			float maxX = 0.0f;
			Assert.True(WaitFor(() => { maxX = Mathf.Max(maxX, Mathf.Abs(gaunt.position.x - 50)); return gaunt.activeState == FSMStateType.MeleeAttack; }, 30.0f));
			Assert.True(maxX > 5.0f);
			Assert.True(gaunt.position.z > 61.0f);
		}

		[Fact]
		public void GauntHitsThePlayerInRangeWithAPauseBetweenBlows()
		{
			Player player = World(new Vector3(50, 0, 52.5f));
			Gaunt gaunt = SpawnGaunt(new Vector3(50, 0, 50), 0);

			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.MeleeAttack, 1.0f));
			Assert.True(WaitFor(() => player.health < player.maxHealth, 4.0f));
			float first = CoreManager.time, health = player.health;
			Assert.True(WaitFor(() => player.health < health, 5.0f));
			Assert.True(CoreManager.time - first >= 2.0f);
		}

		[Fact]
		public void GauntDiesFromThePlayersShotsWithRagdollSoundAndLoot()
		{
			Player player = World(new Vector3(50, 0, 60));
			Gaunt gaunt = SpawnGaunt(new Vector3(50, 0, 50), 180);
			AudioSource voice = gaunt.GetComponent<AudioSource>();

			for (int i = 0; i < 4 && !gaunt.isDead; i++)
			{
				BulletData bullet = ObjectTools.CreateBaseEntityData(701001) as BulletData;
				bullet.damage = 25.0f;
				bullet.range = 25.0f;
				bullet.speed = 300.0f;
				Bullet.Spawn(bullet, new TargetData(gaunt), player, player.center);
				WaitFor(() => false, 0.3f);
			}

			Assert.True(gaunt.isDead);
			Assert.Equal(FSMStateType.Dead, gaunt.activeState);
			Assert.True(voice.isPlaying);
			Assert.False(gaunt.GetComponent<Animator>().enabled);
			foreach (Rigidbody body in gaunt.m_ragdollBodies)
				Assert.False(body.isKinematic);
			Assert.NotNull(gaunt.m_ragdollJoints[0].connectedBody);
			Assert.Equal(Consts.L_OBJECT, gaunt.m_rootBodyPart.gameObject.layer);
			Assert.True(gaunt.canHighlight);
			Assert.NotNull(gaunt.chrData.inventory.Find(603005));

		}
	
		[Fact]
		public void GauntGoesToLookWhereItHearsANoise()
		{
			World(new Vector3(50, 0, 30));
			Gaunt gaunt = SpawnGaunt(new Vector3(50, 0, 50), 180);
			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.Idle, 0.2f));

			// A shot behind it (out of sight): it goes to the place and looks round.
			NoiseManager.NoiseEvent(new NoiseData(new Vector3(55, 0, 58), 15.0f));
			Assert.Equal(FSMStateType.SeekNoise, gaunt.activeState);
			Assert.True(WaitFor(() => gaunt.activeState != FSMStateType.SeekNoise, 15.0f));
			Assert.True(Vector3.Distance(gaunt.position, new Vector3(55, 0, 58)) < 1.5f);

			// A radio playing (a lasting source the manager lets it search for): it goes to it.
			GameObject go = new GameObject("Radio");
			go.SetActive(false);
			go.layer = Consts.L_ENTITY;
			go.AddComponent<AudioSource>();
			go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.5f, 0.3f);
			Radio radio = go.AddComponent<Radio>();
			go.transform.position = new Vector3(50, 0.25f, 52);
			go.SetActive(true);
			radio.Spawn(ObjectTools.CreateBaseEntityData(805001));
			radio.radioData.Recharge(1.0f);
			radio.radioData.Activate(true, null);
			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.SeekNoise, 1.0f));
			Assert.True(WaitFor(() => Vector3.Distance(gaunt.position, radio.position) < 1.5f, 15.0f));
			radio.Despawn();
		}

		[Fact]
		public void GauntSpitsAtThePlayerAtRange()
		{
			Player player = World(new Vector3(50, 0, 58));
			Gaunt gaunt = SpawnGaunt(new Vector3(50, 0, 50), 180);

			// Shots make it angry: it spits more readily.
			for (int i = 0; i < 4; i++)
			{
				BulletData bullet = ObjectTools.CreateBaseEntityData(701001) as BulletData;
				bullet.damage = 1.0f;
				bullet.range = 25.0f;
				bullet.speed = 300.0f;
				Bullet.Spawn(bullet, new TargetData(gaunt), player, player.center);
				m_host.Frame();
			}

			Bullet spit = null;
			Assert.True(WaitFor(() => (spit = System.Array.Find(Object.FindObjectsOfType<Bullet>(), b => b.owner == gaunt)) != null, 10.0f));
			Assert.Equal(701002, spit.bulletData.id);
			Assert.Equal(FSMStateType.RangedAttack, gaunt.activeState);
			Assert.True(ObjectTools.Distance(gaunt, player) >= 4.0f);
			Assert.True(WaitFor(() => player.health < player.maxHealth, 2.0f));
		}

		[Fact]
		public void GauntFadesInWhenRevealedAndOutWhenNot()
		{
			Player player = World(new Vector3(50, 0, 24));
			Gaunt gaunt = SpawnGaunt(new Vector3(50, 0, 50), 90);
			Renderer body = gaunt.m_rootRenderer;

			m_host.Frame();
			Assert.False(gaunt.visibility);
			Assert.False(body.enabled);
			Assert.False(gaunt.canAim);

			// The player comes close enough to see it: it fades in, then shows with the visible shader.
			player.transform.position = new Vector3(50, 0, 44);
			m_host.Frame();
			m_host.Frame();
			Assert.True(gaunt.visibility);
			Assert.True(body.enabled);
			Assert.Same(gaunt.m_invisibleShader, body.material.shader);
			Assert.InRange(body.material.color.a, 0.01f, 0.99f);
			Assert.True(WaitFor(() => body.material.shader == gaunt.m_visibleShader, 0.5f));
			Assert.True(gaunt.canAim);

			// The player turns away: it fades out and is hidden.
			player.transform.rotation = Quaternion.Euler(0, 180, 0);
			m_host.Frame();
			Assert.False(gaunt.visibility);
			Assert.True(WaitFor(() => !body.enabled, 0.5f));
			Assert.Equal(0.0f, body.material.color.a);
		}
	}
}
