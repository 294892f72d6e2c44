// Stand-in for Unity's Android bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass). There is no
// Android (and no Java) here: a class is only named, a static call is written to the log and does
// nothing, and a call with a result returns the type's default (null for a string).
namespace UnityEngine
{
	public class AndroidJavaObject
	{
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		private readonly string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaClass " + className + "." + methodName + ": no Android here");
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaClass " + className + "." + methodName + ": no Android here");
			return default(ReturnType);
		}
	}
}
