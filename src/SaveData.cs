/*
 * Player progress saved as JSON in timecrunch.dat under Application.persistentDataPath. PlayerData
 * holds the current stage resource name and level index, plus one LevelData per level, matched by
 * level asset name and created on first lookup. SaveData reads and writes the file and resolves
 * the current or next Level by loading the Stage from Resources. An unknown stage or an
 * out-of-range index is reset to Stage1, level 0, and saved.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

[Serializable]
public class LevelData {
	public int attempts;
	public string level = string.Empty;
	public bool wonArgo;
	public int maxAethyrs;
	public int minFuel;
	public int highscore;
}

[Serializable]
public class PlayerData {
	public int level;
	public List<LevelData> levels = new List<LevelData>();
	public string levelName = string.Empty;
	public string stage = "Stage1";

	public LevelData dataFor(Level level) {
		LevelData data = levels.Find(lvl => lvl.level.Equals(level.name)); 
		if (data == null) {
			data = new LevelData();
			data.level = level.name;
			levels.Add(data);
		}
		return data;
	}

	public void IncrementAttempts(Level level) {
		LevelData data = dataFor(level);
		data.attempts++;
	}

}

public static class SaveData {
	public static PlayerData data = new PlayerData();
	private static string path = Path.Combine(Application.persistentDataPath, "timecrunch.dat");
	public static void Load() {
		Debug.Log(path);
		if (File.Exists(path)) {
			Debug.Log("Loading... save data");
			try {
				PlayerData loaded = JsonUtility.FromJson<PlayerData>(File.ReadAllText(path));
				if (loaded != null) {
					data = loaded;
				}
			} catch (ArgumentException) {
				// Unparseable JSON keeps the existing in-memory data, which starts as a fresh
				// PlayerData.
				Debug.Log("Save data unreadable. Starting fresh.");
			}
		}  
	}

	public static void Save() {
		File.WriteAllText(path, JsonUtility.ToJson(data));
		Debug.Log("Saving... " + path);
	}

	public static Level CurrentLevel() {
		Stage stage = Resources.Load<Stage>(data.stage);
		Level level = null;
		
		if (!stage) {
			Debug.Log("Stage corrupted. Resetting.");
			stage = Resources.Load<Stage>("Stage1");
			data.stage = "Stage1";
			data.level = 0;
			Save();
		}

		if (data.level < 0 || data.level >= stage.levels.Count) {
			Debug.Log("Level corrupted. Resetting.");
			data.level = 0;
			Save();
		}

		level = stage.levels[data.level];
		stage = null;
		// The stage reference is dropped before unloading so unused stage assets can be freed; the
		// returned level stays referenced.
		Resources.UnloadUnusedAssets();
		return level;
	}

	public static Level NextLevel() {
		Stage stage = Resources.Load<Stage>(data.stage);
		if (!stage) {
			return CurrentLevel();
		}
		Level level = null;

		// Past the last level of the stage, returns null and leaves the index and the file
		// unchanged.
		if (data.level + 1 < stage.levels.Count) {
			data.level++;
			level = stage.levels[data.level];	
			Save();
		} else {
			return null;
		}
		stage = null;
		Resources.UnloadUnusedAssets();
		return level;
	}

	public static int CountAllAethyrs() {
		int count = 0;
		foreach(LevelData levelData in data.levels) {
			count += levelData.maxAethyrs;
		}
		return count;
	}

	public static int CountAllArgos() {
		int count = 0;
		foreach(LevelData levelData in data.levels) {
			if (levelData.wonArgo) {
				count++;
			}
		}
		return count;
	}

}
