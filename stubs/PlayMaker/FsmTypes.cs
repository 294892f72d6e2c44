// Stand-in for PlayMaker's action attributes and field types (HutongGames.PlayMaker): ActionCategory,
// Tooltip (editor text only), FsmOwnerDefault (which object an action works on: here always the FSM's
// owner) and FsmEvent (an event an action sends, by name).
using System;

namespace HutongGames.PlayMaker
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActionCategoryAttribute : Attribute
	{
		public ActionCategoryAttribute(string category) { }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string text) { }
	}

	public class FsmOwnerDefault
	{
	}

	public class FsmEvent
	{
		public FsmEvent(string name) { Name = name; }
		public string Name { get; private set; }
	}
}
