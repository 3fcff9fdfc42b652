/*
 * Gives buttons a press feel by scaling the parent object, not this one. A press shrinks it to 0.9
 * over 0.2 s after a 0.15 s delay, and a release restores scale 1 over 0.1 s after the same delay.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class IAPButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler  
{
	private Vector3 startPos;

	public void OnPointerDown(PointerEventData eventData)
	{
		startPos = gameObject.transform.position; 
		StartCoroutine (_PressButtonAnim ());
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		StartCoroutine (_ReleaseButtonAnim ());
	}

	IEnumerator _PressButtonAnim()
	{
		yield return new WaitForSeconds (0.15f);
		Vector3 pressScale = new Vector3 (0.9f, 0.9f, 1f);
		// The shrink is skipped if the object has moved since pointer down.
		if (startPos == gameObject.transform.position) {
			iTween.ScaleTo (transform.parent.gameObject, 
				iTween.Hash ("scale", pressScale,
					"time", .2f,
					"easetype", iTween.EaseType.easeOutBack));

			yield return new WaitForSeconds (0.20f);
		}
	}

	IEnumerator _ReleaseButtonAnim()
	{
		yield return new WaitForSeconds (0.15f);
		Vector3 releaseScale = new Vector3 (1f, 1f, 1f);

		iTween.ScaleTo (transform.parent.gameObject, 
			iTween.Hash ("scale", releaseScale, 
				"time", .1f, 
				"easetype", iTween.EaseType.linear));

		yield return new WaitForSeconds (0.1f);
	}
}
