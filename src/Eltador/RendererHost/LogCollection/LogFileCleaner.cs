/*
 * Deletes *.log files at the top level of the given folder whose last write is more than 14 days
 * old. A file written 15 days ago is deleted, and one written 13 days ago stays.
 */
namespace Eltador.RendererHost.LogCollection;

public static class LogFileCleaner
{
    public static readonly TimeSpan MaximumAge = TimeSpan.FromDays(14);

    public static void DeleteOldFiles(string directory)
    {
        foreach (var file in new DirectoryInfo(directory).EnumerateFiles("*.log"))
        {
            if (DateTime.UtcNow - file.LastWriteTimeUtc > MaximumAge)
            {
                file.Delete();
            }
        }
    }
}
