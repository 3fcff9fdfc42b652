/*
 * Bobs a UI image up and down without end: a coroutine tweens its world y position, and LateUpdate
 * puts x and z back each frame.
 */
using UnityEngine;
using System.Collections;

public class NextTownImageAnim : MonoBehaviour {

	private RectTransform rect;

	private Vector3 startPos;
	private Vector3 localPos;

	void Start () {
	
		rect = gameObject.GetComponent<RectTransform> ();

		startPos = transform.position;
		localPos = transform.localPosition;
		StartCoroutine (_Anim());
	}


	void LateUpdate() {

		// This pins local x and z to their starting values after the tweens run, so only the
		// vertical position changes.
		transform.localPosition = new Vector3 (localPos.x, transform.localPosition.y, localPos.z);
	}


	private IEnumerator _Anim() {

		while (true) {
			// Each cycle drops 60 units over 0.8 s with easing, waits 0.9 s, then rises back over
			// 0.6 s at a steady speed, taking 1.5 s in all.
			iTween.MoveTo (gameObject, iTween.Hash ("y", startPos.y - 60f,
				"easetype", iTween.EaseType.easeOutCubic, "time", 0.8f));
			yield return new WaitForSeconds (0.9f);
			iTween.MoveTo (gameObject, iTween.Hash ("y", startPos.y,
				"easetype", iTween.EaseType.linear, "time", 0.6f));
			yield return new WaitForSeconds (0.6f);
		}
	}
}
