/*
 * Collects timing statistics for named code sections and exposes them as console commands. Timing
 * happens only while the static recording flag is on. With the flag off, Measure just runs the
 * action, and StartMeasurement and StopMeasurement return an empty string and -1. Results are kept
 * in static dictionaries keyed by section name, each holding a count, a tick sum, a max and a min.
 * The first result for a key registers sum, max, average and min commands on the scene's
 * Performance instance. StartMeasurement and StopMeasurement are paired through a GUID, so one
 * timing can span separate calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Sirenix.OdinInspector;
using Studio.Scripts.CommandRegistry.Shared;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Studio.Scripts.Definitions.Performance
{
	public class Performance : MonoBehaviour
	{
		[SerializeField] private CommandRegistry.Shared.CommandRegistry _registry;
		[SerializeField] private StudioStringData _logs;

		/// <summary>
		/// Real time since startup when Start ran or Clear was last called.
		/// </summary>
		public float startMeasurementTime = 0;
		/// <summary>
		/// Per-key commands added by AddCommand, kept so that Clear can unregister them.
		/// </summary>
		readonly List<CommandDefinition> cmds = new List<CommandDefinition>();

		/// <summary>
		/// Static, so all instances share it; Start resets it to false.
		/// </summary>
		private static bool _record;

		public static bool Recording { get => _record; set => _record = value; }
		private static readonly Dictionary<string, Measurement> results = new Dictionary<string, Measurement>();
		private static readonly Dictionary<string, RuntimeExecution> runtimeExecutions = new Dictionary<string, RuntimeExecution>();

		private struct Measurement
		{
			public long count;
			public long sum;
			public long max;
			public long min;
			/// <summary>
			/// Uses integer division, so the fraction is dropped: a sum of 10 and a count of 3 give
			/// 3.
			/// </summary>
			public long Average => count == 0 ? sum : sum / count;
		}

		private class RuntimeExecution
		{
			public string key;
			public Stopwatch watch;
		}

		private static double TicksToSeconds(long numberOfTicks)
		{
			// Converts ticks to nanoseconds, then divides by 1e6 and by 1000, which is 1e9 in all.
			// At a frequency of 10,000,000 Hz, 5,000,000 ticks give 5e8 ns, which is 0.5 s.
			return (1e9 * numberOfTicks / Stopwatch.Frequency) / 1e6 / 1000;
		}

		private static double TicksToNanoSeconds(long numberOfTicks)
		{
			return (1e9 * numberOfTicks / Stopwatch.Frequency);
		}

		private void Start()
		{
			_record = false;
			_registry.Add(new CommandDefinition("Performance Clear", () => Clear(this)));
			// Sorts keys by total ticks in ascending order and reports the key N places from the
			// worst, so 0 is the largest sum. N is the second space-separated word, and a missing
			// or out-of-range N makes parsing or indexing throw.
			_registry.Add(new CommandDefinition("-Performance-Worse <from-last>", commandLine =>
			{
				var list = results.ToListSlow();
				list.Sort((pair1, pair2) => pair1.Value.sum.CompareTo(pair2.Value.sum));
				var worst = int.Parse(commandLine.Split(' ')[1]);
				var keyValuePair = list[list.Count - 1 - worst];
				_logs.Add(new StringValuable()
				{
					value = $"{keyValuePair.Key} - {TicksToSeconds(keyValuePair.Value.sum)}"
				});
			}));

			_registry.Add(new CommandDefinition("Performance enable", () =>
			{
				_record = true;
			}));

			_registry.Add(new CommandDefinition("Performance disable", () =>
			{
				_record = false;
			}));

			startMeasurementTime = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Unregisters the per-key commands and empties the results, so the next result for a key
		/// registers its commands again. Open GUID timings are kept.
		/// </summary>
		public static void Clear(Performance instance)
		{
			foreach (var commandDefinition in instance.cmds)
			{
				instance._registry.Remove(commandDefinition);
			}

			instance.cmds.Clear();

			results.Clear();
			instance.startMeasurementTime = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Returns the action's result in both branches; if the action throws, no statistic is
		/// recorded.
		/// </summary>
		public static T Measure<T>(string key, Func<T> action)
		{
			if (_record)
			{
				var stopwatch = new Stopwatch();
				stopwatch.Start();
				T t = action();
				stopwatch.Stop();
				AddStatistics(key, stopwatch);

				return t;
			}

			return action();
		}

		/// <summary>
		/// Returns the GUID that StopMeasurement needs, or an empty string when not recording.
		/// </summary>
		public static string StartMeasurement(string key)
		{
			if (!_record) return "";

			var guid = Guid.NewGuid().ToString();
			var stopwatch = new Stopwatch();
			runtimeExecutions.Add(guid, new RuntimeExecution()
			{
				key = key, watch = stopwatch
			});
			stopwatch.Start();
			return guid;
		}

		/// <summary>
		/// Returns elapsed nanoseconds. It returns -1 when not recording, or when the GUID is
		/// unknown, which also logs an error. A timing started while recording was off has an empty
		/// GUID, so stopping it after recording is enabled logs that error.
		/// </summary>
		public static double StopMeasurement(string guid)
		{
			if (!_record) return -1;
			if (!runtimeExecutions.ContainsKey(guid))
			{
				if (_record)
				{
					Debug.LogError($"Measurement with guid {guid} hasn't started... please behave");
				}

				return -1;
			}

			RuntimeExecution runtimeExecution = runtimeExecutions[guid];
			runtimeExecution.watch.Stop();
			AddStatistics(runtimeExecution.key, runtimeExecution.watch);
			// Removing the entry lets each GUID be stopped only once; a second stop logs the
			// unknown-GUID error.
			runtimeExecutions.Remove(guid);
			return TicksToNanoSeconds(runtimeExecution.watch.ElapsedTicks);
		}

		public static void Measure(string key, Action action)
		{
			if (_record)
			{
				var stopwatch = new Stopwatch();
				stopwatch.Start();
				action();
				stopwatch.Stop();
				AddStatistics(key, stopwatch);
			}
			else
			{
				action();
			}
		}

		private static void AddStatistics(string key, Stopwatch watch)
		{
			if (!_record) return;
			if (results.ContainsKey(key))
			{
				var measurement = results[key];
				measurement.sum += watch.ElapsedTicks;
				if (watch.ElapsedTicks > measurement.max)
				{
					measurement.max = watch.ElapsedTicks;
				}

				if (watch.ElapsedTicks < measurement.min)
				{
					measurement.min = watch.ElapsedTicks;
				}

				measurement.count++;
				// Measurement is a struct, so the changed copy must be written back or the update
				// is lost.
				results[key] = measurement;
			}
			else
			{
				results.Add(key, new Measurement()
				{
					sum = watch.ElapsedTicks,
					max = watch.ElapsedTicks,
					min = watch.ElapsedTicks,
					count = 1
				});
				// This runs only on a key's first result. Without a Performance in the scene, the
				// key is still recorded but gets no commands.
				FindObjectOfType<Performance>()?.AddCommand(key);
			}
		}

		/// <summary>
		/// Each command reads results[key] when it runs, so it reports the current totals.
		/// </summary>
		private void AddCommand(string key)
		{
			cmds.Add(
				new CommandDefinition("performance sum " + key, () =>
				{
					Log($"{key} Sum {results[key].count} : {results[key].sum} -- " + $"{TicksToSeconds(results[key].sum)} seconds");
				}));
				
			// The last element of cmds is the definition just added.
			_registry.Add(cmds[cmds.Count - 1]);

			cmds.Add(
				new CommandDefinition("performance max " + key, () =>
				{
					Log($"{key} Max {results[key].count} : {results[key].max} -- " + $"{TicksToSeconds(results[key].max)} seconds");
				}));
			_registry.Add(cmds[cmds.Count - 1]);

			cmds.Add(
				new CommandDefinition("performance average " + key, () =>
				{
					Log($"{key} Avg {results[key].count} : {results[key].Average} -- " + $"{TicksToSeconds(results[key].Average)} seconds");
				}));
			_registry.Add(cmds[cmds.Count - 1]);

			cmds.Add(
				new CommandDefinition("performance min " + key, () =>
				{
					Log($"{key} Min {results[key].count} : {results[key].min} -- " + $"{TicksToSeconds(results[key].min)} seconds");
				}));
			_registry.Add(cmds[cmds.Count - 1]);
		}

		private void Log(string log)
		{
			_logs.Add(new StringValuable()
			{
				value = log
			});
		}

		/// <summary>
		/// Results are static, so this wipes statistics for every key. Open timings and the
		/// recording flag are left unchanged.
		/// </summary>
		private void OnDestroy()
		{
			results.Clear();
		}
	}
}
