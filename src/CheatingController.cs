using TabTale;
using UnityEngine;
using strange.extensions.context.impl;

public class CheatingController : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
