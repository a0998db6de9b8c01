/*
 * Checks the NPCs from end to end: each test builds the example's scene in the constructor, sets
 * up its case by moving, retagging or hiding objects, and steps Engine.Frame at 1/30 s. It then
 * reads NPCControl's public fields, the HUD and bullet groups and the player's score. RunUntil
 * stops when its condition holds or after 300 frames (ten seconds of game time), so a condition
 * that never holds ends in a failing assert rather than a hang.
 */
using AIEngine;
using UnityEngine;
using Xunit;

// One scene a test, built by the example; tests in one class run one at a time over the engine's static scene.
public class NPCTests
{
	readonly	NPCControl	npc;
	readonly	NPCControl	enemy;
	
	public NPCTests()
	{
		Program.BuildScene();
		npc	=	GameObject.Find("NPC").GetComponent<NPCControl>();
		enemy	=	GameObject.Find("NPCEnemy").GetComponent<NPCControl>();
	}
	
	static void Frames(int count)
	{
		for (var i = 0; i < count; i++)
			Engine.Frame(1.0f / 30);
	}
	
	static void RunUntil(System.Func<bool> done)
	{
		for (var i = 0; i < 300 && !done(); i++)
			Engine.Frame(1.0f / 30);
	}
	
	static Transform Group(string name)	=>	GameObject.Find(name).transform;
	/// <summary>
	/// GetChild(0) is taken to be this NPC's damage-number text, and GetComponentInChildren finds
	/// the GUIText on its Label child.
	/// </summary>
	static GUIText HUDText	=>	Group("NPCHUDGroup").GetChild(0).GetComponentInChildren<GUIText>();
	
	[Fact]
	public void Start_WakesTheNPCsWithHUDStateMachineAndLabel()
	{
		Frames(1);
		// Six children means three HUD objects for each of the two NPCs; the HUD test below checks
		// that the first three follow the NPC.
		Assert.Equal(6, Group("NPCHUDGroup").childCount);
		Assert.NotNull(npc.fsm.CurrentState);
		Assert.Equal(npc.fmsState, npc.objectLabel.text);
	}
	
	[Fact]
	public void Patrol_DrivesToARandomGoalInTheSquareAndPicksANewOneThere()
	{
		// An inactive enemy is hidden from OverlapSphere and the frame loop, so the NPC has
		// nothing to spot and stays on patrol.
		enemy.gameObject.active	=	false;
		Frames(1);
		var	goal	=	npc.endPosition;
		Assert.Equal("FollowPath", npc.fmsState);
		Assert.True(System.Math.Abs(goal.x) <= 18 && System.Math.Abs(goal.z) <= 18 && goal.y == 0.5f);
		var	distance	=	Vector3.Distance(npc.transform.position, goal);
		Frames(10);
		// Ten frames at NavMeshAgent's default speed of 3.5 cover 3.5 × 10 / 30 ≈ 1.17 units, so
		// the gap must shrink by more than 1.
		Assert.True(Vector3.Distance(npc.transform.position, goal) < distance - 1);
		// Placing the NPC on its goal makes the next frame's patrol choose a new one.
		npc.transform.position	=	goal;
		Frames(1);
		Assert.NotEqual(goal, npc.endPosition);
	}
	
	[Fact]
	public void SpotAndChase_ChasesAnEnemyInSightAndRecordsWhereItLeftThePatrol()
	{
		Frames(1);
		Assert.Equal("Chase", npc.fmsState);
		Assert.Same(enemy.transform, npc.target);
		// The chase begins where the patrol began, so the recorded return point is the start
		// position.
		Assert.Equal(npc.startPosition, npc.returnPoint);
		Frames(1);
		// The NPCs spawn at x = -2 and 1.5, which is 3.5 apart, so a gap under 3.5 shows that the
		// chase moved them closer.
		Assert.True(Vector3.Distance(npc.transform.position, enemy.transform.position) < 3.5f);
	}
	
