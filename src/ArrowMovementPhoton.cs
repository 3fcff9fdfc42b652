using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The local player's arrow in a multiplayer match.
/// Made by PhotonNetwork.Instantiate: the player's own copy reads the drag, pulls and turns the bow
/// and is thrown on release; the opponent's copy follows its owner, mirrored onto the right, turns
/// the enemy bow and reports hits on this side's player.
/// </summary>
public class ArrowMovementPhoton : Photon.MonoBehaviour
{
	public bool isThrown;

	private Vector3 touchStartPos, touchEndPos;
	private Vector3 lookDir = Vector3.zero;
	private Rigidbody2D rigidBody;
	private Collider2D colli;
	private float maxSpeed = 30f;
	private float bow3Speed = 20f;
	private float minSpeed = 10f;
	private float trajectorySpeed;
	private float startTime;
	private float throwInterval;
	private byte bowState;

	void OnEnable()
	{
		// Hidden and held at the bow until thrown.
		LeanTween.alpha(gameObject, 0f, 0f);
		rigidBody = GetComponent<Rigidbody2D>();
		rigidBody.isKinematic = true;
		rigidBody.velocity = Vector2.zero;
		colli = GetComponent<Collider2D>();
	}

	void Start()
	{
		throwInterval = MultiGameContPhoton.instance.ArrowStartAnimTime;
		startTime = Time.time;
		GenerateUniqueName();
	}

	void Update()
	{
		if (!photonView.isMine) {
			return;
		}
		if (isThrown) {
			// A flying arrow points along its velocity, also while the match is paused or over.
			if (!rigidBody.isKinematic && rigidBody.velocity != Vector2.zero) {
				Quaternion flight = Quaternion.LookRotation(rigidBody.velocity, transform.TransformDirection(Vector3.up));
				transform.rotation = new Quaternion(0f, 0f, flight.z, flight.w);
			}
			if (transform.position.y < -6f) {
				PhotonNetwork.Destroy(gameObject);
			}
			return;
		}
		MultiGameContPhoton game = MultiGameContPhoton.instance;
		Vector3 touch = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Only the left half draws; its top-left corner is left to the buttons.
		if (game.IsGameOver || game.IsGamePaused || touch.x >= 0f || (touch.x < -3.5f && touch.y > 3f)) {
			return;
		}
		if (Input.GetMouseButtonDown(0)) {
			touchStartPos = new Vector3(touch.x, touch.y, 0f);
		} else if (Input.GetMouseButtonUp(0) && !EventSystem.current.IsPointerOverGameObject()) {
			if (Time.time - startTime > throwInterval) {
				touchEndPos = new Vector3(touch.x, touch.y, 0f);
				ThrowArrow();
			}
		} else if (Input.GetMouseButton(0)) {
			touchEndPos = new Vector3(touch.x, touch.y, 0f);
			// The aim points from the touch back to its start, like a pulled string, never backwards.
			Vector3 direction = (touchStartPos - touchEndPos).normalized;
			if (direction.x > 0f) {
				lookDir = direction;
			}
			if (Time.time - startTime > throwInterval) {
				// Each pull stage is entered once: 10, 20 and 30 units of speed divide them.
				trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20f;
				byte stage = (byte)(trajectorySpeed > maxSpeed ? 4 : trajectorySpeed > bow3Speed ? 3 : trajectorySpeed > minSpeed ? 2 : 1);
				if (bowState != stage) {
					bowState = stage;
					if (stage == 4) {
						game.BowPull4();
					} else if (stage == 3) {
						game.BowPull3();
					} else if (stage == 2) {
						game.BowPull2();
					} else {
						game.BowPull1();
					}
				}
			}
			if (lookDir != Vector3.zero && trajectorySpeed != 0f) {
				Quaternion look = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
				Quaternion rotation = new Quaternion(0f, 0f, look.z, look.w);
				// The aim stays within 85 degrees of the horizontal.
				if (rotation.eulerAngles.z < 85f || rotation.eulerAngles.z > 275f) {
					transform.rotation = rotation;
					game.ChangeBowRotation(rotation);
				}
			}
		}
	}

