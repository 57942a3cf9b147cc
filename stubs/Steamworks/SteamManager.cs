// Stand-in for the SteamManager script of Steamworks.NET that the idle game expects (global namespace): Steam is a
// sign-in service here; it says it is initialised, but the user owns nothing and authorises nothing
// (see Steamworks/Steamworks.cs). Callbacks are delivered by the stand-in's own service runner, so this component
// need not be in a scene.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => true;
}
