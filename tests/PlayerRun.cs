// Test helper: runs the built player (stubs/Player) as a process, feeds it commands and returns its output.
using System;
using System.Diagnostics;
using System.IO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class PlayerRun
{
    // A new empty data folder; with progress, its save already holds those progress keys.
    public static string NewDataDir(string progress = null)
    {
        // A GUID in the name gives each call its own folder under the temp path.
        string dir = Path.Combine(Path.GetTempPath(), "skidz-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // progress is written verbatim as the progress bucket's JSON, so it must be a complete
        // JSON object.
        if (progress != null) File.WriteAllText(Path.Combine(dir, "save_BUCKET_PROGRESS.json"), progress);
        return dir;
    }

    public static string Run(string commands, string dataDir, string serverUrl = null, bool offline = false, int timeoutSeconds = 120)
    {
        // The built Player.dll is started from the test output folder through dotnet, with all
        // three streams redirected.
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        psi.Environment["SKIDZ_DATA_DIR"] = dataDir;
        // In-process tests set these variables on this process, so they are removed from the
        // inherited environment and set only from the arguments.
        psi.Environment.Remove("SKIDZ_SERVER_URL");
        psi.Environment.Remove("SKIDZ_OFFLINE");
        if (serverUrl != null) psi.Environment["SKIDZ_SERVER_URL"] = serverUrl;
        if (offline) psi.Environment["SKIDZ_OFFLINE"] = "1";
        using var p = Process.Start(psi);
        // Both output streams are read asynchronously before any input is written, so a full pipe
        // cannot stall the child while this method waits.
        var err = p.StandardError.ReadToEndAsync();
        var output = p.StandardOutput.ReadToEndAsync();
        // Carriage returns are stripped so commands split cleanly on newlines, the extra newline
        // ends the last command, and closing stdin marks the end of the script.
        p.StandardInput.Write(commands.Replace("\r", "") + "\n");
        p.StandardInput.Close();
        // On timeout the whole process tree is killed, and the output so far goes into the
        // exception.
        if (!p.WaitForExit(timeoutSeconds * 1000)) { p.Kill(true); throw new TimeoutException("The player did not exit:\n" + output.Result); }
        // stderr is appended after stdout, so errors also reach the assertions.
        return output.Result + err.Result;
    }
}
