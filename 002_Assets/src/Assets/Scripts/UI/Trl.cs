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
			if (cells[0].Length > 0) table[cells[0]] = cells;
		}
	}

	public static string Get(string key)
	{
		if (table == null) Init();
		string[] cells;
		if (key == null || !table.TryGetValue(key, out cells)) return key;
		int l = Array.IndexOf(languages, PlayerPrefs.HasKey("Language") ? PlayerPrefs.GetString("Language") : "EN");
		if (l > 0 && l < cells.Length && cells[l].Length > 0) return cells[l];
		return cells.Length > 1 && cells[1].Length > 0 ? cells[1] : key;
	}

	public static void SetLanguage(string code)
	{
		PlayerPrefs.SetString("Language", code);
		PlayerPrefs.Save();
		changed = true;
	}
}
