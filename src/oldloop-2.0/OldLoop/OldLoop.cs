using BepInEx;
using BepInEx.Unity.IL2CPP;
using BepInEx.Logging;
using CellSound;
using GTFO.API;
using HarmonyLib;
using LevelGeneration;
using Player;
using Localization;
using System;
using System.IO;
using System.Runtime.InteropServices;


namespace OldLoop.PluginSetup
{
    [BepInPlugin("com.Marlowfen.OldLoop", "OldLoop", "1.0.0")]
    [BepInProcess("GTFO.exe")]
    public class BepInExSetup : BasePlugin
    {
        public static ManualLogSource logSource;

        public override void Load()
        {
            logSource = Log;

            Harmony.CreateAndPatchAll(typeof(LG_SecurityDoor_OnDoorIsOpening));
            Harmony.CreateAndPatchAll(typeof(LG_SecurityDoor_OnDoorOpened));

            AssetAPI.OnStartupAssetsLoaded += () => LoadSndBnks();

            logSource.LogDebug("OldLoop has loaded");
        }

        public void LoadSndBnks()
        {
            SoundBankUtils.LoadBanksInDir(Path.Combine(Paths.ConfigPath, "GTFlow", "SoundBanks"));
            logSource.LogWarning($"LOADING SOUNDBANKS");
        }
    }

    /// <summary>
    /// This is a utility class for loading Wwise sound banks, either from files or from byte arrays.
    /// 
    /// <para>The main method to use is <see cref="LoadBanksInDir"/>, which will find 
    /// SoundBanks (will look for any .bnk files) and load them. This is also the recomended way to 
    /// load SoundBanks. Use <see cref="FindBanksInDir"/> to find sound banks in a directory.</para>
    /// </summary>
    public static class SoundBankUtils
    {
        /// <summary>
        /// Loads all sound banks found in a directory using the <see cref="FindBanksInDir"/> method.
        /// <para>This is the recommended method for loading SoundBanks.</para>
        /// </summary>
        /// <param name="dirPath">The path to the directory to load from</param>
        public static void LoadBanksInDir(string dirPath)
        {
            // The search is not recursive, and Directory.GetFiles throws if the directory does not
            // exist.
            foreach (string bankPath in FindBanksInDir(dirPath))
            {
                // A failed bank is logged and the remaining banks still load.
                if (!LoadFromFile(bankPath, out _))
                    BepInExSetup.logSource.LogError($"Failed to load SoundBank {bankPath}");
            }
        }

        /// <summary>
        /// Scans a Directory and returns its .bnk files
        /// </summary>
        /// <param name="dirPath">The path of the directory to scan</param>
        /// <returns>An Array of found .bnk files in gived dir</returns>
        public static string[] FindBanksInDir(string dirPath)
            => Directory.GetFiles(dirPath, "*.bnk");

        /// <summary>
        /// Loads a Wwise SoundBank from a passed file using an internal byte array loader
        /// </summary>
        /// <param name="path">The path to the .bnk file</param>
        /// <param name="bankId">the ID of the loaded bank</param>
        /// <returns>If the bank loading was successful</returns>
        public static bool LoadFromFile(string path, out uint bankId)
        {
            bankId = 0;
            // If the file is missing, the read is skipped and bankId stays 0.
            return File.Exists(path) && LoadFromBytes(File.ReadAllBytes(path), out bankId);
        }

        /// <summary>
        /// Loads a Wwise Sound Bank from the memory pointer of the passed Byte Array
        /// </summary>
        /// <param name="bytes">The byte array containing all the data context of the bank</param>
        /// <param name="bankId">the ID of the loaded bank</param>
        /// <returns>If the bank loading was successful</returns>
        public static bool LoadFromBytes(byte[] bytes, out uint bankId)
        {
            bankId = 0;
            // bankId is only set by LoadBank; it stays 0 when pinning fails.
            return GetMemoryPtr(bytes, out IntPtr bankPtr, out uint size) && AkSoundEngine.LoadBank(bankPtr, size, out bankId) == AKRESULT.AK_Success;
        }

