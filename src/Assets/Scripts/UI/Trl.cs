/*
 * Translates keys from the tab-separated Trl.txt, loaded on first use: the first row holds
 * language codes, and every other row holds a key and its text for each language column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Trl
{
	public static bool changed = false;
	private static string[] languages;
	private static Dictionary<string, string[]> table;

	public static void Init()
	{
		string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Trl.txt"));
		languages = lines[0].Split('\t');
		table = new Dictionary<string, string[]>();
		for (int i = 1; i < lines.Length; i++)
		{
			string[] cells = lines[i].Replace("\\n", "\n").Split('\t');
			// A key that appears twice keeps its last row.
			table[cells[0]] = cells;
		}
	}

	public static string Get(string key)
	{
		if (table == null) Init();
		string[] cells;
		// A null or unknown key comes back unchanged, so untranslated text still shows.
		if (key == null || !table.TryGetValue(key, out cells)) return key;
		int l = Array.IndexOf(languages, PlayerPrefs.GetString("Language"));
		// Column 0 is the key, so l must be above 0. An unknown code (-1), a short row or an empty
		// cell falls back to column 1. With header "key en de" and Language "de", l = 2 gives the
		// German cell.
		return l > 0 && l < cells.Length && cells[l].Length > 0 ? cells[l] : cells[1];	// else English
	}

	public static void SetLanguage(string code)
	{
		PlayerPrefs.SetString("Language", code);
		PlayerPrefs.Save();
		// Other code can poll changed to refresh texts that are already shown.
		changed = true;
	}
}
