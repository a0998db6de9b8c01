// The start: plays the host's part only. It builds the scene and the prefabs (engine assets in a Unity project, not
// written as files here), then runs the engine's frames for a minute of game time and prints what the NPCs do.
using System;
using UnityEngine;

public static class Program
{
	static GameObject Child(GameObject parent, string name, float z = 0)
	{
		var	child	=	new GameObject(name);
		child.transform.parent	=	parent.transform;
		child.transform.localPosition	=	new Vector3(0, 0, z);
		return	child;
	}
	
	static GameObject Prefab(string name)
	{
		var	prefab	=	new GameObject(name);
		Engine.AddPrefab("Prefabs/" + name, prefab);
		return	prefab;
	}
	
	static void AddNPC(string tag, float x, int bulletType)
	{
		var	npc	=	new GameObject(tag) { tag = tag };
		npc.AddComponent<Collider>();
		npc.AddComponent<NavMeshAgent>();
		Child(npc, "NPCBody").AddComponent<Animation>();
		Child(npc, "Choice");
		Child(npc, "Aim").AddComponent<PlayerAim>();
		var	control	=	npc.AddComponent<NPCControl>();
		control.bulletType	=	bulletType;
		control.objectLabel	=	npc.AddComponent<GUIText>();
		control.firePoint	=	Child(npc, "FirePoint", 0.5f).transform;
		control.paths	=	new Transform[3];
		for (var i = 0; i < control.paths.Length; i++)
		{
			control.paths[i]	=	new GameObject(tag + "Path" + i).transform;
			control.paths[i].position	=	new Vector3(x * 4, 0.5f, i * 6 - 6);
		}
		npc.transform.position	=	new Vector3(x, 0.5f, 0);
	}
	
	/// <summary>
	/// The scene: its groups, the player, two NPCs that see each other, the sky, and the prefabs that NPCControl loads.
	/// </summary>
	public static void BuildScene()
	{
		Engine.roots.Clear();
		foreach (var group in new[] { "PickupItemGroup", "DetonatorGroup", "NPCHUDGroup", "BulletGroup" })
			new GameObject(group);
		new GameObject("Player").AddComponent<PlayerControl>();
		
		Prefab("HealItemPrefab");
		Prefab("DetonatorNPCPrefab");
		var	hudText	=	Prefab("NPCHUDTextPrefab");
		hudText.AddComponent<HUDFollowTarget>();
		var	hudLabel	=	Child(hudText, "Label");
		hudLabel.AddComponent<GUIText>();
		hudLabel.AddComponent<HUDControl>();
		var	healthBar	=	Prefab("NPCHealthBarPrefab");
		healthBar.AddComponent<HUDFollowTarget>();
		Child(healthBar, "Slider").AddComponent<UISlider>();
		Prefab("NPCHUDLocationPrefab").AddComponent<HUDFollowLocation>();
		Prefab("BulletPrefab").AddComponent<Bullet>();
		Prefab("MeleeBulletPrefab").AddComponent<Bullet>().speed	=	5.0f;
		
		AddNPC("NPC", -2.0f, 0);
		AddNPC("NPCEnemy", 1.5f, 1);
		new GameObject("Sky").AddComponent<NPCSkyControl>().transform.position	=	new Vector3(0, 10, 20);
	}
	
	public static void Main()
	{
		BuildScene();
		var	npcs	=	new[] { GameObject.Find("NPC").GetComponent<NPCControl>(), GameObject.Find("NPCEnemy").GetComponent<NPCControl>() };
		var	player	=	GameObject.Find("Player").GetComponent<PlayerControl>();
		var	bullets	=	GameObject.Find("BulletGroup").transform;
		var	sky	=	GameObject.Find("Sky").transform;
		for (var frame = 1; frame <= 60 * 30; frame++)
		{
			Engine.Frame(1.0f / 30);
			if (frame % 30 != 0)
				continue;
			var	line	=	$"{frame / 30,2}s";
			foreach (var npc in npcs)
				line	+=	$" | {npc.tag} {npc.fmsState,-10} {npc.transform.position} hp {npc.healthState:F2}";
			Console.WriteLine($"{line} | score {player.playerScore} | bullets {bullets.childCount} | sky {sky.position}");
		}
	}
}
