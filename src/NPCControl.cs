/*
 * Drives an NPC tank. Awake finds named scene groups and loads prefabs, Start builds the HUD and a
 * five-state FSM, and each Update picks a target, turns the aim child and lets the current FSM
 * state reason and then act. Public patrol, chase, return and attack methods move the NavMeshAgent
 * and fire bullets. Health runs from 0 to 1, and at 0.01 or below the NPC explodes, may drop a
 * heal item and respawns at its start position with full health.
 */
using System;
using UnityEngine;
using AIEngine;

public class NPCControl : MonoBehaviour
{
	public	NavMeshAgent	navAgent;
	public	GameObject	player;
	public	PlayerControl	playerScript;
	public	Transform tankBody;
	public	GUIText	objectLabel;
	/// <summary>
	/// Waypoints scanned by SearchNearWayPoint and passed to the path states; currentWayPoint
	/// indexes into this array.
	/// </summary>
	public	Transform[] paths;
	
	public Transform target;
	/// <summary>
	/// Position to head back to after a chase; SetReturnPoint captures it only while returnedPoint
	/// is true.
	/// </summary>
	public Vector3 returnPoint;
	public string fmsState;
	public FSMSystem	fsm;
	public GameObject	choiceGameObject;
	
	public 	Vector3	startPosition;
	public 	Vector3	endPosition;
	
	public	int	currentWayPoint;
	public	Vector3	oldPosition;
	
	/// <summary>
	/// Read once in Awake: 1 loads the melee bullet prefab, and any other value loads the normal
	/// one.
	/// </summary>
	public int	bulletType;
	public	GameObject	bulletPrefab;
	public	GameObject	bulletInstance;
	public	GameObject	detonatorPrefab;
	private	Transform	detonatorGroup;
	public	GameObject	healItemPrefab;
	private	Transform	pickupItemGroup;
	public	Transform	firePoint;
	private	Transform	bulletGroup;
	public	float	attackRange	=	3.0f;
	public	float	visualRange	=	4.0f;
	/// <summary>
	/// A latch: true means no return trip is pending, so the next SetReturnPoint may record a new
	/// point.
	/// </summary>
	public	bool	returnedPoint	=	true;
	private	float	coolTime	=	1.0f;
	/// <summary>
	/// Starts at -1, so with coolTime 1 the first AttackPlayer call fires as soon as Time.time
	/// passes 0.
	/// </summary>
	private	float	lastCheckTime	=	-1.0f;
	
	public	float	healthMax	=	1.0f;
	public	float	healthState	=	1.0f;
	public	float	healthDamage	=	0.1f;
	private	GameObject	npcHUDTextPrefab;
	private	GameObject	npcHealthBarPrefab;
	private	GameObject	npcHUDLocationPrefab;
	private	Transform	npcHUDGroup;
	private	UISlider	npcHealthScript;
	private	HUDControl	npcHUDScript;
	/// <summary>
	/// Set by the renderer visibility callbacks; Death only spawns the explosion effect while this
	/// is true.
	/// </summary>
	public	bool	visible	=	true;
	
	public	string	idleClipName	=	"Take 001";
	public	string	walkClipName	=	"Take 001";
	private	PlayerAim	aimScript;
	
	
	/// <summary>
	/// The current state's transition table decides which state follows; a transition missing from
	/// that table is handled by FSMSystem.
	/// </summary>
	public	void SetTransition(Transition t)
	{
		fsm.PerformTransition(t);
	}
	
	private	void OnBecameInvisible()
	{
		visible	=	false;
	}
	
	private	void OnBecameVisible()
	{
		visible	=	true;
	}
	
