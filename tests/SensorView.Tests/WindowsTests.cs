/*
 * Tests the Windows helpers: reported architecture and version, the ordering and equality rules of
 * version values, and round trips through DPAPI protection with user and machine keys.
 */
using System.Runtime.InteropServices;
using SensorView;
using SensorView.Windows;
using Xunit;

public class WindowsTests
{
    [Fact]
    public void ReportsThisSystemsArchitectureAsAWorkstation()
    {
        // This maps the runtime's OS architecture to the product enum, using Unknown for anything
        // other than x64 or x86.
        var expected = RuntimeInformation.OSArchitecture == Architecture.X64 ? ProcessorArchitecture.X64
            : RuntimeInformation.OSArchitecture == Architecture.X86 ? ProcessorArchitecture.X86
            : ProcessorArchitecture.Unknown;
        Assert.Equal(expected, WindowsVersionHelper.SystemArchitecture);
        Assert.True(WindowsVersionHelper.SystemVersion.IsNtWorkstation);
    }

    [Fact]
    public void ComparesVersionsWithTheXpRuleAndServersAboveWorkstations()
    {
        // Version 5.2 as a workstation counts as equal to Windows XP, while Server 2003 still
        // orders above XP.
        Assert.True(new WindowsVersionInfo(5, 2, true) == WindowsVersionHelper.WindowsXp);
        Assert.True(WindowsVersionHelper.WindowsServer03 > WindowsVersionHelper.WindowsXp);
        // Windows 7 and Server 2008 R2 share version 6.1, and the server ranks above the
        // workstation. Both rank below 6.2.
        Assert.True(WindowsVersionHelper.Windows7 < WindowsVersionHelper.WindowsServer08R2);
        Assert.True(WindowsVersionHelper.WindowsServer08R2 < WindowsVersionHelper.Windows8);
        // Comparing with null gives false, and null compares equal only to null.
        Assert.False(WindowsVersionHelper.Windows7 > null);
        WindowsVersionInfo none = null;
        Assert.True(none == null);
        Assert.False(none != null);
    }

    [Fact]
    public void ProtectsAndUnprotectsAString()
    {
        foreach (var keyType in new[] { DPAPI.KeyType.UserKey, DPAPI.KeyType.MachineKey })
        {
            var blob = DPAPIProvider.ProtectData("secret", keyType);
            // The protected bytes must not be the plain ASCII text.
            Assert.NotEqual("secret", System.Text.Encoding.ASCII.GetString(blob));
            Assert.Equal("secret", DPAPIProvider.UnprotectData(blob));
        }

        // A non-ASCII character survives the round trip.
        Assert.Equal("s\u00e9cret", DPAPIProvider.UnprotectData(DPAPIProvider.ProtectData("s\u00e9cret", DPAPI.KeyType.UserKey)));
        // Bytes that are not a valid protected blob give an empty string rather than an exception.
        Assert.Equal("", DPAPIProvider.UnprotectData(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
    }
}
