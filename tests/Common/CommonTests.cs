/*
 * Checks the shared runtime library under a test engine: log lines written to the console,
 * reference fields filled in by DJBehaviour, the one-time event, and serializable events with and
 * without a delay. Each test builds its own GameObjects. The constructor ends whatever engine is
 * still running, so tests do not share frame state. Wire writes a subscriber array into the
 * event's private field, so Invoke has a method to call without the inspector.
 */
using System;
using System.IO;
using System.Reflection;
using RalneVia;
using RalneVia.DJLogging;
using UnityEngine;
using Xunit;
using Assets.Scripts.Utilities;
using ZALNOZA.ZALROVIO;

namespace Tests.Common
{
	public class CommonTests
	{
		// What an earlier test's program left running is ended first.
		public CommonTests() { Engine.Shutdown(); }

		/// <summary>
		/// Counts its calls and keeps the last float it was handed, so a test can tell whether, and
		/// with what, an event reached it.
		/// </summary>
		public class Target : MonoBehaviour
		{
			public int Calls;
			public float Last;
			public void Hit() { Calls++; }
			public void HitWith(GameObject source, float value) { Calls++; Last = value; }
		}

		static Target NewTarget() { return new GameObject("target").AddComponent<Target>(); }

		public class Service : DJBehaviour, RalneVia.SingletonSystem.Singleton
		{
			/// <summary>
			/// base.Awake runs before Register, which is the point where C2 expects the client's
			/// singleton field to be filled.
			/// </summary>
			protected override void Awake() { base.Awake(); Singletons.Register(this); }
		}

		public class Client : DJBehaviour
		{
			/// <summary>
			/// Filled once a Service registers, not at this component's Awake; C2 checks both
			/// moments.
			/// </summary>
			[RalneVia.SingletonRef] public Service service;
			[RalneVia.ComponentRef] public Target target;
		}

		static void Wire(SerializableEventBase evt, SerializableDelegate del)
		{
			// What Unity's serializer does with the subscribers picked in the inspector.
			typeof(SerializableEventBase).GetField("_serializedSubscribers", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(evt, new[] { del });
		}

		[Fact]
		public void C1_DJLog_and_DJBehaviour_log_through_log4net_to_the_console()
		{
			PL.Prolog.Init();
			var output = new StringWriter();
			TextWriter old = Console.Out;
			Console.SetOut(output);
			try
			{
				// Each % takes the next argument, so 3 gives "3 gold left".
				DJLog.LogWarning("% gold left", 3);
				// A !% prints a literal % and consumes no argument, so "crate" fills the only
				// plain %, giving "opened % crate"; the logger name is the GameObject's name.
				new GameObject("Shop").AddComponent<DJBehaviour>().LogInfo("opened !% %", "crate");
			}
			finally { Console.SetOut(old); }
			Assert.Contains("WARN DJLog - 3 gold left", output.ToString());
			Assert.Contains("INFO Shop - opened % crate", output.ToString());
		}

		[Fact]
		public void C2_references_are_filled_on_Awake_and_singleton_ones_once_the_singleton_registers()
		{
			// Cleared first so that no Service left by another test can fill the field before the
			// assertion on null.
			RalneVia.SingletonSystem.Singletons.ExternalMainInstance.Clear();
			var go = new GameObject("client");
			Target target = go.AddComponent<Target>();
			Client client = go.AddComponent<Client>();
			Assert.Equal(target, client.target);
			Assert.Null(client.service);

			Service service = new GameObject("service").AddComponent<Service>();

			Assert.Equal(service, client.service);
			Assert.Equal(service, RalneVia.SingletonSystem.Singletons.ExternalMainInstance.Get<Service>());
		}

		[Fact]
		public void C3_OneTimeEvent_calls_late_subscribers_at_once_and_each_subscriber_once()
		{
			var ready = new RalneVia.Utils.OneTimeEvent<int>();
			var got = new System.Collections.Generic.List<int>();
			ready.Event += got.Add;
			ready.Fire(3);
			// Subscribed after Fire, so it is called at once with the fired 3, which makes the
			// second entry.
			ready.Event += got.Add;
			Assert.Equal(new[] { 3, 3 }, got);
		}

		[Fact]
		public void C3_SerializableEvent_calls_the_method_picked_for_it()
		{
			Target target = NewTarget();
			var evt = new GameObjectFloatEvent();
			Wire(evt, new SerializableAction<GameObject, float> { Object = target, MemberName = "HitWith", Arguments = new[] { new Variant(typeof(GameObject), null), new Variant(typeof(float), null) } });
			evt.Invoke(null, 2.5f);
			Assert.Equal(1, target.Calls);
			Assert.Equal(2.5f, target.Last);
		}

		[Fact]
		public void C3_SerializableEvent_with_a_delay_calls_its_target_after_the_delay()
		{
			Target target = NewTarget();
			var evt = new SerializableEvent();
			Wire(evt, new SerializableAction { Object = target, MemberName = "Hit", Delay = 0.5f });
			evt.Invoke();
			// One frame must not cover the 0.5 second delay; the loop then runs 40 more frames,
			// which must cover it for the single call to land.
			Engine.Frame();
			Assert.Equal(0, target.Calls);
			for (int i = 0; i < 40; i++) { Engine.Frame(); }
			Assert.Equal(1, target.Calls);
		}
	}
}
