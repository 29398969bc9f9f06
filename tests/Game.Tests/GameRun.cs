using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Game.Tests;

/// Runs the start (Example.dll from the test bin folder) as a child process with a typed-command script.
public static class GameRun
{
    public record Result(string Output, int ExitCode);

    public static string NewDataDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-run-" + Guid.NewGuid().ToString("N"))).FullName;

    /// startScene: a scene to start in place of the boot scene (e.g. "ExampleScene").
    public static string Run(string script, string dataDir = null, IDictionary<string, string> env = null, int timeoutMs = 120000, string startScene = null)
        => RunFull(script, dataDir, env, timeoutMs, startScene).Output;

    /// A config-sheet server on this machine: each request's query (the sheet's gid) gets sheetFor's text, or 404 for null.
    public static HttpListener ServeSheets(Func<string, string> sheetFor, out int port)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint) probe.LocalEndpoint).Port;
        probe.Stop();
        var server = new HttpListener();
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        _ = Task.Run(() =>
        {
            while (server.IsListening)
            {
                var ctx = server.GetContext();
                var sheet = sheetFor(ctx.Request.Url.Query);
                ctx.Response.StatusCode = sheet != null ? 200 : 404;
                using (var w = new StreamWriter(ctx.Response.OutputStream)) w.Write(sheet ?? "");
            }
        });
        return server;
    }

    public static Result RunFull(string script, string dataDir = null, IDictionary<string, string> env = null, int timeoutMs = 120000, string startScene = null)
    {
        var bin = Path.GetDirectoryName(typeof(GameRun).Assembly.Location);
        var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(bin, "Example.dll")}\" {startScene}")
        {
            WorkingDirectory = bin, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        psi.Environment["PERSISTENT_DATA_PATH"] = dataDir ?? NewDataDir();
        psi.Environment["WEB_HOST_OVERRIDE"] = "http://127.0.0.1:9"; // no sheet server unless a test gives one: fetches fail fast
        if (env != null) foreach (var kv in env) psi.Environment[kv.Key] = kv.Value;
        using var p = Process.Start(psi);
        var output = new System.Text.StringBuilder();
        DataReceivedEventHandler add = (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        p.OutputDataReceived += add;
        p.ErrorDataReceived += add;
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        try { p.StandardInput.Write(script.Replace("\r", "").Trim() + "\n"); p.StandardInput.Close(); }
        catch (IOException) { } // it quit before reading all
        if (!p.WaitForExit(timeoutMs)) { p.Kill(true); lock (output) output.AppendLine("TIMEOUT"); return new Result(output.ToString(), -1); }
        p.WaitForExit();
        lock (output) return new Result(output.ToString(), p.ExitCode);
    }
}
