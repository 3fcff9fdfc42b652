/*
 * Fills the UI Text with the current language's text for key at Start, and again whenever
 * ResetLanguage is called.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Text))]
public class LocalizationUIText : MonoBehaviour
{
	public string key;
	
	// Use this for initialization
	void Start ()
	{
		GetComponent<Text>().text = LocalizationManager.Instance.GetText(key);
	}
	
	/// <summary>
	/// Reapplies the text, so it shows the language chosen since Start ran.
	/// </summary>
	public void ResetLanguage()
	{
		Start();
	}
}