	/// <summary>
	/// The owner sends where its arrow is and whether it flies; the other side mirrors it as
	/// SetEnemyStartPosition mirrors the opponent, and turns the enemy bow with the aim.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting) {
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation.eulerAngles.z);
			stream.SendNext(isThrown);
		} else {
			Vector3 pos = (Vector3)stream.ReceiveNext();
			float z = (float)stream.ReceiveNext();
			transform.position = new Vector3(-pos.x + 0.3f, pos.y, pos.z);
			transform.rotation = Quaternion.Euler(0f, 0f, 180f - z);
			if (!isThrown) {
				MultiGameContPhoton.instance.ChangeEnemyBowRotation(z);
			}
			if ((bool)stream.ReceiveNext() && !isThrown) {
				isThrown = true;
				LeanTween.alpha(gameObject, 1f, 0f);
			}
		}
	}

	/// <summary>
	/// Parts are told apart by name (head, body) or the tag Leg. The own arrow scores on the enemy
	/// and sticks, unless strong; the opponent's copy, once thrown, scores on this side's player.
	/// </summary>
	void OnTriggerEnter2D(Collider2D coll)
	{
		if (coll.tag == "EnemyBow" || coll.tag == "PlayerBow" || coll.tag == "Platform" || coll.transform.parent == null) {
			return;
		}
		MultiGameContPhoton game = MultiGameContPhoton.instance;
		if (!photonView.isMine) {
			if (isThrown && coll.transform.parent.tag == "Player") {
				if (coll.gameObject.name == "head") {
					game.PlayerHeadShot();
				} else if (coll.gameObject.name == "body1") {
					game.PlayerBodyShot(gameObject.name);
				} else if (coll.tag == "Leg") {
					game.PlayerLegShot(gameObject.name);
				}
			}
			return;
		}
		if (coll.transform.parent.tag != "Enemy") {
			return;
		}
		if (SingletonBehaviour<InventoryController>.instance.CurrentArrow != ArrowType.Strong) {
			rigidBody.isKinematic = true;
			rigidBody.velocity = Vector2.zero;
			transform.SetParent(coll.transform);
			colli.enabled = false;
		} else {
			SingletonBehaviour<SoundController>.instance.PlayArrowPenetrateSound(0f);
		}
		if (coll.gameObject.name == "head") {
			game.EnemyHeadShot();
		} else if (coll.gameObject.name == "body") {
			game.EnemyBodyShot(gameObject.name);
		} else if (coll.tag == "Leg") {
			game.EnemyLegShot(gameObject.name);
		}
	}

	/// <summary>
	/// Thrown with the drag's force, clamped to 10..30 and applied for one physics step.
	/// </summary>
	private void ThrowArrow()
	{
		Vector3 direction = transform.right;
		float speed = Vector3.Distance(touchStartPos, touchEndPos) * 20f;
		if (speed > maxSpeed) {
			speed = maxSpeed;
		} else if (speed < minSpeed) {
			speed = minSpeed;
		}
		rigidBody.isKinematic = false;
		rigidBody.AddForce(direction * speed, ForceMode2D.Force);

		ArrowType arrowType = SingletonBehaviour<InventoryController>.instance.CurrentArrow;
		if (arrowType == ArrowType.Standard) {
			SingletonBehaviour<SoundController>.instance.PlayArrowThrowSound(0f);
		} else if (arrowType == ArrowType.Flamed) {
			SingletonBehaviour<SoundController>.instance.PlayArrowThrowFlamedSound(0f);
		} else {
			SingletonBehaviour<SoundController>.instance.PlayArrowThrowStrongSound(0f);
		}
		isThrown = true;
		LeanTween.alpha(gameObject, 1f, 0f);
		MultiGameContPhoton.instance.BowPull1();
		if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot) {
			SingletonBehaviour<BotController>.instance.PlayerArrowThrown(direction);
		}
	}

	private void GenerateUniqueName()
	{
		// The body and leg hits take the name to count one arrow once.
		gameObject.name = "Arrow_" + Random.Range(1.1f, 100.1f) + "AA" + Random.value;
	}
}
