/*
 * Shows a five-second countdown such as 4:37 and destroys the parent once time runs out while the
 * object is still at its start position.
 */
using UnityEngine;

public class PotionTimer : MonoBehaviour {

	[SerializeField] TextMesh tm;

	float timeLeft = 5.0f;
	Vector3 startPos;

	void Start()
	{
		startPos = transform.position;
	}

	void Update()
	{
		tm.text = timeLeft.ToString("0.00").Replace(".",":");
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0.0f && transform.position == startPos)
		{
			if (transform.parent)
			Destroy(transform.parent.gameObject);
		}
	}
}
