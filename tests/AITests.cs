using System.IO;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AITests
	{
		private Host.GameHost m_host;

		// The real start: a new game loads the village (its path graph, path/village, comes with it) and puts the player
		// at the origin; the level's ground is placed as the scene would hold it.
		private Player NewGame()
		{
			// Each game gets a new folder named by a fresh GUID, so files one test writes never
			// reach another.
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			m_host = new Host.GameHost(path, TextWriter.Null);
			m_host.Execute("click _Scene/_MainMenu/NewGame");
			m_host.Execute("place prefabs/world/ground 0 0 0");
			m_host.Execute("wait 0.5");
			// The seed is fixed only after the load and the half second of frames, so random draws
			// from here on repeat on every run.
			UnityEngine.Random.seed = 7;
			Video.effectsQuality = QualityType.Low;
			return Player.instance;
		}

		/// <summary>
		/// The gaunt is placed directly with a facing, given as yaw in degrees about the vertical
		/// axis. The cast throws if the data id makes any entity other than a Gaunt.
		/// </summary>
		private static Gaunt SpawnGaunt(Vector3 position, float yaw)
		{
			return (Gaunt)ObjectTools.SpawnBaseEntity(ObjectTools.CreateBaseEntityData(301001), position, Quaternion.Euler(0, yaw, 0));
		}

		// Runs frames until the condition holds (false when the time is up).
		private bool WaitFor(System.Func<bool> condition, float seconds)
		{
			// Time advances in FRAME_TIME steps of game time, not wall time. The condition is
			// checked once more after the loop, so a change made in the last frame still counts.
			for (float t = 0.0f; t < seconds; t += Host.GameHost.FRAME_TIME)
			{
				if (condition())
					return true;
				m_host.Frame();
			}
			return condition();
		}

		private Gaunt Spawn(string at)
		{
			m_host.Execute("spawn 301001 " + at);
			// This returns a Gaunt, not necessarily the one just spawned, so callers keep at most
			// one alive.
			return Object.FindObjectOfType<Gaunt>();
		}

		private void Shoot(Player player, Entity target, float damage)
		{
			BulletData bullet = ObjectTools.CreateBaseEntityData(701001) as BulletData;
			bullet.damage = damage;
			bullet.range = 25.0f;
			bullet.speed = 300.0f;
			Bullet.Spawn(bullet, new TargetData(target), player, player.center);
			// One frame runs before returning, so the shot is already under way when the caller
			// goes on.
			m_host.Frame();
		}

		[Fact]
		public void GauntIdlesWandersThenFollowsThePlayerAroundAFence()
		{
			Player player = NewGame();
			Gaunt gaunt = Spawn("4 0 18");

			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.Idle, 0.2f));
			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.Walk, 20.0f));
			// Being more than 1 m from the spawn point shows it really moved, not just that its
			// state changed.
			Assert.True(WaitFor(() => Vector3.Distance(gaunt.position, new Vector3(4, 0, 18)) > 1.0f, 10.0f));

			// One facing the player beyond a fence placed across its way (placing marks the fence on the path graph): it goes
			// round an end of the fence (x < -8 or x > 1) and reaches the player.
			ObjectTools.DespawnBaseEntity(gaunt);
			m_host.Execute("place prefabs/world/fence -3.5 0 9");
			gaunt = SpawnGaunt(new Vector3(-4, 0, 12.5f), 180);
			// The extremes are gathered inside the condition, so every frame of the approach is
			// sampled, not only the end.
			float minX = -4.0f, maxX = -4.0f;
			Assert.True(WaitFor(() => { minX = Mathf.Min(minX, gaunt.position.x); maxX = Mathf.Max(maxX, gaunt.position.x); return gaunt.activeState == FSMStateType.MeleeAttack; }, 30.0f));
			Assert.True(minX < -8.0f || maxX > 1.0f);
			// The fence stands at z 9 and the gaunt starts at 12.5, so z below 8 shows it got past
			// to the player's side.
			Assert.True(gaunt.position.z < 8.0f);
		}

		// The shortest way over the village's path graph (2 m grid) from one point to another: its nodes
		private int PathNodes(Vector3 from, Vector3 to)
		{
			Pathfinding.ABPath path = Pathfinding.ABPath.Construct(from, to, null);
			AstarPath.StartPath(path);
			// A search not done within 0.5 s of frames fails here, so a half-made path is never
			// counted.
			Assert.True(WaitFor(() => path.IsDone(), 0.5f));
			return path.path.Count;
		}

		[Fact]
		public void PathGraphEditsKeepEachAreaAndConnectionCost()
		{
			NewGame();
			WorldGraph graph = WorldGraph.instance;
			// nodes added in two areas of different rows (25 m areas, 40 to a row) each go to their own area
			int areas = System.Array.FindAll(graph.m_pNodesAreas, a => a != null).Length;
			// Both points must fall in areas that hold no node yet, or the count rises by less
			// than two.
			graph.AddNode(new Vector3(260, 0, 10));
			graph.AddNode(new Vector3(-370, 0, 30));
			Assert.Equal(areas + 2, System.Array.FindAll(graph.m_pNodesAreas, a => a != null).Length);
			WorldGraphNode node = graph.GetNode(new Vector3(0.25f, 0, 0.25f), null);
			Vector3 north = new Vector3(0.25f, 0, 2.25f), east = new Vector3(2.25f, 0, 0.25f);

			// the step east made dear (deep snow, say) and the one west taken away: north is still one plain step
			WorldGraph.AddConnection(node, graph.GetNode(east, null), 10000);
			WorldGraph.RemoveConnection(node, graph.GetNode(new Vector3(-1.75f, 0, 0.25f), null));
			// Counts include both ends: one step north is 2 nodes, and east by the north is start,
			// north, north-east, east, which is 4.
			Assert.Equal(2, PathNodes(new Vector3(0.25f, 0, 0.25f), north));
			Assert.Equal(4, PathNodes(new Vector3(0.25f, 0, 0.25f), east)); // round by the north
		}

		[Fact]
		public void GauntReachesAndHitsThePlayerAwayFromTheStart()
		{
			Player player = NewGame();
			// The player is moved before the gaunt spawns 3 m off, so the gaunt must find the
			// player at the new place.
			player.position = new Vector3(-10, 0, -10);
			Gaunt gaunt = Spawn("-10 0 -7");

			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.MeleeAttack, 5.0f));
			Assert.True(WaitFor(() => player.health < player.maxHealth, 3.0f));
		}

		[Fact]
		public void GauntHitsThePlayerInRangeWithAPauseBetweenBlows()
		{
			Player player = NewGame();
			Gaunt gaunt = SpawnGaunt(new Vector3(0, 0, 2.5f), 180);

			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.MeleeAttack, 1.0f));
			Assert.True(WaitFor(() => player.health < player.maxHealth, 4.0f));
			// Time and health are taken just after the first blow lands, so the gap measured runs
			// from blow to blow.
			float first = CoreManager.time, health = player.health;
			Assert.True(WaitFor(() => player.health < health, 5.0f));
			Assert.True(CoreManager.time - first >= 2.0f);
		}

		[Fact]
		public void GauntDiesFromThePlayersShotsWithRagdollSoundAndLoot()
		{
			Player player = NewGame();
			Gaunt gaunt = SpawnGaunt(new Vector3(0, 0, 5), 180);
			AudioSource voice = gaunt.GetComponent<AudioSource>();
			AIPathController paths = gaunt.GetComponent<AIPathController>();

			// At most four 25-point shots, 100 in all. The loop stops as soon as it is dead.
			for (int i = 0; i < 4 && !gaunt.isDead; i++)
			{
				paths.StartSearchPath(player.position); // its path to the player still being searched when the shot (in one step at 5 m) comes
				Shoot(player, gaunt, 25.0f);
				// A condition that never holds just runs 0.3 s of frames, and the false result is
				// ignored.
				WaitFor(() => false, 0.3f);
			}

			Assert.True(gaunt.isDead);
			Assert.False(paths.isValid || paths.isSearching); // the search stopped at its death installs no path
			Assert.Equal(FSMStateType.Dead, gaunt.activeState);
			Assert.True(voice.isPlaying);
			Assert.False(gaunt.GetComponent<Animator>().enabled);
			foreach (Rigidbody body in gaunt.m_ragdollBodies)
				Assert.False(body.isKinematic);
			Assert.NotNull(gaunt.m_ragdollJoints[0].connectedBody);
			Assert.True(WaitFor(() => gaunt.m_rootBodyPart.position.y < 0.3f, 1.0f)); // the body comes down to the ground
			Assert.Equal(Consts.L_OBJECT, gaunt.m_rootBodyPart.gameObject.layer);
			Assert.True(gaunt.canHighlight);
			Assert.NotNull(gaunt.chrData.inventory.Find(603005));
		}

		[Fact]
		public void GauntGoesToLookWhereItHearsANoise()
		{
			NewGame();
			Gaunt gaunt = Spawn("6 0 14");
			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.Idle, 0.2f));

			// A shot out of its sight: it goes to the place and looks round.
			NoiseManager.NoiseEvent(new NoiseData(new Vector3(10, 0, 18), 15.0f));
			// This is checked with no frame run, so the state must change within NoiseEvent
			// itself.
			Assert.Equal(FSMStateType.SeekNoise, gaunt.activeState);
			Assert.True(WaitFor(() => gaunt.activeState != FSMStateType.SeekNoise, 15.0f));
			Assert.True(Vector3.Distance(gaunt.position, new Vector3(10, 0, 18)) < 1.5f);

			// A radio playing (a lasting source the manager lets it search for): it goes up to it.
			GameObject go = new GameObject("Radio");
			// The object is kept inactive until its layer, components and position are set, so it
			// becomes active only once, fully built.
			go.SetActive(false);
			go.layer = Consts.L_ENTITY;
			go.AddComponent<AudioSource>();
			go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.5f, 0.3f);
			Radio radio = go.AddComponent<Radio>();
			go.transform.position = new Vector3(14, 0.25f, 16);
			go.SetActive(true);
			radio.Spawn(ObjectTools.CreateBaseEntityData(805001));
			radio.radioData.Recharge(1.0f);
			radio.radioData.Activate(true, null);
			float before = Vector3.Distance(gaunt.position, radio.position);
			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.SeekNoise, 1.0f));
			Assert.True(WaitFor(() => Vector3.Distance(gaunt.position, radio.position) < 2.0f, 15.0f), "dist " + Vector3.Distance(gaunt.position, radio.position) + " state " + gaunt.activeState);
			radio.Despawn();
		}

		[Fact]
		public void GauntSpitsAtThePlayerAtRange()
		{
			Player player = NewGame();
			Gaunt gaunt = SpawnGaunt(new Vector3(0, 0, 8), 180);

			// Shots make it angry: it spits more readily.
			for (int i = 0; i < 4; i++)
				Shoot(player, gaunt, 1.0f);

			Bullet spit = null;
			// The match on owner skips the player's own bullets that are still in flight. The
			// assignment keeps the spit that was found.
			Assert.True(WaitFor(() => (spit = System.Array.Find(Object.FindObjectsOfType<Bullet>(), b => b.owner == gaunt)) != null, 10.0f));
			Assert.Equal(701002, spit.bulletData.id);
			Assert.Equal(FSMStateType.RangedAttack, gaunt.activeState);
			// It starts 8 m from the player at the origin, and the spit must come from at least 4
			// m.
			Assert.True(ObjectTools.Distance(gaunt, player) >= 4.0f);
			Assert.True(WaitFor(() => player.health < player.maxHealth, 2.0f));
		}

		[Fact]
		public void GauntFadesInWhenRevealedAndOutWhenNot()
		{
			Player player = NewGame();
			Gaunt gaunt = SpawnGaunt(new Vector3(2, 0, 25), 0);
			Renderer body = gaunt.m_rootRenderer;

			m_host.Frame();
			Assert.False(gaunt.visibility);
			Assert.False(body.enabled);
			Assert.False(gaunt.canAim);

			// The player comes close: it fades in, then shows with the visible shader.
			player.position = new Vector3(2, 0, 23);
			// After only two frames it is caught mid-fade: the invisible shader is still on and
			// alpha lies strictly between 0.01 and 0.99.
			m_host.Frame();
			m_host.Frame();
			Assert.True(gaunt.visibility);
			Assert.True(body.enabled);
			Assert.Same(gaunt.m_invisibleShader, body.material.shader);
			Assert.InRange(body.material.color.a, 0.01f, 0.99f);
			Assert.True(WaitFor(() => body.material.shader == gaunt.m_visibleShader, 0.5f));
			Assert.True(gaunt.canAim);

			// The player goes back out of sight: it fades out and is hidden.
			player.position = Vector3.zero;
			m_host.Frame();
			Assert.False(gaunt.visibility);
			Assert.True(WaitFor(() => !body.enabled, 0.5f));
			// Once hidden, the alpha must be exactly zero, not merely small.
			Assert.Equal(0.0f, body.material.color.a);
		}

		[Fact]
		public void GauntBreaksAClosedDoorOnItsPath()
		{
			NewGame();
			Gaunt gaunt = SpawnGaunt(new Vector3(0.3f, 0, 7), 180);
			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.Follow, 1.0f));

			// A closed wooden door across its way to the player: it hits the door till it breaks, then goes on through.
			m_host.Execute("spawn 901001 -0.5 0 4");
			Door door = Object.FindObjectOfType<Door>();
			Assert.True(WaitFor(() => gaunt.activeState == FSMStateType.PathObstacle, 1.0f));
			Assert.True(WaitFor(() => door.health < door.maxHealth, 3.0f));
			Assert.True(WaitFor(() => door.isBroken, 15.0f));
			// A broken door that is still shut shows the way was made by breaking it, not opening
			// it.
			Assert.False(door.isOpened);
			// The door is at z 4, so z below 3 means the gaunt went through to the player's side.
			Assert.True(WaitFor(() => gaunt.position.z < 3.0f, 5.0f));
		}
	}
}