	[Fact]
	public void Attack_StopsAimsAndFiresABulletThatHitsTheTarget()
	{
		RunUntil(() => npc.fmsState == "Attack");
		Assert.Same(Group("BulletGroup"), npc.bulletInstance.transform.parent);
		Assert.Same(enemy.transform, npc.bulletInstance.GetComponent<Bullet>().target);
		var	position	=	npc.transform.position;
		Frames(30);
		// ClearPathFind runs on every Attack frame, so the NPC's position must not change while it
		// fires.
		Assert.Equal(position, npc.transform.position);
		Assert.True(enemy.healthState < 1);
		var	aim	=	npc.GetComponentInChildren<PlayerAim>().transform;
		// A 90° turn about forward takes up to (-1, 0, 0), and the Aim child's rotated up axis
		// must land within 0.1 of it.
		Assert.True(Vector3.Distance(Quaternion.AngleAxis(90, Vector3.forward) * Vector3.up, aim.localRotation * Vector3.up) < 0.1f);
	}
	
	[Fact]
	public void Return_DrivesBackToTheRecordedPointThenPatrols()
	{
		// With the enemy frozen, the NPC reaches Attack and stays there. Moving the enemy farther
		// away than the (10, 0.5, 0) that the targeting test uses then drops the target, and one
		// frame turns Attack into Return.
		enemy.GetComponent<NavMeshAgent>().speed	=	0;
		enemy.transform.position	=	new Vector3(1.9f, 0.5f, 0);
		RunUntil(() => npc.fmsState == "Attack");
		enemy.transform.position	=	new Vector3(15, 0.5f, 15);
		Frames(1);
		Assert.Equal("Return", npc.fmsState);
		RunUntil(() => npc.fmsState != "Return");
		Assert.Equal("FollowPath", npc.fmsState);
		Assert.True(Vector3.Distance(npc.transform.position, npc.returnPoint) < 0.5f);
	}
	
	[Fact]
	public void Damage_ShowsTheHitAndALethalHitRespawnsExplodesAndScores()
	{
		Frames(1);
		npc.SetHealthDamage(0.25f);
		Assert.InRange(int.Parse(HUDText.text), -29, -20);
		Assert.Equal(Color.red, HUDText.color);
		// The health bar's slider shows the remaining health: 1 - 0.25 = 0.75.
		Assert.Equal(0.75f, Group("NPCHUDGroup").GetChild(1).GetComponentInChildren<UISlider>().sliderValue);
		npc.transform.position	=	new Vector3(5, 0.5f, 5);
		npc.SetHealthDamage(1);
		Assert.Equal(npc.startPosition, npc.transform.position);
		Assert.Equal(1, npc.healthState);
		Assert.Equal(2000, GameObject.Find("Player").GetComponent<PlayerControl>().playerScore);
		Assert.Equal(1, Group("DetonatorGroup").childCount);
	}
	
	[Fact]
	public void HUD_TextBarAndMarkerFollowTheNPC()
	{
		Frames(1);
		npc.transform.position	=	new Vector3(7, 0.5f, -3);
		// A zero-length frame moves nothing over time, so the HUD objects can only match the NPC's
		// new position by copying it.
		Engine.Frame(0);
		for (var i = 0; i < 3; i++)
			Assert.Equal(npc.transform.position, Group("NPCHUDGroup").GetChild(i).position);
	}
	
	[Fact]
	public void StateLabel_ShowsTheCurrentState()
	{
		Frames(1);
		Assert.Equal("Chase", npc.objectLabel.text);
		enemy.transform.position	=	new Vector3(15, 0.5f, 15);
		Frames(1);
		Assert.Equal("Return", npc.objectLabel.text);
	}
	
	[Fact]
	public void KillPlayer_SendsTheNPCToItsStartPathThenPatrolsOnReachingIt()
	{
		Frames(1);
		npc.endPosition	=	new Vector3(18, 0.5f, 18);
		npc.SetTransition(Transition.KillPlayer);
		Frames(1);
		Assert.Equal("GoStartPath", npc.fmsState);
		// This point is 1 unit from the endPosition set above, inside GoingStartPathState's 1.5
		// limit, so ReachedStartPath fires.
		npc.transform.position	=	new Vector3(17, 0.5f, 18);
		Frames(1);
		Assert.Equal("FollowPath", npc.fmsState);
	}
	
