using UnityEngine;

public class TomTutorialZPositioner : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}

	// LateUpdate is called once per frame, after all other update functions
	void LateUpdate()
	{
		// Runs after every Update, so the z of -50 holds even if another script moved the object
		// this frame.
		transform.position = new Vector3(transform.position.x, transform.position.y, -50f);
	}
}
