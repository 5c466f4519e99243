/*
 * Checks what survives a restart of the game and what the shipped Stage assets contain. Start
 * wipes state through Fresh.Start and recreates the data folder. Restart acts as the next launch:
 * it drops the in-memory PlayerData, puts the GamePrefs volume fields back to -1, resets Engine
 * and loads the save file. Most tests change state, call Restart and then assert what was read
 * back. The last test walks Stage1 to Stage4 and checks every level's pieces.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>What persists between runs (SaveData, GamePrefs) and the level data it points at.</summary>
	public class SaveTests
	{
		/// <summary>
		/// Same path as Fresh uses, so these tests can write bad JSON to it or check whether it
		/// exists.
		/// </summary>
		static string SaveFile { get { return Fresh.SaveFile; } }

		static Stage Stage(int n)
		{
			// Loads the Stage asset by name from Resources; for example, n = 3 loads "Stage3".
			return Resources.Load<Stage>("Stage" + n);
		}

		/// <summary>A fresh start; reading persistentDataPath makes the data folder again for SaveData.Save.</summary>
		static void Start()
		{
			Fresh.Start();
			// CreateDirectory does nothing when the folder already exists.
			Directory.CreateDirectory(Application.persistentDataPath);
		}

		/// <summary>The next start of the game: memory is cleared, the data folder is kept.</summary>
		static void Restart()
		{
			SaveData.data = new PlayerData();
			foreach (string f in new[] { "mVol", "sVol" }) {
				// Sets the private static mVol and sVol to -1 through reflection, so the volumes
				// asserted after Restart don't come from values the earlier calls left in these
				// fields.
				typeof(GamePrefs).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1.0f);
			}
			Engine.Reset();
			SaveData.Load();
		}

		[Fact]
		public void ProgressModeAndVolumesWrittenInOneRunAreReadInTheNext()
		{
			Start();
			Level level = SaveData.CurrentLevel();
			SaveData.data.stage = "Stage2";
			SaveData.data.IncrementAttempts(level);
			SaveData.data.IncrementAttempts(level);
			LevelData record = SaveData.data.dataFor(level);
			record.highscore = 52000;
			record.maxAethyrs = 2;
			record.wonArgo = true;
			// Only progress goes through SaveData.Save; mode and volumes are set after it and are
			// still expected after Restart.
			SaveData.Save();
			GamePrefs.mode(GameMode.ARGONAUT);
			GamePrefs.MusicVolume(0.3f);
			// A sound volume of 0.005 is expected to read back as sound disabled.
			GamePrefs.SoundVolume(0.005f);

			Restart();
			Assert.Equal("Stage2", SaveData.data.stage);
			LevelData read = SaveData.data.dataFor(level);
			Assert.Equal(2, read.attempts);
			Assert.Equal(52000, read.highscore);
			Assert.Equal(2, read.maxAethyrs);
			Assert.True(read.wonArgo);
			Assert.Equal(GameMode.ARGONAUT, GamePrefs.mode());
			Assert.Equal(0.3f, GamePrefs.MusicVolume());
			Assert.False(GamePrefs.SoundEnabled());
		}

		[Fact]
		public void ASaveFileWithBadJsonStartsFresh()
		{
			Start();
			// The JSON is cut off after "level", so it can't be parsed.
			File.WriteAllText(SaveFile, "{\"stage\": \"Stage3\", \"level\": ");
			SaveData.Load();
			// A failed load leaves the defaults: Stage1, level 0 and no level records.
			Assert.Equal("Stage1", SaveData.data.stage);
			Assert.Equal(0, SaveData.data.level);
			Assert.Empty(SaveData.data.levels);
		}

		[Fact]
		public void AFreshStartPlaysStage1Level0AndSavesNothing()
		{
			Start();
			Assert.Same(Stage(1).levels[0], SaveData.CurrentLevel());
			// Reading the current level from the defaults writes no save file.
			Assert.False(File.Exists(SaveFile));
		}

		[Fact]
		public void AMissingStageFallsBackToStage1Level0AndTheRepairIsSaved()
		{
			Start();
			SaveData.data.stage = "Stage9";
			SaveData.data.level = 1;
			Assert.Same(Stage(1).levels[0], SaveData.CurrentLevel());
			// The repair to Stage1 level 0 must already be on disk, because Restart reloads from
			// the file.
			Restart();
			Assert.Equal("Stage1", SaveData.data.stage);
			Assert.Equal(0, SaveData.data.level);
		}

		[Fact]
		public void AnOutOfRangeLevelResetsTo0InItsStageAndIsSaved()
		{
			Start();
			SaveData.data.stage = "Stage3";
			SaveData.data.level = 7;
			Assert.Same(Stage(3).levels[0], SaveData.CurrentLevel());
			Restart();
			Assert.Equal("Stage3", SaveData.data.stage);
			Assert.Equal(0, SaveData.data.level);
		}

		[Fact]
		public void NextLevelAdvancesAndSaves()
		{
			Start();
			Assert.Same(Stage(1).levels[1], SaveData.NextLevel());
			Restart();
			Assert.Equal(1, SaveData.data.level);
		}

		[Fact]
		public void NextLevelAtTheLastLevelReturnsNullWithoutAdvancing()
		{
			Start();
			// Index of the stage's last level: Count - 1.
			int last = Stage(1).levels.Count - 1;
			SaveData.data.level = last;
			Assert.Null(SaveData.NextLevel());
			Assert.Equal(last, SaveData.data.level);
			// Returning null neither changes the level nor saves.
			Assert.False(File.Exists(SaveFile));
		}

		[Fact]
		public void CountsSumBestAethyrsAndArgonautWinsOverAllRecords()
		{
			Start();
			// Best aethyrs 3 + 0 + 2 give 5; wonArgo is false only for i = 1, so 2 Argonaut wins.
			int[] best = { 3, 0, 2 };
			for (int i = 0; i < best.Length; i++) {
				SaveData.data.levels.Add(new LevelData { level = "L" + i, maxAethyrs = best[i], wonArgo = i != 1 });
			}
			Assert.Equal(5, SaveData.CountAllAethyrs());
			Assert.Equal(2, SaveData.CountAllArgos());
		}

		[Fact]
		public void TheStagesHoldEveryPieceKindOnTheBoard()
		{
			Start();
			// Registered before the Engine.Prefab comparisons below.
			Example.Prefabs.Register();
			Assert.True(Stage(1).minAethyr == 0 && Stage(1).minArgo == 0);
			List<EntityObject> all = new List<EntityObject>();
			for (int n = 1; n <= 4; n++) {
				Stage stage = Stage(n);
				// Only Stage1 may need no aethyrs to unlock.
				Assert.True(n == 1 || stage.minAethyr > 0);
				foreach (Level level in stage.levels) {
					Assert.False(string.IsNullOrEmpty(level.name));
					Assert.True(level.startingFuel > 0);
					Assert.Equal("stage" + n, level.map.name);
					Assert.Single(level.entities.OfType<Otis>());
					// Each level holds aethyrs with start indexes exactly 1, 2 and 3.
					Assert.Equal(new[] { 1, 2, 3 }, level.entities.OfType<Aethyr>().Select(a => a.startIndex).OrderBy(i => i));
					List<Tray> trays = level.entities.OfType<Tray>().ToList();
					foreach (Tray t in trays) {
						// Each tray must find its partner among the same level's trays.
						Assert.NotNull(t.findOtherEnd(trays));
						Assert.True(t.sledPrefab && t.sledPrefab == Engine.Prefab("Sled"));
					}
					// One start piece per pair; for example, 4 trays need exactly 2 start pieces.
					Assert.Equal(trays.Count / 2, trays.Count(t => t.startPiece));
					foreach (EntityObject e in level.entities) {
						// No piece lies beyond 6 on either axis.
						Assert.True(e.x <= 6 && e.y <= 6, level.name + ": " + e.GetType().Name);
						Assert.True(e.Prefab && e.Prefab == Engine.Prefab(e.GetType().Name), "prefab " + e.GetType().Name);
					}
					all.AddRange(level.entities);
				}
			}
			Assert.Contains(new[] { 2, 3, 4 }, n => Stage(n).minArgo > 0);
			// The piece kinds used across all stages must match Kinds exactly: none missing and
			// none extra.
			Assert.Equal(Kinds.OrderBy(k => k), all.Select(e => e.GetType().Name).Distinct().OrderBy(k => k));
			Assert.All(all.OfType<Otis>(), o => Assert.True(o.OldisPrefab && o.OldisPrefab == Engine.Prefab("Oldis")));
			Assert.Contains(all.OfType<CoalCart>(), c => !c.empty);
			Assert.Contains(all.OfType<GenFuel>(), g => !g.fueled);
			Assert.Contains(all.OfType<Tesla>(), t => t.powered);
			Assert.Contains(all.OfType<ChargePlate>(), c => Wired(c.triggers));
			Assert.Contains(all.OfType<SteamTrap>(), s => s.trapMode == TrapMode.NORMAL);
			Assert.Contains(all.OfType<SteamTrap>(), s => s.trapMode == TrapMode.TRIGGERED && Wired(s.triggers));
			foreach (TrapMode mode in new[] { TrapMode.NORMAL, TrapMode.TRIGGERED }) {
				Assert.Contains(all.OfType<Grinder>(), g => g.trapMode == mode && (mode == TrapMode.NORMAL || Wired(g.triggers)));
				Assert.Contains(all.OfType<ElectricBar>(), b => b.trapMode == mode && (mode == TrapMode.NORMAL || Wired(b.triggers)));
			}
		}

		/// <summary>
		/// True only for a non-empty list in which every trigger has its plate set.
		/// </summary>
		static bool Wired(List<TriggerPoint> triggers)
		{
			return triggers.Count > 0 && triggers.All(t => t.plate);
		}

		/// <summary>
		/// The 16 piece type names the stages must use between them.
		/// </summary>
		static readonly string[] Kinds = { "Otis", "Aethyr", "Block", "PushBlock", "CoalCart", "Tesla", "Pit", "PressurePlate", "ChargePlate", "SteamTrap", "Grinder", "ElectricBar", "GenFuel", "GenPower", "Tray", "Refueler" };
	}
}
