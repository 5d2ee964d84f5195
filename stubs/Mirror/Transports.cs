// Stand-in for Mirror's Transport, kcp2k's KcpTransport and FizzySteamworks (not the real libraries): components to pick and enable; in-process connections need no bytes sent.
using UnityEngine;

namespace Mirror {
    public abstract class Transport : MonoBehaviour {
        static Transport() { StandInHost.Resetting += () => active = null; }

        public static Transport active;
    }
}

namespace kcp2k {
    public class KcpTransport : Mirror.Transport { }
}

namespace Mirror.FizzySteam {
    public class FizzySteamworks : Transport { }
}
