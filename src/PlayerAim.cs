using UnityEngine;

/// <summary>
/// Marker component: NPCControl finds the aim child by this type and rotates it.
/// </summary>
public class PlayerAim : MonoBehaviour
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
