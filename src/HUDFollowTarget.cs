using UnityEngine;

/// <summary>
/// Keeps its object at its target's position each frame.
/// </summary>
public class HUDFollowTarget : MonoBehaviour
{
	public	Transform	target;
	
	public void Update()
	{
		if (target)
			transform.position	=	target.position;
	}
}