        /// <summary>
        /// Return a pinned, 16 byte aligned Pointer and Size of allocated memory
        /// </summary>
        /// <param name="bytes">the byte array of which to get the pointer</param>
        /// <param name="ptr">The pointer to the allocated data</param>
        /// <param name="size">the size of allocated memory</param>
        /// <returns>If it succeeded.</returns>
        public static bool GetMemoryPtr(byte[] bytes, out IntPtr ptr, out uint size)
        {
            try
            {
                size = 0;
                // Allocate memory in pinned memory to avoid GC collection
                GCHandle pinHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                IntPtr bytesPtr = pinHandle.AddrOfPinnedObject();
                // Size is the bank's own length, not the padded buffer's length, so the engine
                // reads only the bank bytes.
                size = (uint)bytes.Length;

                // Align memory to 16 bytes
                if ((bytesPtr.ToInt64() & 15L) != 0L)
                {
                    // The 16 extra bytes leave room for up to 15 bytes of padding in front of the
                    // copied data.
                    byte[] bytesNewBuffer = new byte[bytes.Length + 16L];
                    GCHandle newPinHandle = GCHandle.Alloc(bytesNewBuffer, GCHandleType.Pinned);
                    IntPtr bufferPtr = newPinHandle.AddrOfPinnedObject();
                    int diffPadd = 0;
                    if ((bufferPtr.ToInt64() & 15L) != 0L)
                    {
                        // Rounds up to the next multiple of 16, e.g. address 0x1003 + 15 = 0x1012,
                        // masked with -16 gives 0x1010, so the copy starts 13 bytes in.
                        long paddAddr = bufferPtr.ToInt64() + 15L & -16L;
                        diffPadd = (int)(paddAddr - bufferPtr.ToInt64());
                        bufferPtr = new IntPtr(paddAddr);
                    }
                    Array.Copy(bytes, 0, bytesNewBuffer, diffPadd, bytes.Length);
                    bytesPtr = bufferPtr;

                    // Unpin previous memory allocation
                    pinHandle.Free();
                    // The new buffer stays pinned, so the aligned pointer returned below remains
                    // valid after this method returns.
                    pinHandle = newPinHandle;

                    ptr = bytesPtr;
                    return true;
                }

                // The address is already aligned, so the original array stays pinned and is used
                // directly.
                ptr = bytesPtr;
                return true;
            }
            catch (Exception)
            {
                // On any exception both outputs are zeroed and the caller sees failure.
                size = 0;
                ptr = IntPtr.Zero;
                return false;
            }
        }
    }

    public static class LG_SecurityDoor_OnDoorIsOpening
    {
        [HarmonyPatch(typeof(LG_SecurityDoor), nameof(LG_SecurityDoor.OnDoorOpenStarted))]
        public static bool Prefix(LG_SecurityDoor __instance)
        {
            BepInExSetup.logSource.LogDebug($"Overriding OnDoorOpenStarted");
            // Returning false from a Harmony prefix skips the original OnDoorOpenStarted entirely.
            return false;
        }
    }

    public static class LG_SecurityDoor_OnDoorOpened
    {
        [HarmonyPatch(typeof(LG_SecurityDoor), nameof(LG_SecurityDoor.OnDoorIsOpened))]
        public static void Postfix(LG_SecurityDoor __instance)
        {
            // Only bulkhead doors whose zone data enables scanner voice audio post a sound, with
            // one event ID per layer; other layer types post nothing but still log.
            if (__instance.m_securityDoorType == eSecurityDoorType.Bulkhead)
            {
                if (__instance.LinkedToZoneData.PlayScannerVoiceAudio)
                {
                    switch (__instance.LinksToLayerType)
                    {
                        case LG_LayerType.MainLayer:
                            __instance.m_sound.Post(3004640457U, true);
                            break;
                        case LG_LayerType.SecondaryLayer:
                            __instance.m_sound.Post(4163784587U, true);
                            break;
                        case LG_LayerType.ThirdLayer:
                            __instance.m_sound.Post(2904532955U, true);
                            break;
                    }
                    BepInExSetup.logSource.LogDebug($"Playing Bulkhead Sounds");
                }
            }
            
        }
    }
}
