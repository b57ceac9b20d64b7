// Stand-in for Unity's iPhoneUtils genuine check, a licence check: the check is always available and
// always answers "not genuine". Nothing may make it answer otherwise, tests included.
namespace UnityEngine
{
	public static class iPhoneUtils
	{
		public static bool isApplicationGenuineAvailable { get { return true; } }
		public static bool isApplicationGenuine { get { return false; } }
	}
}
