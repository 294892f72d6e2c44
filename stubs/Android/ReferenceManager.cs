// Stand-in for Muneris' Android ReferenceManager (namespace Muneris), which hands out the app's current
// Android activity. There is no Android here: CurrentActivity is null.
using UnityEngine;

namespace Muneris
{
	public class ReferenceManager
	{
		private static readonly ReferenceManager instance = new ReferenceManager();

		public static ReferenceManager INSTANCE { get { return instance; } }

		public AndroidJavaObject CurrentActivity { get { return null; } }
	}
}