	[Fact]
	public void Sky_DriftsAndWrapsPastTheEdgeWithANewSpeed()
	{
		var	sky	=	GameObject.Find("Sky").GetComponent<NPCSkyControl>();
		Engine.Frame(1);
		Assert.Equal(18, sky.transform.position.z);
		// Past the far edge, the sky wraps to z = 24 with a new x and speed, even in a zero-length
		// frame.
		sky.transform.position	=	new Vector3(0, 10, -24.5f);
		Engine.Frame(0);
		Assert.Equal(24, sky.transform.position.z);
		Assert.InRange(sky.transform.position.x, -18, 18);
		Assert.InRange(sky.translationSpeedZ, -9, -5);
	}
	
	[Fact]
	public void SearchNearWayPoint_ReturnsTheNearestPathPoint()
	{
		// The path points lie at x = -8 with z = -6, 0 and 6, so from (-8, 0.5, 1) they are 7, 1
		// and 5 units away, and index 1 is the nearest.
		npc.transform.position	=	npc.paths[1].position + Vector3.forward;
		Assert.Equal(1, npc.SearchNearWayPoint());
	}
	
	[Fact]
	public void Transitions_OneThatTheStateDoesNotMapLeavesItUnchanged()
	{
		enemy.gameObject.active	=	false;
		Frames(1);
		// FollowPath maps no InRange transition, so the state stays where it is.
		npc.SetTransition(Transition.InRange);
		Assert.Equal(StateID.FollowingPath, npc.fsm.CurrentState.ID);
	}
	
	[Fact]
	public void Targeting_IgnoresAnotherNPCAndDropsATargetPastVisualRange()
	{
		// While the enemy carries the "NPC" tag, the NPC does not target it.
		enemy.gameObject.tag	=	"NPC";
		Frames(1);
		Assert.Null(npc.target);
		enemy.gameObject.tag	=	"NPCEnemy";
		Frames(1);
		Assert.Same(enemy.transform, npc.target);
		Assert.Same(npc.transform, enemy.target);
		// Once moved to x = 10, the enemy is past the NPC's visual range and the target is
		// dropped.
		enemy.transform.position	=	new Vector3(10, 0.5f, 0);
		Frames(1);
		Assert.Null(npc.target);
	}
	
	[Fact]
	public void Fire_OneShotPerCoolDownAndBulletType1FiresTheMeleeBullet()
	{
		RunUntil(() => npc.bulletInstance);
		var	first	=	npc.bulletInstance;
		Frames(27);
		// The same bullet after 27 frames and a new one after 33 more place the next shot between
		// 28 and 33 frames after the first.
		Assert.Same(first, npc.bulletInstance);
		Frames(6);
		Assert.NotSame(first, npc.bulletInstance);
		Assert.Equal("BulletPrefab", first.name);
		Assert.Equal("MeleeBulletPrefab", enemy.bulletInstance.name);
	}
	
	[Fact]
	public void Damage_NegativeHealsWithoutANumberAndNoExplosionWhileInvisible()
	{
		Frames(1);
		npc.SetHealthDamage(0.5f);
		var	shown	=	HUDText.text;
		npc.SetHealthDamage(-0.2f);
		// A negative damage heals: 0.5 then -0.2 leaves 0.7, and the HUD number stays as it was.
		Assert.Equal(0.7f, npc.healthState, 0.001f);
		Assert.Equal(shown, HUDText.text);
		// After OnBecameInvisible, a lethal hit still restores health but adds no detonator.
		npc.SendMessage("OnBecameInvisible");
		npc.SetHealthDamage(1);
		Assert.Equal(1, npc.healthState);
		Assert.Equal(0, Group("DetonatorGroup").childCount);
	}
	
	[Fact]
	public void ContAngle_MapsALeftTurnOf90To270()
	{
		// ContAngle maps a signed turn to 0..360: a right turn of 90° stays at 90, and a left turn
		// of 90° becomes 270.
		Assert.Equal(270, npc.ContAngle(Vector3.forward, new Vector3(-1, 0, 0)), 0.001f);
		Assert.Equal(90, npc.ContAngle(Vector3.forward, new Vector3(1, 0, 0)), 0.001f);
	}
}
