using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Microsoft.Win32;
using Xunit;

public class AutoUnZipServiceTests
{
    /// <summary>
    /// A fresh temp directory per run, so registry values from earlier runs cannot leak into the
    /// checks.
    /// </summary>
    static readonly string Store = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    static AutoUnZipServiceTests()
    {
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Store);
    }

    [Fact]
    public void ServiceHostStartRegistersStartupEvenWithNoUpdateServerAndStopsCleanly()
    {
        // The "-host" store keeps the child service's registry apart from the in-process test's
        // store.
        string store = Store + "-host", lockFile = store + "/lock";
        string run = Directory.CreateDirectory(store + "/LocalMachine/software/microsoft/windows/currentversion/run").FullName;
        var start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + lockFile + " AutoUnZipService.exe") { UseShellExecute = false };
        start.EnvironmentVariables["MONO_REGISTRY_PATH"] = store;
        // Port 1 on loopback refuses connections, so update checks fail and only startup
        // registration can succeed.
        start.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:1";
        var service = Process.Start(start);
        // Waits up to 100 × 200 ms = 20 s for Mono to write the Run key's values file.
        for (int i = 0; i < 100 && !File.Exists(run + "/values.xml"); i++)
            Thread.Sleep(200);
        // The lock file holds the service's pid, and SIGTERM makes mono-service stop it.
        Process.Start("kill", "-TERM " + File.ReadAllText(lockFile)).WaitForExit();
        Assert.True(service.WaitForExit(20000));
        Assert.Equal(0, service.ExitCode);
        // The stored value is the startup exe's absolute path wrapped in quotes, XML-escaped as
        // &quot;.
        Assert.Matches(@"name=""AutoUnZip""\s+type=""string"">&quot;/\S+/AutoUnZipStartup\.exe&quot;<", File.ReadAllText(run + "/values.xml"));
    }

    // Runs RunMonitor with the update server stand-in publishing version; returns the server's request log.
    static string RunMonitorAgainst(string version)
    {
        var server = Process.Start(new ProcessStartInfo("python3", "../../../../stubs/update-server.py 0 " + version + " /dev/null")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.StandardOutput.ReadLine());
        new AutoUnZipService.AutoUnZipService().RunMonitor();
        server.Kill();
        return server.StandardError.ReadToEnd();
    }

    [Fact]
    public void RunMonitorFetchesTheUpdaterOnlyForAnotherVersionAndKeepsTheStartupValue()
    {
        const string Run = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        Registry.LocalMachine.CreateSubKey(Run).SetValue("AutoUnZip", "kept");
        // The quoted "1" with a newline must count as the current version, so no updater download
        // follows.
        string newer = RunMonitorAgainst("1.1"), same = RunMonitorAgainst("\"1\n\"");
        Assert.Contains("GET http://updates.example/AutoUnZipUpdater.exe", newer);
        Assert.Contains("GET http://updates.example/version.txt", same);
        Assert.DoesNotContain("AutoUnZipUpdater.exe", same);
        Assert.Equal("kept", Registry.LocalMachine.OpenSubKey(Run).GetValue("AutoUnZip"));
    }
}
