// Stand-in for PlayerPrefsX (the real script is not on this machine): int arrays kept in UnityEngine.PlayerPrefs, as a
// comma-separated string under the key. Only the members the game calls.
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetIntArray(string key, int[] intArray)
    {
        PlayerPrefs.SetString(key, string.Join(",", intArray));
    }

    /// <summary>The saved array; an empty one if the key is not there.</summary>
    public static int[] GetIntArray(string key)
    {
        string s = PlayerPrefs.GetString(key);
        return s.Length == 0 ? new int[0] : s.Split(',').Select(int.Parse).ToArray();
    }

    /// <summary>The saved array, or defaultSize copies of defaultValue if the key is not there.</summary>
    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        return PlayerPrefs.HasKey(key) ? GetIntArray(key) : Enumerable.Repeat(defaultValue, defaultSize).ToArray();
    }
}
