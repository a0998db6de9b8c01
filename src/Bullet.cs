using UnityEngine;

/// <summary>
/// Flies to its target each frame; on arrival an NPC target takes its own healthDamage.
/// </summary>
public class Bullet : MonoBehaviour
{
	public	Transform	target;
	public	float	speed	=	10.0f;
	
	void Update()
	{
		if (!target)
		{
			Destroy(gameObject);
			return;
		}
		
		transform.position	=	Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
		if (Vector3.Distance(transform.position, target.position) < 0.1f)
		{
			var	npc	=	target.GetComponent<NPCControl>();
			if (npc)
				npc.SetHealthDamage(npc.healthDamage);
			Destroy(gameObject);
		}
	}
}
