// Stand-in for the PlayerPrefsX helper: int arrays kept in PlayerPrefs as comma-separated text.
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    /// <summary>A missing key gives defaultSize copies of defaultValue.</summary>
    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        if (!PlayerPrefs.HasKey(key))
            return Enumerable.Repeat(defaultValue, defaultSize).ToArray();
        string stored = PlayerPrefs.GetString(key);
        return stored.Length == 0 ? new int[0] : stored.Split(',').Select(int.Parse).ToArray();
    }

    public static void SetIntArray(string key, int[] intArray)
    {
        PlayerPrefs.SetString(key, string.Join(",", intArray));
    }
}
