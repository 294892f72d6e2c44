// Stand-in for PlayMaker's PlayMakerFSM component (the FSM graphs are editor data and are not written).
// It keeps the FSM's named variables, logs and keeps the events sent to it (SentEvents), and runs the
// actions that host/ or a test enters as PlayMaker would: EnterAction (or FsmStateAction.Enter) calls
// OnEnter, then this component calls OnUpdate (and OnFixedUpdate in the fixed step) on each entered
// action every frame (the game's actions never finish).
// ExitActions calls OnExit on the entered actions (what PlayMaker does when the state is left).
// ActiveStateName is set by host/tests, since no graph changes it.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	public string ActiveStateName { get; set; }

	[System.NonSerialized] private Fsm fsm;
	public Fsm Fsm { get { if (fsm == null) fsm = new Fsm(this); return fsm; } }

	public FsmVariables FsmVariables { get { return Fsm.Variables; } }

	// Every event sent to this FSM, oldest first (SendEvent and actions' Fsm.Event).
	[System.NonSerialized] public List<string> SentEvents = new List<string>();

	[System.NonSerialized] private readonly List<FsmStateAction> entered = new List<FsmStateAction>();

	public void SendEvent(string eventName)
	{
		Debug.Log("PlayMakerFSM " + name + ": event " + eventName);
		SentEvents.Add(eventName);
	}

	public void EnterAction(FsmStateAction action)
	{
		action.Fsm = Fsm;
		entered.Add(action);
		action.OnEnter();
	}

	public void ExitActions()
	{
		List<FsmStateAction> leaving = new List<FsmStateAction>(entered);
		entered.Clear();
		foreach (FsmStateAction action in leaving)
			action.OnExit();
	}

	void FixedUpdate()
	{
		foreach (FsmStateAction action in entered.ToArray())
			action.OnFixedUpdate();
	}

	void Update()
	{
		foreach (FsmStateAction action in entered.ToArray())
			action.OnUpdate();
	}
}
