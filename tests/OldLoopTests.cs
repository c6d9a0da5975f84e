/*
 * Tests drive the plug-in against the stub game: the static constructor loads it once, and Run
 * captures console output so each test can assert on what the stubs and patches print. They cover
 * start-up bank loading from the config folder, the door-opening patches and the SoundBankUtils
 * helpers.
 */
using BepInEx;
using GTFO.API;
using LevelGeneration;
using OldLoop.PluginSetup;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

// Harmony patches are process-wide: the loader's Load() runs once, and every test is in this one class, so none runs beside another.
public class OldLoopTests
{
    /// <summary>
    /// Must run before the start-up test invokes AssetAPI.OnStartupAssetsLoaded, because invoking
    /// that delegate while it is still null would throw.
    /// </summary>
    static OldLoopTests() => new BepInExSetup().Load();

    /// <summary>
    /// The tag, eight zero bytes and the id at byte 12 give 16 bytes, exactly the minimum size the
    /// stub LoadBank accepts.
    /// </summary>
    private static byte[] Bank(uint id) => [.. "BKHD"u8, .. new byte[8], .. BitConverter.GetBytes(id)];

    private static string Run(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // The finally restores the real console even if the action throws, so later output is not
        // swallowed.
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    [Fact]
    public void StartupAssetsLoadTheBanksInTheConfigFolder()
    {
        Paths.ConfigPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string banks = Directory.CreateDirectory(Path.Combine(Paths.ConfigPath, "GTFlow", "SoundBanks")).FullName;
        File.WriteAllBytes(Path.Combine(banks, "bank.bnk"), Bank(42));
        File.WriteAllText(Path.Combine(banks, "broken.bnk"), "not a bank");
        // Valid bank bytes under a .txt name; the single "loaded bank" line asserted below shows
        // that only .bnk files are tried.
        File.WriteAllBytes(Path.Combine(banks, "bank.txt"), Bank(7));

        string[] lines = Run(AssetAPI.OnStartupAssetsLoaded).Split(Environment.NewLine);
        Directory.Delete(Paths.ConfigPath, true);

        Assert.Equal("Wwise: loaded bank 42", Assert.Single(lines, line => line.Contains("loaded bank")));
        // The bracketed prefix comes from the stub logger, which is named after the plug-in's
        // BepInPlugin name.
        Assert.Equal($"[Error: OldLoop] Failed to load SoundBank {Path.Combine(banks, "broken.bnk")}", Assert.Single(lines, line => line.Contains("Error")));
    }

    [Fact]
    public void DoorOpenStartedRunsTheOverrideInsteadOfTheGames()
    {
        string output = Run(new LG_SecurityDoor().OnDoorOpenStarted);

        Assert.Contains("Overriding OnDoorOpenStarted", output);
        Assert.DoesNotContain("Game: OnDoorOpenStarted", output);
    }

    [Fact]
    public void OpenedBulkheadPostsItsLayersScannerVoiceOnlyWhenItsZonePlaysIt()
    {
        foreach ((LG_LayerType layer, uint eventId) in new[] { (LG_LayerType.MainLayer, 3004640457U), (LG_LayerType.SecondaryLayer, 4163784587U), (LG_LayerType.ThirdLayer, 2904532955U) })
            Assert.Contains($"posted event {eventId}", Run(new LG_SecurityDoor { m_securityDoorType = eSecurityDoorType.Bulkhead, LinksToLayerType = layer, LinkedToZoneData = { PlayScannerVoiceAudio = true } }.OnDoorIsOpened));

        // The first case leaves PlayScannerVoiceAudio at its false default; the second leaves the
        // door type at Security, the enum's first value.
        Assert.DoesNotContain("posted event", Run(new LG_SecurityDoor { m_securityDoorType = eSecurityDoorType.Bulkhead }.OnDoorIsOpened));
        Assert.DoesNotContain("posted event", Run(new LG_SecurityDoor { LinkedToZoneData = { PlayScannerVoiceAudio = true } }.OnDoorIsOpened));
    }

    [Fact]
    public void BanksLoadFromBytesButNotFromAMissingFile()
    {
        Assert.True(SoundBankUtils.LoadFromBytes(Bank(263), out uint bankId));
        Assert.Equal(263U, bankId);
        Assert.False(SoundBankUtils.LoadFromFile(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), out _));
    }

    [Fact]
    public void MemoryPtrIsAnAlignedCopyOfTheBytes()
    {
        // Lengths 1 to 32 include ones that are not multiples of 16, and the equality check also
        // requires size to equal the length.
        for (int length = 1; length <= 32; length++)
        {
            byte[] bytes = new byte[length];
            Random.Shared.NextBytes(bytes);

            Assert.True(SoundBankUtils.GetMemoryPtr(bytes, out IntPtr ptr, out uint size));
            byte[] copy = new byte[size];
            Marshal.Copy(ptr, copy, 0, copy.Length);
            Assert.Equal(0L, ptr.ToInt64() & 15L);
            Assert.Equal(bytes, copy);
        }
    }
}
