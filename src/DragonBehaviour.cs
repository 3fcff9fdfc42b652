/*
 * Runs one dragon enemy: it spawns a health slider on the UI canvas, breathes flame on a repeating
 * timer, takes damage through the public shot methods called by its hit colliders, and plays a
 * death sequence once health reaches zero. Update copies health into the slider every frame and
 * starts the death coroutine, and the dying flag keeps that coroutine from running twice. Start
 * must run before Update, because Update reads the slider and the head object that Start sets up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class DragonBehaviour : MonoBehaviour {

	[SerializeField]
	private GameObject flamePrefab;

	[SerializeField]
	private Transform flameStartPoint;

	[SerializeField]
	private GameObject healthSliderPrefab;


	private GameObject head;

	private GameObject healthSliderGO;
	private Slider healthSlider;

	private float health;


	public bool dying;


	void Start() {
		
		// The slider is placed at the screen point that matches a spot 2 units right of and 1.5
		// units above the dragon.
		Vector3 screenPosDisplay = Camera.main.WorldToScreenPoint (new Vector3(transform.position.x + 2f, transform.position.y + 1.5f, transform.position.z));
		healthSliderGO = Instantiate (healthSliderPrefab, screenPosDisplay, Quaternion.identity);

		healthSliderGO.transform.SetParent (GameObject.FindGameObjectWithTag ("Canvas").transform);
		// Sibling index 6 fixes the slider's draw order among the children of the object tagged
		// "Canvas".
		healthSliderGO.transform.SetSiblingIndex (6);

		healthSlider = healthSliderGO.GetComponent<Slider> ();

		// Health starts at 100, so three neck shots (35 each, ending at -5) or 100 body shots (1
		// each) kill the dragon.
		health = 100f;
		healthSlider.maxValue = 100f;


		// The head must sit at body/head in the hierarchy, or Start throws here before InvokeFlame
		// is reached.
		head = transform.Find ("body").Find ("head").gameObject;


		InvokeFlame ();
	}

	void Update() {

		if (SingletonBehaviour<GameManager>.instance.IsGameOver) {
			// CancelInvoke only stops later FlameAnim calls; it does not end a flame burst that
			// has already started.
			CancelInvoke ();
		}

		healthSlider.value = health;

		if (dying) {
			return;
		}

		// Health can go below zero, so the test is <= 0 and not == 0.
		if (health <= 0) {
			StartCoroutine (_Die ());
		}
	}



	public void InvokeFlame() {
		// The method is called by its string name, so renaming FlameAnim stops the breath without
		// any error; the first burst comes after 5 s and later bursts every 10 s.
		InvokeRepeating ("FlameAnim", 5f, 10f);
	}

	void FlameAnim() {
		StartCoroutine (_FlameAnim ());
	}

	private IEnumerator _FlameAnim() {

		LeanTween.rotateZ (head, 30f, 0.5f);

		SingletonBehaviour<SoundController>.instance.PlayDragonFlameSound (0f);
	
		// Ten flames, 0.1 s apart in real time, make about a 1 s burst that ignores Time.timeScale
		// while the head tilts to 30 degrees.
		for(int i = 0; i < 10; i++) {
			Instantiate (flamePrefab, flameStartPoint.position, Quaternion.identity);
			yield return new WaitForSecondsRealtime (0.1f);
		}

		LeanTween.rotateZ (head, 0f, 0.3f);
	}


	public void BodyShotDragon() {
		health -= 1;
	}

	public void NeckShotDragon(){

		SingletonBehaviour<SoundController>.instance.PlayDragonHeadshotSound (0f);
		health -= 35f;
	}


	private IEnumerator _Die() {
		// The guard matters because Update may start this coroutine again before dying is set.
		if (dying) {
			yield break;
		}

		dying = true;

		CancelInvoke ();


		SingletonBehaviour<GameManager> .instance.KillEnemy (0, true);

		SingletonBehaviour<SoundController>.instance.PlayDragonDeathSound (0f);

		float timer = 0.5f;

		// The Animator is turned off first so it does not override the limb rotations tweened
		// below.
		gameObject.GetComponent<Animator> ().enabled = false;

		LeanTween.rotateZ (head, 90f, timer);

		Transform body = transform.Find ("body");

		LeanTween.rotateZ (body.Find("arm_right").gameObject, 90F, timer);

		LeanTween.rotateZ (body.Find("arm_left").gameObject, 90f, timer);

		LeanTween.rotateZ (body.Find("wing_right").gameObject, -60f, timer);

		LeanTween.rotateZ (body.Find("wing_left").gameObject, -60f, timer);

		LeanTween.rotateZ (body.Find("foot_right").gameObject, 150f, timer);

		LeanTween.rotateZ (body.Find("foot_left").gameObject, 150f, timer);

		LeanTween.rotateZ (body.Find("tail_point").gameObject, -50f, timer);

		LeanTween.moveLocalY (body.gameObject, -3.05f, timer);


		// Timeline from death: limbs collapse over 0.5 s, the victory sound plays at 0.5 s, the
		// slider is removed at 1 s and the dragon at 2 s.
		yield return new WaitForSeconds (0.5f);

		SingletonBehaviour<SoundController>.instance.PlayVictorySound (0f);

		yield return new WaitForSeconds (0.5f);

		Destroy (healthSliderGO);

		yield return new WaitForSeconds (1f);

		Destroy (gameObject);
	}
}
