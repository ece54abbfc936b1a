// Stand-in for the BepInEx mod loader, a host program that is not rebuilt here: the log source that it hands the mod,
// written to the console with the source's name, as the loader's console shows it.
using System;

namespace BepInEx.Logging;

public class ManualLogSource
{
    readonly string sourceName;
    public ManualLogSource(string sourceName) => this.sourceName = sourceName;
    public void LogWarning(object data) => Console.WriteLine($"[Warning: {sourceName}] {data}");
}
