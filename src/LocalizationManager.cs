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
