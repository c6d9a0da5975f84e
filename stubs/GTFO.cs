// Plain stand-in for the game GTFO (Unity IL2CPP) and its Wwise sound engine: only the members OldLoop uses.
// The game's own door methods print their names, so that a run shows whether their bodies ran.
using System;
using System.Runtime.InteropServices;

public enum AKRESULT { AK_Success, AK_DataAlignmentError, AK_InvalidFile }

public static class AkSoundEngine
{
    // Like Wwise for a bank in memory: a 16-byte-aligned address, data starting with the chunk tag "BKHD", the bank id at byte 12.
    public static AKRESULT LoadBank(IntPtr inMemoryBankPtr, uint inMemoryBankSize, out uint bankId)
    {
        bankId = 0;
        if ((inMemoryBankPtr.ToInt64() & 15L) != 0L)
            return AKRESULT.AK_DataAlignmentError;
        if (inMemoryBankSize < 16 || Marshal.ReadInt32(inMemoryBankPtr) != BitConverter.ToInt32("BKHD"u8))
            return AKRESULT.AK_InvalidFile;
        bankId = (uint)Marshal.ReadInt32(inMemoryBankPtr, 12);
        Console.WriteLine($"Wwise: loaded bank {bankId}");
        return AKRESULT.AK_Success;
    }
}

namespace CellSound
{
    public class CellSoundPlayer
    {
        private static uint lastPlayingId;

        public uint Post(uint eventId, bool isGlobal)
        {
            Console.WriteLine($"CellSound: posted event {eventId}");
            return ++lastPlayingId;
        }
    }
}

namespace LevelGeneration
{
    public enum eSecurityDoorType { Security, Bulkhead }

    public enum LG_LayerType { MainLayer, SecondaryLayer, ThirdLayer }

    public class ZoneData
    {
        public bool PlayScannerVoiceAudio;
    }

    public class LG_SecurityDoor
    {
        public eSecurityDoorType m_securityDoorType;
        public LG_LayerType LinksToLayerType;
        public CellSound.CellSoundPlayer m_sound = new();
        public ZoneData LinkedToZoneData = new();

        public void OnDoorOpenStarted() => Console.WriteLine("Game: OnDoorOpenStarted");

        public void OnDoorIsOpened() => Console.WriteLine("Game: OnDoorIsOpened");
    }
}

namespace Player { }

namespace Localization { }
