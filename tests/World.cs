using System;
using System.Collections.Generic;
using System.IO;
using Example;
using UnityEngine;

// The engine stand-in is one static world: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Each test starts the game afresh in its own data folder and keeps the lines the stand-in reports.</summary>
	public abstract class World : IDisposable
	{
		protected readonly List<string> Reports = new List<string>();
		readonly string dataDir;

		protected World() : this(true) { }

		protected World(bool promoServer)
		{
			dataDir = Path.Combine(Path.GetTempPath(), "vet-tests-" + Guid.NewGuid().ToString("N"));
			Example.Game.Start(dataDir, promoServer);
			Host.Report += Reports.Add;
		}

		public void Dispose()
		{
			Host.Report -= Reports.Add;
			Host.Reset();
			try { Directory.Delete(dataDir, true); } catch (IOException) { }
		}

		protected bool Saw(string line) { return Reports.Contains(line); }

		protected bool SawStart(string prefix) { return Reports.Exists(r => r.StartsWith(prefix)); }

		protected static void TapOn(string name)
		{
			var p = Player.Where(name);
			Player.Tap(p.x, p.y);
		}
	}
}
