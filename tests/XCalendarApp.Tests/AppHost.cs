using System.Diagnostics;

namespace XCalendarApp.Tests;

/// <summary>
/// Runs the app on the Android host stand-in (stubs/AndroidHost) as a user does: starts it with
/// its own data folder, types the commands and returns what the host printed after the start and
/// after each command.
/// </summary>
public sealed class AppHost : IDisposable
{
    public string DataFolder { get; } = Directory.CreateTempSubdirectory("xcalendar-host").FullName;

    /// <summary>The host's options, e.g. --onetask STORE.</summary>
    public List<string> Options { get; } = new();

    /// <summary>The device's settings the app reads from the environment, e.g. LANG for its language.</summary>
    public Dictionary<string, string> Environment { get; } = new();

    public void Dispose() => Directory.Delete(DataFolder, true);

    /// <summary>
    /// One run of the app: the start (with the URI, or null for the launcher) and then the commands. The result
    /// holds the start's output at [0] and each command's output after it.
    /// </summary>
    public List<string> Run(string uri, params string[] commands)
    {
        var host = Path.Combine(AppContext.BaseDirectory, "Stubs.AndroidHost.dll");
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        foreach (var (name, value) in Environment)
            start.Environment[name] = value;
        foreach (var arg in new[] { host, "--root", RepositoryRoot(), "--data", DataFolder }.Concat(Options))
            start.ArgumentList.Add(arg);
        if (uri != null)
            start.ArgumentList.Add(uri);

        using var process = Process.Start(start);
        var error = process.StandardError.ReadToEndAsync();
        foreach (var command in commands)
            process.StandardInput.WriteLine(command);
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEndAsync();
        if (!process.WaitForExit(TimeSpan.FromMinutes(3)))
        {
            process.Kill(true);
            throw new TimeoutException("The app did not finish: " + output.Result);
        }

        // The host echoes each command as "> command" before its output.
        var sections = new List<string> { "" };
        foreach (var line in output.Result.Split('\n'))
        {
            if (sections.Count <= commands.Length && line.TrimEnd() == "> " + commands[sections.Count - 1])
                sections.Add("");
            else
                sections[^1] += line + "\n";
        }
        sections[0] += error.Result;
        return sections;
    }

    internal static string RepositoryRoot()
    {
        var folder = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(folder.FullName, "XCalendarApp.sln")))
            folder = folder.Parent;
        return folder.FullName;
    }
}
