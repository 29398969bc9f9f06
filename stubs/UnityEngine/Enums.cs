// Stand-in for Unity's UnityEngine.SystemLanguage and KeyCode enums, and the empty UnityEngine.SocialPlatforms.Impl namespace.
namespace UnityEngine
{
    public enum SystemLanguage { English = 10, Russian = 30, Unknown = 42 }

    public enum KeyCode { Escape = 27, Space = 32 }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    internal static class Namespace { }
}
