/*
 * The NPC's five states for the AIEngine machine. Each Reason fetches the NPC's NPCControl, tests
 * its target, a distance or the return point, and calls SetTransition; the FSMState map, filled by
 * AddTransition, decides which state that transition leads to. Each Act labels the state through
 * SetFmsState and then calls one NPCControl method that moves the NPC or shoots. The states keep
 * no data of their own: everything they read or change lives on NPCControl.
 */
using UnityEngine;

namespace AIEngine
{
	public class GoingStartPathState : FSMState
	{
		public	GoingStartPathState(Transform[] paths, GameObject npc) : base(StateID.GoingStartPath)
		{
		}
		
		public	override	void	Reason(GameObject player, GameObject npc)
		{
			var	control	=	npc.GetComponent<NPCControl>();
			// Anything within 1.5 units of endPosition counts as arrived, so the NPC need not stop
			// exactly on the point.
			if (Vector3.Distance(npc.transform.position, control.endPosition) < 1.5f)
				control.SetTransition(Transition.ReachedStartPath);
		}
		
		public	override	void	Act(GameObject player, GameObject npc)
		{
			var	control	=	npc.GetComponent<NPCControl>();
			control.SetFmsState("GoStartPath");
			control.GoStartPath();
		}
	}
	
	public class FollowPathState : FSMState
	{
		public	FollowPathState(Transform[] paths, GameObject npc) : base(StateID.FollowingPath)
		{
		}
		
		public	override	void	Reason(GameObject player, GameObject npc)
		{
			var	control	=	npc.GetComponent<NPCControl>();
			// Any target at all fires SawPlayer, whatever its distance; ChasePlayerState then
			// judges the range.
			if (control.target)
				control.SetTransition(Transition.SawPlayer);
		}
		
		public	override	void	Act(GameObject player, GameObject npc)
		{
			var	control	=	npc.GetComponent<NPCControl>();
			control.SetFmsState("FollowPath");
			control.PatrolPath();
		}
	}
	
	public class ChasePlayerState : FSMState
	{
		public	ChasePlayerState(GameObject npc) : base(StateID.ChasingPlayer)
		{
		}
		
		public	override	void	Reason(GameObject player, GameObject npc)
		{
			var	control	=	npc.GetComponent<NPCControl>();
			// The lost target is tested first, so a null target never reaches the distance check.
			if (!control.target)
				control.SetTransition(Transition.LostPlayer);
			else if (Vector3.Distance(control.target.position, npc.transform.position) <= control.attackRange)
				control.SetTransition(Transition.InRange);
		}
		
		public	override	void	Act(GameObject player, GameObject npc)
		{
			var	control	=	npc.GetComponent<NPCControl>();
			control.SetFmsState("Chase");
			control.SetReturnPoint();
			control.ChasePlayer();
		}
	}
	
	public class AttackPlayerState : FSMState
	{
		public	AttackPlayerState(GameObject npc) : base(StateID.AttackPlayer)
		{
		}
		
		public	override	void	Reason(GameObject player, GameObject npc)
		{
			var	control	=	npc.GetComponent<NPCControl>();
			// This mirrors the chase test: a target at exactly attackRange stays in Attack, and
			// only a greater distance sends the NPC back to chase.
			if (!control.target)
				control.SetTransition(Transition.LostPlayer);
			else if (Vector3.Distance(control.target.position, npc.transform.position) > control.attackRange)
				control.SetTransition(Transition.SawPlayer);
		}
		
		public	override	void	Act(GameObject player, GameObject npc)
		{
			var	control	=	npc.GetComponent<NPCControl>();
			// NPCControl.LookTarget aims at the target only while the state shows "Attack".
			control.SetFmsState("Attack");
			// Clearing the path before firing holds the NPC in place while it attacks.
			control.ClearPathFind();
			control.AttackPlayer();
		}
	}
	
	public class ReturnStoppedPathState : FSMState
	{
		public	ReturnStoppedPathState(Transform[] paths, GameObject npc) : base(StateID.ReturnStoppedPath)
		{
		}
		
		public	override	void	Reason(GameObject player, GameObject npc)
		{
			var	control	=	npc.GetComponent<NPCControl>();
			// A target seen on the way back wins over arriving, so the NPC chases again even when
			// it stands at the return point.
			if (control.target)
				control.SetTransition(Transition.SawPlayer);
			else if (control.ReachReturnPoint())
				control.SetTransition(Transition.ReturnedPath);
		}
		
		public	override	void	Act(GameObject player, GameObject npc)
		{
			var	control	=	npc.GetComponent<NPCControl>();
			control.SetFmsState("Return");
			control.ReturnStoppedPath();
		}
	}
}
