// Stand-in for the encrypted prefs package (CryptoPlayerPrefs, namespace ZKWCryptoPlayerPrefs):
// the same calls kept plainly over the engine's PlayerPrefs, with no encryption.
using UnityEngine;

namespace ZKWCryptoPlayerPrefs {
}

public static class CryptoPlayerPrefs {
	public static bool HasKey(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static int GetInt(string key) {
		return PlayerPrefs.GetInt(key);
	}

	public static int GetInt(string key, int defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value) {
		PlayerPrefs.SetInt(key, value);
	}

	public static void DeleteAll() {
		PlayerPrefs.DeleteAll();
	}
}
