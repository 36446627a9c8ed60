// Stand-in for the platform SDK's companion script (no client on these machines): it starts as a local client.
public class SteamManager : UnityEngine.MonoBehaviour
{
    public static bool Initialized { get { return true; } }
}
