/*
 * Tests the core layer: Value trees saved to JSON and read back, links and signals between
 * CoreObjects, the pausable game clock, UpdatableTimer and the GameHost's typed-command loop.
 * LinkProbe is a CoreObject that records every link callback and signal it gets, and the tests
 * assert on those lists. Every test works in its own new folder from NewDataPath. The assembly
 * turns off test parallelization, so tests that read static state such as CoreManager.time run one
 * at a time.
 */
using System.Collections.Generic;
using System.IO;

using alrato;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Each call to its overrides appends the peers it was given, and OnSignal appends one entry
	/// per signal, so a test reads afterwards what reached this side.
	/// </summary>
	public class LinkProbe : CoreObject
	{
		public List<ILinkable> created = new List<ILinkable>();
		public List<ILinkable> destroyed = new List<ILinkable>();
		public List<string> received = new List<string>();

		public override void OnCreateLink(ILinkable another) { created.Add(another); }
		public override void OnDestroyLinks(List<ILinkable> links) { destroyed.AddRange(links); }

		/// <summary>
		/// Has the handler shape that Tools.ConnectSignal takes here: EmitSignal(7, "hello") on a
		/// connected sender adds "7:hello", and a signal without data adds "7:".
		/// </summary>
		public Value OnSignal(CoreObject sender, int type, params Value[] data)
		{
			received.Add(type + ":" + (data.Length > 0 ? data[0].ToString() : ""));
			return Value.invalid;
		}
	}

	public class CoreTests
	{
		/// <summary>
		/// Every call gives a folder named by a new Guid, which no earlier run can have used, and
		/// creates it before returning.
		/// </summary>
		private static string NewDataPath()
		{
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			Directory.CreateDirectory(path);
			return path;
		}

		[Fact]
		public void JsonRoundTripKeepsTypes()
		{
			ValueDictionary save = new ValueDictionary();
			save["count"] = 3;
			save["health"] = 1.0f;
			save["name"] = "player";
			save["dead"] = false;
			save["position"] = new Vector3(1.5f, 0.0f, -2.0f);
			save["resolution"] = new Vector2i(1024, 768);
			save["curve"] = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 2.0f));
			ValueList items = new ValueList();
			items.Add(new Value(610035));
			save["items"] = items;

			string path = Path.Combine(NewDataPath(), "save.json");
			JSON.Save(path, new Value(save));
			Value loaded = JSON.Load(path);

			Assert.Equal(3, (int)loaded["count"]);
			// Unboxing with (float) throws unless ToObject returns a boxed float, so the number
			// must come back as a float and not as another numeric type.
			Assert.Equal(1.0f, (float)loaded["health"].ToObject());
			Assert.Equal("player", (string)loaded["name"]);
			Assert.False((bool)loaded["dead"]);
			// Assert.Equal goes through Equals, which compares each component exactly, so the
			// position has to come back bit for bit rather than merely within kEpsilon.
			Assert.Equal(new Vector3(1.5f, 0.0f, -2.0f), (Vector3)loaded["position"]);
			// The default of (800, 600) would give 1024 only if the stored resolution was found
			// and read back as a Vector2i.
			Assert.Equal(1024, loaded.ToDictionary().GetValue("resolution", new Vector2i(800, 600)).x);
			Assert.Equal(2.0f, ((AnimationCurve)loaded["curve"]).Evaluate(1.0f), 3);
			Assert.Equal(610035, (int)loaded["items"].ToList()[0]);

			// a Unity asset is held as one; a value that holds no dictionary gives the default asked of it
			Assert.Equal(Value.TYPE_UNITY_OBJECT, new Value(new Mesh()).type);
			Assert.Equal("none", loaded["name"].GetValue<string>("first", "none"));
		}

		[Fact]
		public void LinksAndSignalsReachBothSides()
		{
			// Built only to prepare the game; the instance is not kept.
			new Host.GameHost(NewDataPath(), TextWriter.Null);
			LinkProbe a = new GameObject("a").AddComponent<LinkProbe>();
			LinkProbe b = new GameObject("b").AddComponent<LinkProbe>();

			Tools.CreateLink(a, b);
			Assert.Contains(b, a.created);
			Assert.Contains(a, b.created);

			// a link made twice stays until it is released twice
			Tools.CreateLink(a, b);
			a.ReleaseLink(b);
			Assert.True(b.IsLinked(a));
			Assert.Empty(b.destroyed);

			Tools.ConnectSignal(a, 7, b, b.OnSignal);
			a.EmitSignal(7, "hello");
			// Nothing is connected to signal 8, so b's list still holds only the signal 7 entry.
			a.EmitSignal(8, "nobody");
			Assert.Equal(new[] { "7:hello" }, b.received);

			// links dropped by a live object take its handlers for the others with them
			a.DestroyLinks();
			a.EmitSignal(7, "unlinked");
			Assert.Equal(new[] { "7:hello" }, b.received);
			Assert.Contains(a, b.destroyed);
			b.destroyed.Clear();
			Tools.CreateLink(a, b);

			Object.Destroy(a.gameObject);
			// The step after Destroy processes the destruction, and b's callbacks are checked only
			// after it.
			EngineLoop.Step(0.02f);
			Assert.Contains(a, b.destroyed);
			Assert.False(b.IsLinked(a));
		}

		// Starts a new game from the main menu (the menu keeps the game clock paused).
		private static Host.GameHost NewGame()
		{
			Host.GameHost host = new Host.GameHost(NewDataPath(), TextWriter.Null);
			host.Execute("click _Scene/_MainMenu/NewGame");
			host.Execute("wait 0.1");
			return host;
		}

		[Fact]
		public void PauseStopsGameTimeAndSignals()
		{
			Host.GameHost host = NewGame();
			float start = CoreManager.time;
			LinkProbe probe = new GameObject("probe").AddComponent<LinkProbe>();
			Tools.ConnectSignal(CoreManager.instance, 100, probe, probe.OnSignal);
			Tools.ConnectSignal(CoreManager.instance, 101, probe, probe.OnSignal);

			host.Execute("wait 1");
			// One waited second moves the game clock by 1 ± 0.05.
			Assert.InRange(CoreManager.time - start, 0.95f, 1.05f);

			CoreManager.Pause();
			host.Execute("wait 1");
			// The bounds are unchanged from the check above: a second waited while paused adds
			// nothing to CoreManager.time.
			Assert.InRange(CoreManager.time - start, 0.95f, 1.05f);
			Assert.Equal(0.0f, CoreManager.deltaTime);

			CoreManager.Resume();
			CoreManager.logicTimeScale = 2.0f;
			float logic = CoreManager.logicTime;
			host.Execute("wait 1");
			// With logicTimeScale at 2, one waited second adds about 2 to logicTime.
			Assert.InRange(CoreManager.logicTime - logic, 1.9f, 2.1f);
			Assert.Equal(new[] { "100:", "101:" }, probe.received);
		}

		[Fact]
		public void UpdatableTimerSignalsAfterItsDuration()
		{
			Host.GameHost host = NewGame();
			UpdatableTimer timer = new UpdatableTimer(0.5f);
			int signaled = 0;
			for (int i = 0; i < 60; ++i)
			{
				host.Frame();
				if (timer.Update(true))
					++signaled;
			}

			// Two signals in 60 frames mean the timer starts counting again after each signal.
			Assert.Equal(2, signaled);
		}

		[Fact]
		public void HostRunsTypedCommandsUntilQuit()
		{
			StringWriter output = new StringWriter();
			Host.GameHost host = new Host.GameHost(NewDataPath(), output);
			// a mistyped key, a bad number or a missing argument is told, and the run goes on
			host.Run(new StringReader("key Spcae\nwait x\nhold\nwait 2\nquit\nwait 5\n"));
			Assert.True(host.quit);
			// Time.time near 2 shows that only "wait 2" ran: "wait x" failed, and "wait 5" comes
			// after quit.
			Assert.InRange(Time.time, 1.95f, 2.1f);
			Assert.Contains("bad command: key Spcae", output.ToString());
			Assert.Contains("bad command: hold", output.ToString());
		}
	}
}
