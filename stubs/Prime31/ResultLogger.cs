// Stand-in for Prime31's ResultLogger (namespace Prime31): writes a plugin call's result to the log.
using UnityEngine;

namespace Prime31
{
	public static class ResultLogger
	{
		public static void logObject(object result)
		{
			Debug.Log("ResultLogger: " + (result == null ? "null" : result.ToString()));
		}
	}
}
