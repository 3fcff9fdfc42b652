using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TextKeyValue
{
	public string key;
	public string value;
}

[System.Serializable]
public class Language
{
	public string languageString;
	public int languageID;
	/// <summary>
	/// Starts as an empty list, so a new language has no entries rather than null.
	/// </summary>
	public List<TextKeyValue> textKeyValueList = new List<TextKeyValue>();
}

/// <summary>
/// The game's texts by key in the current language, read from Resources/Localization. The
/// language chosen is stored under CurrentLanguageID.
/// </summary>
public class LocalizationManager
{
	[System.Serializable]
	public class LanguageList
	{
		public List<Language> languages = new List<Language>();
	}

	private static LocalizationManager instance;
	public static LocalizationManager Instance
	{
		get
		{
			if (instance == null)
				instance = new LocalizationManager();
			return instance;
		}
	}

	private List<Language> languages;
	private Language currentLanguage;

	private LocalizationManager()
	{
		languages = JsonUtility.FromJson<LanguageList>(Resources.Load<TextAsset>("Localization").text).languages;
		currentLanguage = FindLanguage(EncryptedPlayerPrefs.GetInt("CurrentLanguageID", 0));
	}

	private Language FindLanguage(int id)
	{
		return languages.Find(l => l.languageID == id) ?? languages[0];
	}

	public void SetCurrentLanguage(int id)
	{
		currentLanguage = FindLanguage(id);
		EncryptedPlayerPrefs.SetInt("CurrentLanguageID", currentLanguage.languageID);
	}

	/// <summary>The text for the key; a key with no text in the language is returned as it is.</summary>
	public string GetText(string key)
	{
		TextKeyValue pair = currentLanguage.textKeyValueList.Find(t => t.key == key);
		return pair != null ? pair.value : key;
	}
}