	/// <summary>
	/// GameObject.Find returns null for a missing name, so PickupItemGroup, DetonatorGroup,
	/// NPCHUDGroup, Player and BulletGroup must all exist or the following .transform or
	/// GetComponent access throws.
	/// </summary>
	private	void Awake()
	{
		tankBody	=	transform.FindChild("NPCBody");
		tankBody.animation.wrapMode	=	WrapMode.Loop;
		
		pickupItemGroup	=	GameObject.Find("PickupItemGroup").transform;
		healItemPrefab	=	Resources.Load("Prefabs/HealItemPrefab", typeof(GameObject)) as GameObject;
		
		var	choiceTrans	=	transform.FindChild("Choice");
		if (choiceTrans)
		{
			choiceGameObject	=	choiceTrans.gameObject;
			// The Choice child starts hidden; Death hides it again.
			choiceGameObject.active	=	false;
		}
		
		navAgent	=	gameObject.GetComponent<NavMeshAgent>();
		
		detonatorGroup	=	GameObject.Find("DetonatorGroup").transform;
		detonatorPrefab	=	Resources.Load("Prefabs/DetonatorNPCPrefab", typeof(GameObject)) as GameObject;
		
		npcHUDGroup	=	GameObject.Find("NPCHUDGroup").transform;
		npcHUDTextPrefab	=	Resources.Load("Prefabs/NPCHUDTextPrefab", typeof(GameObject)) as GameObject;
		npcHealthBarPrefab	=	Resources.Load("Prefabs/NPCHealthBarPrefab", typeof(GameObject)) as GameObject;
		npcHUDLocationPrefab	=	Resources.Load("Prefabs/NPCHUDLocationPrefab", typeof(GameObject)) as GameObject;
		
		player	=	GameObject.Find("Player");
		playerScript	=	player.GetComponent<PlayerControl>();
		
		bulletGroup	=	GameObject.Find("BulletGroup").transform;
		switch (bulletType)
		{
			default:
				bulletPrefab	=	Resources.Load("Prefabs/BulletPrefab", typeof(GameObject)) as GameObject;
				break;
			
			case 1:
				bulletPrefab	=	Resources.Load("Prefabs/MeleeBulletPrefab", typeof(GameObject)) as GameObject;
				break;
		}
		
		// Begins at full health and stores the spawn point that Death returns to, then picks a
		// first random patrol target.
		healthState	=	healthMax;
		startPosition	=	transform.position;
		oldPosition	=	transform.position;
		SetEndPosition();
	}
	
