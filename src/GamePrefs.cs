/*
 * Player settings kept in PlayerPrefs: a help flag whose stored value means hide, a game mode
 * clamped to 0–2, and music and sound volumes. The volumes are read once into static caches, where
 * -1 means not yet loaded and 0.80 is the default. Setters update the cache and save at once.
 * Values under 0.01 are stored as 0, which is also the threshold below which a channel counts as
 * disabled.
 */
using UnityEngine;

public static class GamePrefs {
	public const string MUSIC_VOL_KEY = "tc.music.volume";
	public const string SOUND_VOL_KEY = "tc.sound.volume";
	public const string MODE_KEY = "tc.mode";
	public const string HIDE_HELP_KEY = "tc.hidehelp";

	private static float mVol = -1.0f;
	private static float sVol = -1.0f;

	public static bool showHelp() {
		bool hide = PlayerPrefs.GetInt(HIDE_HELP_KEY) != 0;
		return !hide; 
	}

	public static void showHelp(bool show) {
		PlayerPrefs.SetInt(HIDE_HELP_KEY, show ? 0 : 1);
		PlayerPrefs.Save();
	}

	public static GameMode mode() {
		int mode = Mathf.Clamp(PlayerPrefs.GetInt(MODE_KEY), 0, 2);
		return (GameMode)mode;
	}
	
	public static void mode(GameMode mode) {
		if (Otis.otis) {
			// Fast mode plays Otis's animations at four times speed; this only happens when
			// Otis.otis is already set.
			Otis.otis.animationSpeed = mode == GameMode.FAST ? 4 : 1; 
		}
		PlayerPrefs.SetInt(MODE_KEY, (int)mode);
		PlayerPrefs.Save();
	}

	public static bool SoundEnabled() {
		return SoundVolume() >= 0.01f;
	}

	public static float SoundVolume() {
		if (sVol < 0.0f) {
			sVol = PlayerPrefs.GetFloat(SOUND_VOL_KEY, 0.80f);
		}
		return sVol;
	}

	public static void SoundVolume(float volume) {
		if (volume < 0.01f) {
			volume = 0;
		}
		sVol = volume;
		PlayerPrefs.SetFloat(SOUND_VOL_KEY, volume);
		PlayerPrefs.Save();
	}

	public static bool MusicEnabled() {
		return MusicVolume() >= 0.01f;
	}
	
	public static float MusicVolume() {
		if (mVol < 0.0f) {
			mVol = PlayerPrefs.GetFloat(MUSIC_VOL_KEY, 0.80f);
		}
		return mVol;
	}
	
	public static void MusicVolume(float volume) {
		if (volume < 0.01f) {
			volume = 0;
		}
		mVol = volume;
		PlayerPrefs.SetFloat(MUSIC_VOL_KEY, volume);
		PlayerPrefs.Save();
	}
}
