// Plays the loader's and the game's part: BepInEx loads OldLoop, the game loads its start-up assets, players open doors.
using GTFO.API;
using LevelGeneration;
using OldLoop.PluginSetup;

new BepInExSetup().Load();
// Load must run first, because invoking this field throws while it holds no handler.
AssetAPI.OnStartupAssetsLoaded();

foreach (LG_LayerType layer in new[] { LG_LayerType.MainLayer, LG_LayerType.SecondaryLayer, LG_LayerType.ThirdLayer })
    Open(new LG_SecurityDoor { m_securityDoorType = eSecurityDoorType.Bulkhead, LinksToLayerType = layer, LinkedToZoneData = { PlayScannerVoiceAudio = true } });
// This posts no scanner voice, because its zone plays none; the next door posts none either, since
// it is no bulkhead.
Open(new LG_SecurityDoor { m_securityDoorType = eSecurityDoorType.Bulkhead });
Open(new LG_SecurityDoor { m_securityDoorType = eSecurityDoorType.Security, LinkedToZoneData = { PlayScannerVoiceAudio = true } });

static void Open(LG_SecurityDoor door)
{
    door.OnDoorOpenStarted();
    door.OnDoorIsOpened();
}
