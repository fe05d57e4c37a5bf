// Stand-in for the Unity engine (UnityEngine.Assertions, UnityEngine.SocialPlatforms): the project only imports these namespaces.
namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception { }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { }
}
