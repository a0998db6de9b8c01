using System.Collections.Generic;
using UnityEngine;

namespace AIEngine
{
	public enum Transition
	{
		NullTransition,
		ReachedStartPath,
		SawPlayer,
		InRange,
		LostPlayer,
		ReturnedPath,
		KillPlayer,
	}
	
	public enum StateID
	{
		NullStateID,
		GoingStartPath,
		FollowingPath,
		ChasingPlayer,
		AttackPlayer,
		ReturnStoppedPath,
	}
	
	/// <summary>
	/// A state of the NPC's machine: the transitions that lead out of it, what it decides each
	/// frame (Reason) and what it does (Act).
	/// </summary>
	public abstract class FSMState
	{
		public	StateID	ID	{ get; }
		private	Dictionary<Transition, StateID>	map	=	new Dictionary<Transition, StateID>();
		
		protected	FSMState(StateID id)
		{
			ID	=	id;
		}
		
		public	void	AddTransition(Transition trans, StateID id)
		{
			map[trans]	=	id;
		}
		
		/// <summary>
		/// NullStateID where the transition is not mapped.
		/// </summary>
		public	StateID	GetOutputState(Transition trans)
		{
			return	map.GetValueOrDefault(trans, StateID.NullStateID);
		}
		
		public	abstract	void	Reason(GameObject player, GameObject npc);
		public	abstract	void	Act(GameObject player, GameObject npc);
	}
	
	public class FSMSystem
	{
		private	Dictionary<StateID, FSMState>	states	=	new Dictionary<StateID, FSMState>();
		public	FSMState	CurrentState	{ get; private set; }
		
		/// <summary>
		/// The first state added is the current one.
		/// </summary>
		public	void	AddState(FSMState state)
		{
			states[state.ID]	=	state;
			if (CurrentState == null)
				CurrentState	=	state;
		}
		
		/// <summary>
		/// A transition that the current state does not map leaves the state as it is.
		/// </summary>
		public	void	PerformTransition(Transition trans)
		{
			if (states.TryGetValue(CurrentState.GetOutputState(trans), out var next))
				CurrentState	=	next;
		}
	}
}
