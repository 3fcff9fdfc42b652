/*
 * Keeps the visible width of a 16:9 view at size 5; at 4:3 the size becomes about 6.67.
 */
using UnityEngine;

public class MainCameraScript : MonoBehaviour 
{

	// Use this for initialization
	void Awake () 
	{
		float aspectRatio = 16f / 9f;
		float calculatedSize = aspectRatio * 5f / Camera.main.aspect;
		Camera.main.orthographicSize = calculatedSize;
	}

}
