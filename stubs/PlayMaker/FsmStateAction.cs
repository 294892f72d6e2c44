// Stand-in for PlayMaker's FsmStateAction (HutongGames.PlayMaker), the base of the actions in src/.
// To run an action as PlayMaker would: action.Enter(ownerGameObject) puts it on the owner's PlayMakerFSM
// (added if missing): Fsm is set, OnEnter runs, then OnUpdate each frame until the state is left (ExitActions).
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public abstract class FsmStateAction
	{
		public Fsm Fsm { get; internal set; }

		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public virtual void OnFixedUpdate() { }
		public virtual void OnExit() { }

		public void Enter(GameObject owner)
		{
			PlayMakerFSM fsm = owner.GetComponent<PlayMakerFSM>();
			if (fsm == null)
				fsm = owner.AddComponent<PlayMakerFSM>();
			fsm.EnterAction(this);
		}
	}
}
