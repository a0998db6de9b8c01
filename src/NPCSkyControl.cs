/*
 * Slides the object along at a set speed and, once z drops below -24, wraps it back to z 24 at a
 * random x.
 */
using UnityEngine;

public class NPCSkyControl : MonoBehaviour
{
	public	float	translationSpeedX;
	public	float	translationSpeedY;
	public	float	translationSpeedZ	=	-2.0f;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (transform.position.z < -24)
		{
			var	pos	=	transform.position;
			transform.position	=	new Vector3(UnityEngine.Random.Range(-18.0f, 18.0f), pos.y, 24);
			// Each wrap also draws a new forward speed between -9 and -5.
			translationSpeedZ	=	UnityEngine.Random.Range(-9.0f, -5.0f);
		}
		transform.Translate(new Vector3(translationSpeedX, translationSpeedY, translationSpeedZ) * Time.deltaTime);
	}
}
