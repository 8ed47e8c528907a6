/*
 * Runs the bundled VC_redist.x64.exe quietly and without a reboot. It does so only when the
 * installer ships and vcruntime140.dll is missing from the system directory.
 */
using System.Diagnostics;

namespace Eltador.RendererHost;

public static class VisualCppRedistributableInstaller
{
    public static async Task RunAsync(CancellationToken cancellationToken = default)
    {
        var installer = Path.Combine(AppContext.BaseDirectory, "VC_redist.x64.exe");
        if (!File.Exists(installer) || File.Exists(Path.Combine(Environment.SystemDirectory, "vcruntime140.dll")))
        {
            return;
        }

        using var process = Process.Start(installer, "/install /quiet /norestart");
        // Cancelling stops only the wait; the installer process keeps running.
        await process.WaitForExitAsync(cancellationToken);
    }
}
