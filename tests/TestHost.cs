using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host's scene for one test, with its own data folder; commands run as typed.</summary>
public class TestHost : IDisposable
{
    readonly StringWriter output = new StringWriter(), log = new StringWriter();
    readonly TextWriter standardError = Console.Error;
    public readonly string Data = Path.Combine(Path.GetTempPath(), "scene-" + Guid.NewGuid().ToString("N"));
    public Host Host;

    public TestHost(string apiUrl = "http://127.0.0.1:9/api/")
    {
        Console.SetError(log);
        Host = new Host(apiUrl, Data, output);
    }

    /// <summary>The engine's log lines so far.</summary>
    public string Log { get { return log.ToString(); } }

    /// <summary>Runs the lines and returns what they printed.</summary>
    public string Run(params string[] lines)
    {
        output.GetStringBuilder().Clear();
        foreach (string line in lines) Host.Execute(line);
        return output.ToString();
    }

    public GameObject Find(string name) { return Engine.Find(name); }

    public void Dispose()
    {
        Console.SetError(standardError);
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
    }
}

public static class TestHostExtensions
{
    /// <summary>Browses from the home screen to an item and opens it in AR; the model loads.</summary>
    public static string OpenInAR(this TestHost t, string category, string subcategory, string item)
    {
        return t.Run("wait 2", "click \"" + category + "\"", "wait 1", "click \"" + subcategory + "\"", "wait 1", "click \"" + item + "/Pic\"", "wait 2");
    }
}
