// Stand-in for Unity's UnityEngine.SystemLanguage and KeyCode enums, and the empty UnityEngine.SocialPlatforms.Impl namespace.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Arabic, Chinese, Czech, Danish, Dutch, English, Finnish, French, German, Greek, Italian, Japanese, Korean,
        Norwegian, Polish, Portuguese, Russian, Spanish, Swedish, Turkish, Ukrainian, Unknown
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    internal static class Namespace { }
}
