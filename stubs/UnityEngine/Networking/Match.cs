// Stand-in for Unity's UNet matchmaking namespaces (UnityEngine.Networking.Match, .Types). The game
// imports them but uses none of their types: matches are hosted on this machine without Unity's
// matchmaker, so each holds only the type that names a match.
namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
    }
}
