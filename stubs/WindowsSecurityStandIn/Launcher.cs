// Stand-in for Windows' security layer under Mono: the launcher that starts the program on it.
namespace WindowsSecurityStandIn
{
    using System;

    /// <summary>
    /// Installs the stand-in, then runs AccessControl.exe's own Main in this process, so that the
    /// patched members serve the program.
    /// </summary>
    internal static class Launcher
    {
        [STAThread]
        private static void Main()
        {
            StandIn.Install();
            typeof(Access_Control.MainForm).Assembly.EntryPoint.Invoke(null, null);
        }
    }
}
