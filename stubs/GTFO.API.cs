// Stand-in for GTFO-API's asset events: the game's part invokes OnStartupAssetsLoaded once its start-up assets are loaded.
using System;

namespace GTFO.API
{
    public static class AssetAPI
    {
        public static Action OnStartupAssetsLoaded;
    }
}
