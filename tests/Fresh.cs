using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Each test starts from no save file, no preferences and the game's defaults.</summary>
	public static class Fresh
	{
		public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

		[ModuleInitializer]
		internal static void PointDataAtTemp()
		{
			Environment.SetEnvironmentVariable(Application.DataPathVariable, DataDir);
		}

		/// <summary>The game's save file, where SaveData keeps it.</summary>
		public static string SaveFile {
			get { return (string)typeof(SaveData).GetField("path", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }
		}

		/// <summary>Clears the save file, the preferences and the game's cached copies of both.</summary>
		public static void Start()
		{
			if (Directory.Exists(DataDir)) {
				Directory.Delete(DataDir, true);
			}
			Directory.CreateDirectory(DataDir);
			SaveData.data = new PlayerData();
			foreach (string f in new[] { "mVol", "sVol" }) {
				typeof(GamePrefs).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1.0f);
			}
			Engine.Reset();
		}

		/// <summary>A fresh start of the example host on a phone screen (or as asked).</summary>
		public static Example.Host Host(bool tablet = false, bool landscape = false)
		{
			Start();
			return new Example.Host(tablet, landscape);
		}
	}
}
