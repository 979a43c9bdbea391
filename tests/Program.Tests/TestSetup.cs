using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The game is single-threaded: its services (event router, window manager, GameContext) are shared statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    internal static class RepositoryRoot
    {
        /// <summary>The game reads its data from Assets/Resources/ under the current folder, as the player runs from the repository root.</summary>
        [ModuleInitializer]
        internal static void Enter()
        {
            string dir = AppContext.BaseDirectory;
            // Without Program.sln above the output folder, GetDirectoryName reaches null and
            // Path.Combine throws, failing every test at load.
            while (!File.Exists(Path.Combine(dir, "Program.sln")))
                dir = Path.GetDirectoryName(dir);
            Directory.SetCurrentDirectory(dir);
        }
    }
}
