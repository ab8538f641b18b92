// Stand-in for NGUI's Localization (NGUI not available here): reads the Resources "Localization" CSV (KEY,<lang1>,<lang2>...).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	public delegate void OnLocalizeNotification ();
	public static OnLocalizeNotification onLocalize;

	static TextAsset mAsset;
	static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static string[] mLanguages = new string[0];
	static string mLanguage;
	static int mIndex = -1;

	// Parses the CSV again whenever Resources hands out a different asset (a fresh engine after Shutdown).
	static void Load ()
	{
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if ((object)asset == (object)mAsset) return;
		mAsset = asset;
		mDictionary = new Dictionary<string, string[]>();
		mLanguages = new string[0];
		mLanguage = null;
		mIndex = -1;
		if (asset == null) return;
		List<List<string>> rows = ReadCSV(asset.text);
		foreach (List<string> row in rows) {
			if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
			string[] vals = row.GetRange(1, row.Count - 1).ToArray();
			if (mDictionary.Count == 0) mLanguages = vals;  // the header row: KEY,<languages>
			mDictionary[row[0]] = vals;
		}
	}

	// CSV rows; quoted fields may hold commas, doubled quotes and line breaks; a literal \n becomes a line break.
	static List<List<string>> ReadCSV (string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder f = new StringBuilder();
		bool quoted = false, any = false;
		for (int i = 0; i < text.Length; i++) {
			char ch = text[i];
			if (quoted) {
				if (ch != '"') f.Append(ch);
				else if (i + 1 < text.Length && text[i + 1] == '"') { f.Append('"'); i++; }
				else quoted = false;
			}
			else if (ch == '"') { quoted = true; any = true; }
			else if (ch == ',') { row.Add(f.ToString().Replace("\\n", "\n")); f.Length = 0; any = true; }
			else if (ch == '\r') { }
			else if (ch == '\n') {
				if (any || f.Length > 0) row.Add(f.ToString().Replace("\\n", "\n"));
				rows.Add(row); row = new List<string>(); f.Length = 0; any = false;
			}
			else { f.Append(ch); any = true; }
		}
		if (any || f.Length > 0) { row.Add(f.ToString().Replace("\\n", "\n")); rows.Add(row); }
		return rows;
	}

	public static Dictionary<string, string[]> dictionary { get { Load(); return mDictionary; } }

	public static string[] knownLanguages { get { Load(); return mLanguages; } }

	// The saved choice (PlayerPrefs "Language", as NGUI keeps it), else the first language of the file.
	public static string language {
		get {
			Load();
			if (mLanguage == null) {
				string saved = PlayerPrefs.GetString("Language", "");
				int i = System.Array.IndexOf(mLanguages, saved);
				if (i < 0 && mLanguages.Length > 0) { i = 0; saved = mLanguages[0]; }
				mLanguage = saved;
				mIndex = i;
			}
			return mLanguage;
		}
		set {
			if (language == value) return;
			mLanguage = value;
			mIndex = System.Array.IndexOf(mLanguages, value);
			// As NGUI: only a language the file has is saved and announced.
			if (mIndex < 0) return;
			PlayerPrefs.SetString("Language", value);
			if (onLocalize != null) onLocalize();
		}
	}

	// The value in the current language (the first language's when that cell is empty), or the key itself.
	public static string Get (string key)
	{
		string[] vals;
		if (key == null || language == null || mIndex < 0 || !mDictionary.TryGetValue(key, out vals) || vals.Length == 0) return key;
		string s = mIndex < vals.Length ? vals[mIndex] : null;
		return string.IsNullOrEmpty(s) ? vals[0] : s;
	}
}
