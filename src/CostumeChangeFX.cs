using UnityEngine;

public class CostumeChangeFX : MonoBehaviour
{
	private ParticleSystem particles;



	public CostumeChangeFX()
	{
	}

	// Use this for initialization
	void Start ()
	{

		particles = GetComponent<ParticleSystem>();
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(isActiveAndEnabled)
		{
	
// IsAlive(true) includes child particle systems, so the object stays until all of them finish.
if(!particles.IsAlive(true))
		{
			Object.Destroy(gameObject);
		}
			}
		}
}
