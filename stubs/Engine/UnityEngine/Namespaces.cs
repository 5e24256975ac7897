// Stand-in for Unity's namespaces UnityEngine.Assertions, UnityEngine.Serialization and UnityEngine.SocialPlatforms, which the game imports without using their members.
namespace UnityEngine.Assertions
{
	public static class Assert { }
}

namespace UnityEngine.Serialization
{
	[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SocialPlatforms
{
	public enum TimeScope { Today = 0, Week = 1, AllTime = 2 }
}
