// Stand-in for Unity's UNet matchmaking types (UnityEngine.Networking.Match, .Types). The game only
// imports these namespaces; matches here are hosted on this machine without Unity's matchmaker.
namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public Types.NetworkID networkId = Types.NetworkID.Invalid;
    }
}
