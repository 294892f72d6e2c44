// Stand-in for PlayMaker's Fsm (HutongGames.PlayMaker): the running FSM of a PlayMakerFSM, as the
// actions see it: its owner, its variables, and events sent by actions (kept in the owner's SentEvents).
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class Fsm
	{
		public Fsm(PlayMakerFSM owner)
		{
			Owner = owner;
			Variables = new FsmVariables();
		}

		public PlayMakerFSM Owner { get; private set; }
		public GameObject GameObject { get { return Owner.gameObject; } }
		public FsmVariables Variables { get; private set; }

		// No graph here says which object an FsmOwnerDefault names, so it is the owner, PlayMaker's default.
		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			return GameObject;
		}

		// An unset event (null) is ignored, as in PlayMaker.
		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent != null)
				Owner.SendEvent(fsmEvent.Name);
		}
	}
}
