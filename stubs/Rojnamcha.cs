// Stand-in for the Rojnamcha app that the setup installs; the real app is not part of this source.
// Started, it writes the TEMP value that it was given into Rojnamcha.started in its working
// folder, so a run can see that, where and how it was started.
using System;
using System.IO;

static class Rojnamcha
{
    static void Main()
    {
        File.WriteAllText("Rojnamcha.started", Environment.GetEnvironmentVariable("TEMP"));
    }
}
