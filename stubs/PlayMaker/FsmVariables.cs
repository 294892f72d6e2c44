// Stand-in for PlayMaker's FsmVariables, FsmBool and FsmInt (HutongGames.PlayMaker): named FSM
// variables, one object per name, made on the first ask.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	public class FsmVariables
	{
		private readonly Dictionary<string, FsmBool> bools = new Dictionary<string, FsmBool>();
		private readonly Dictionary<string, FsmInt> ints = new Dictionary<string, FsmInt>();

		public FsmBool GetFsmBool(string name)
		{
			FsmBool v;
			if (!bools.TryGetValue(name, out v))
				bools[name] = v = new FsmBool();
			return v;
		}

		public FsmInt GetFsmInt(string name)
		{
			FsmInt v;
			if (!ints.TryGetValue(name, out v))
				ints[name] = v = new FsmInt();
			return v;
		}
	}

	public class FsmBool
	{
		public bool Value { get; set; }
	}

	public class FsmInt
	{
		public int Value { get; set; }
	}
}
