/*
 * Fills the TextMesh with the current language's text for key at Start, and again whenever
 * ResetLanguage is called.
 */
using UnityEngine;

[RequireComponent (typeof(TextMesh))]
public class LocalizationTextMesh : MonoBehaviour
{
    public string key;

    // Use this for initialization
    void Start ()
	{
		GetComponent<TextMesh>().text = LocalizationManager.Instance.GetText(key);
	}

     /// <summary>
     /// Reapplies the text, so it shows the language chosen since Start ran.
     /// </summary>
     public void ResetLanguage()
     {
         Start();
     }
}
