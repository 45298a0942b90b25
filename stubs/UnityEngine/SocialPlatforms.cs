// Stand-in for UnityEngine.SocialPlatforms, which the game imports without using; one of its
// types is enough for the namespace to exist.
namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today, Week, AllTime }
}