	/// <summary>
	/// The local scale is saved before reparenting and restored afterwards, because assigning
	/// transform.parent keeps the world scale and would change it.
	/// </summary>
	private	void CreateHUDLocation()
	{
		var	npcHUDLocationInstance	=	Instantiate(npcHUDLocationPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		var	scale	=	npcHUDLocationInstance.transform.localScale;
		var	hudLocationScript	=	npcHUDLocationInstance.GetComponent<HUDFollowLocation>();
		hudLocationScript.target	=	transform;
		npcHUDLocationInstance.transform.parent	=	npcHUDGroup;
		npcHUDLocationInstance.transform.localScale	=	scale;
	}
	
	private	void CreateHUDText()
	{
		var	npcHUDTextInstance	=	Instantiate(npcHUDTextPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		var	hudScript	=	npcHUDTextInstance.GetComponent<HUDFollowTarget>();
		
		hudScript.target	=	transform;
		npcHUDTextInstance.transform.parent	=	npcHUDGroup;
		npcHUDTextInstance.transform.localScale	=	Vector3.one;
		// Kept so SetHealthDamage can show damage numbers.
		npcHUDScript	=	npcHUDTextInstance.GetComponentInChildren<HUDControl>();
	}
	
	private	void CreateHealthBar()
	{
		var	npcHealthBarInstance = Instantiate(npcHealthBarPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		var	hudScript	=	npcHealthBarInstance.GetComponent<HUDFollowTarget>();
		
		hudScript.target	=	transform;
		npcHealthBarInstance.transform.parent	=	npcHUDGroup;
		npcHealthBarInstance.transform.localScale	=	Vector3.one;
		// Kept so SetHealthState can drive the bar.
		npcHealthScript	=	npcHealthBarInstance.GetComponentInChildren<UISlider>();
	}
	
	private	void CreateHUDDisplay()
	{
		CreateHUDText();
		CreateHealthBar();
		CreateHUDLocation();
	}
	
	/// <summary>
	/// Runs after every Awake, so the prefabs loaded there are ready; the FSM has to exist before
	/// Update reads fsm.CurrentState.
	/// </summary>
	private	void Start()
	{
		CreateHUDDisplay();
		
		aimScript	=	transform.GetComponentInChildren<PlayerAim>();
		MakeFSM();
	}
	
	/// <summary>
	/// Picks a point uniformly in the square from -18 to 18 on x and z, at height 0.5.
	/// </summary>
	void SetEndPosition()
	{
		var	x	=	UnityEngine.Random.Range(-18.0f, 18.0f);
		var	z	=	UnityEngine.Random.Range(-18.0f, 18.0f);
		endPosition	=	new Vector3(x, 0.5f, z);
	}
	
	private	void AttachAnimation()
	{
	}
	
	private void Fire()
	{
		SendMessage("AttachAnimation");
		
		// Direction from the body centre to the fire point, flattened to the body's height, so the
		// bullet leaves along the muzzle offset with no pitch; target must be set because its
		// transform is handed to the bullet.
		var	dir	=	new Vector3(firePoint.position.x, transform.position.y, firePoint.position.z) - transform.position;
		var	rotation = Quaternion.LookRotation(dir);
		bulletInstance	=	Instantiate(bulletPrefab, firePoint.position, rotation) as GameObject;
		if (bulletInstance)
			bulletInstance.GetComponent<Bullet>().target	=	target.transform;
		bulletInstance.transform.parent	=	bulletGroup;
	}
	
	private	void ExplodeEffect(Vector3 vec)
	{
		// The effect appears one unit above the given point.
		var	detonatorInstance	=	Instantiate(detonatorPrefab, vec + Vector3.up, Quaternion.identity) as GameObject;
		detonatorInstance.transform.parent	=	detonatorGroup;
	}
	
	private	void SpawnPickupItem(Vector3 pos)
	{
		// Integer Random.Range excludes the upper bound, so 0 to 19 are drawn and only 0 and 1
		// pass, a 2 in 20 chance.
		if (UnityEngine.Random.Range(0, 20) < 2)
		{
			var	spawnInstance	=	Instantiate(healItemPrefab, pos, Quaternion.identity) as GameObject;
			spawnInstance.transform.parent	=	pickupItemGroup;
		}
	}
	
	/// <summary>
	/// Respawns instead of destroying: effect if on screen, a possible drop, back to startPosition
	/// at full health, a LostPlayer transition, and returnedPoint reset so the next chase records a
	/// fresh return point.
	/// </summary>
	private	void Death()
	{
		if (visible)
		  ExplodeEffect(transform.position);
		SpawnPickupItem(transform.position);
		transform.position	=	startPosition;
		SetHealthState(1.0f);
		SetTransition(Transition.LostPlayer);
		returnedPoint	=	true;
		if (choiceGameObject)
		{
			choiceGameObject.active	=	false;
		}
	}
	
	
	public	void SetHealthDamage(float damage)
	{
		if (damage > 0)
		{
			// Shows hundredths plus jitter from -5 to 4; for example, damage 0.1 gives 10 plus
			// jitter, which is 5 to 14.
			var	damageInt	=	Mathf.RoundToInt(damage * 100.0f) + UnityEngine.Random.Range(-5, 5);
			npcHUDScript.DisplayHUD("-" + damageInt, Color.red);
		}
		
		// Zero or negative damage skips the popup but still goes through here; negative damage
		// heals, capped at 1.
		SetHealthState(Mathf.Clamp(healthState - damage, 0, 1.0f));
	}
	
	public	void SetHealthState(float state)
	{
		healthState	=	Mathf.Clamp(state, 0.0f, 1.0f);
		npcHealthScript.sliderValue	=	state;
		
		// Leftovers of 0.01 or less count as dead. Death calls SetHealthState(1.0), which is above
		// this threshold, so it does not recurse.
		if (healthState <= 0.01f)
		{
			Death();
			playerScript.SetPlayerScore(2000);
		}
	}
	
	public	void SetFmsState(string state)
	{
		fmsState	=	state;
		if (objectLabel)
			objectLabel.text	=	state;
	}
	
	/// <summary>
	/// Records a position once per excursion; returnedPoint then stays false until ReachReturnPoint
	/// finds the NPC within 0.5 units or Death resets it.
	/// </summary>
	public	void SetReturnPoint()
	{
		if (returnedPoint)
		{
			returnPoint	=	transform.position;
			returnedPoint	=	false;
		}
	}
	
	public	bool	ReachReturnPoint()
	{
		if (Vector3.Distance(transform.position, returnPoint) < 0.5f)
			returnedPoint	=	true;
		return	returnedPoint;
	}
	
	public	void	AttackPlayer()
	{
		// Fires at most once per coolTime seconds; calls in between do nothing.
		if (Time.time > lastCheckTime + coolTime)
		{
			Fire();
			lastCheckTime	=	Time.time;
		}
	}
	
	/// <summary>
	/// A linear scan that starts from the current index and keeps it on ties. Example: if waypoint
	/// 0 is 5 units away, 1 is 3 and 2 is 4, then 1 replaces 0, 2 loses to 1, and 1 is returned.
	/// </summary>
	public	int	SearchNearWayPoint()
	{
		Transform	path, nearestPath;
		
		for (var i = 0; i < paths.Length; i ++)
		{
			path	=	paths[i];
			// nearestPath is re-read each pass, so the comparison is always against the current best;
			// currentWayPoint must be a valid index into paths.
			nearestPath	=	paths[currentWayPoint];
			
			if (Vector3.Distance(path.position, transform.position) < Vector3.Distance(nearestPath.position, transform.position))
			{
				currentWayPoint	=	i;
			}
		}
		
		return currentWayPoint;
	}
	
	public	void	GoStartPath()
	{
		PatrolPath();
	}
	
	public	void	GoCurrentPathPoint()
	{
	}
	
	public	void	ClearPathFind()
	{
		navAgent.ResetPath();
	}
	
	/// <summary>
	/// Aims at the target only while fmsState is exactly "Attack"; otherwise the point one unit
	/// ahead makes the two angles in LookPosition cancel, easing the aim back to the body's
	/// heading.
	/// </summary>
	public	void	LookTarget()
	{
		if (fmsState == "Attack")
		{
			if (target		!=	null)
				LookPosition(target.transform.position);
			else
				LookPosition(transform.position + transform.forward);
		}
		else
		{
			LookPosition(transform.position + transform.forward);
		}
	}
	
	/// <summary>
	/// Returns +1 or -1 for the side of targetDir around up; a zero dot gives +1, as Mathf.Sign(0)
	/// is 1.
	/// </summary>
	public int AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up) {
	    var	cross	=	Vector3.Cross( fwd, targetDir);
	    var	dot	=	Vector3.Dot( cross, up);
	    return (int)Mathf.Sign(dot);
	}
	
	/// <summary>
	/// Turns Vector3.Angle's unsigned 0 to 180 result into 0 to 360 by side, so 90 on the -1 side
	/// becomes 270; a result above 359.9999 drops by 360, so near-zero angles stay near zero.
	/// </summary>
	public	float	ContAngle(Vector3 fwd, Vector3 targetDir)
	{
		var	angle	=	Vector3.Angle(fwd, targetDir);
		if (AngleDir(fwd, targetDir, Vector3.up)	== -1)
		{
			angle	=	360 - angle;
			if (angle > 359.9999f)
				angle	-=	360.0f;
			return	angle;
		}
		return	angle;
	}
	
	/// <summary>
	/// angle is the target's heading from world forward and bodyAngle undoes the body's own
	/// heading, so their product is the heading relative to the body; Slerp at 3·deltaTime eases
	/// the aim child toward it about local z.
	/// </summary>
	public	void	LookPosition(Vector3 pos)
	{
		
		var	targetDir	=	pos - transform.position;
		var	angle	=	ContAngle(Vector3.forward, targetDir);
		var	bodyAngle	=	ContAngle(transform.forward, Vector3.forward);
		
		var	targetRotation	=	Quaternion.AngleAxis(angle, Vector3.forward);
		var	bodyRotation	=	Quaternion.AngleAxis(bodyAngle, Vector3.forward);
		aimScript.transform.localRotation	=	Quaternion.Slerp(aimScript.transform.localRotation, targetRotation * bodyRotation, 3.0f * Time.deltaTime);
	}
	
	/// <summary>
	/// Wanders between random points: within 1.5 units of endPosition a new one is chosen, and the
	/// agent is re-aimed on every call; the waypoint index is returned unchanged.
	/// </summary>
	public	int	PatrolPath()
	{
		if (Vector3.Distance(endPosition, transform.position) < 1.5f)
		{
			SetEndPosition();
		}
		
		navAgent.SetDestination(endPosition);
		return	currentWayPoint;
	}
	
	public	void ReturnStoppedPath()
	{
		navAgent.SetDestination(returnPoint);
	}
	
	public	void ChasePlayer()
	{
		// With no target the agent keeps its previous destination.
		if (target)
		{
			navAgent.SetDestination(target.transform.position);
		}
	}
	
	/// <summary>
	/// The tag pair depends on this object's tag: "NPC" looks for "Player" or "NPCEnemy", and any
	/// other tag looks for "PlayerB" or "NPC". A kept target is replaced only by a strictly closer
	/// match.
	/// </summary>
	protected	Transform	SearchNearestWeakEnemy()
	{
		Transform	tmpTransform	=	null;
		
		var	hitColliders	=	Physics.OverlapSphere(transform.position, visualRange);
		var	tag	=	"Player";
		var	tag2	=	"NPCEnemy";
		
		if (this.tag != "NPC")
		{
			tag	=	"PlayerB";
			tag2	=	"NPC";
		}
		
		for (var i = 0; i < hitColliders.Length; i++)
		{
			tmpTransform	=	hitColliders[i].transform;
			
			if (tmpTransform.tag == tag || tmpTransform.tag == tag2)
			{
				if (target != tmpTransform)
				{
					if (target	==	null || Vector3.Distance(tmpTransform.transform.position, transform.position) < Vector3.Distance(target.transform.position, transform.position))
						target	=	tmpTransform;
				}
			}
		}
		
		// OverlapSphere reports any collider touching the sphere, so a pivot can lie beyond
		// visualRange; this drops such a target, and also a kept target that has since moved away.
		if (target != null && Vector3.Distance(target.transform.position, transform.position) > visualRange)
		{
			target	=	null;
		}
		
		return	target;
	}
	
	void	UpdateLookRotation()
	{
		LookTarget();
	}
	
	/// <summary>
	/// The target is refreshed before aiming and before Reason, which may switch states, so Act
	/// then runs for whichever state Reason left current.
	/// </summary>
	public void Update()
	{
		SearchNearestWeakEnemy();
		UpdateLookRotation();
		
		fsm.CurrentState.Reason(player, gameObject);
        fsm.CurrentState.Act(player, gameObject);
	}
	
	/// <summary>
	/// All four states other than goStartPathState map KillPlayer to GoingStartPath, and LostPlayer
	/// leads from chasing or attacking to ReturnStoppedPath.
	/// </summary>
	void	MakeFSM()
	{
		var	goStartPathState	= new GoingStartPathState(paths, gameObject);
       		goStartPathState.AddTransition(Transition.ReachedStartPath, StateID.FollowingPath);
		
		var	followPathState	= new FollowPathState(paths, gameObject);
		followPathState.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);
		followPathState.AddTransition(Transition.KillPlayer, StateID.GoingStartPath);
		
		var	chasePlayerState	= new ChasePlayerState(gameObject);
        	chasePlayerState.AddTransition(Transition.LostPlayer, StateID.ReturnStoppedPath);
        	chasePlayerState.AddTransition(Transition.InRange, StateID.AttackPlayer);
		chasePlayerState.AddTransition(Transition.KillPlayer, StateID.GoingStartPath);
		
		var	attackPlayerState	= new AttackPlayerState(gameObject);
		attackPlayerState.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);
		attackPlayerState.AddTransition(Transition.LostPlayer, StateID.ReturnStoppedPath);
		attackPlayerState.AddTransition(Transition.KillPlayer, StateID.GoingStartPath);
		
       		var	returnStoppedPathState	= new ReturnStoppedPathState(paths, gameObject);
        	returnStoppedPathState.AddTransition(Transition.ReturnedPath, StateID.FollowingPath);
		returnStoppedPathState.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);
		returnStoppedPathState.AddTransition(Transition.KillPlayer, StateID.GoingStartPath);
		
		fsm = new FSMSystem();
        fsm.AddState(goStartPathState);
		fsm.AddState(followPathState);
		fsm.AddState(chasePlayerState);
		fsm.AddState(attackPlayerState);
		fsm.AddState(returnStoppedPathState);
		
		// ReachedStartPath appears only in goStartPathState's table, where it leads to
		// FollowingPath.
		SetTransition(Transition.ReachedStartPath);
	}

}
