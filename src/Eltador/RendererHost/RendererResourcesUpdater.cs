/*
 * On a pool thread, mirrors the install directory's Resources tree into the writable renderer
 * directory. Only files that are missing there, or older than the shipped ones, are copied.
 */
namespace Eltador.RendererHost;

public class RendererResourcesUpdater
{
    private readonly IApplicationDirectories _applicationDirectories;

    public RendererResourcesUpdater(IApplicationDirectories applicationDirectories)
    {
        _applicationDirectories = applicationDirectories;
    }

    public Task UpdateResourcesAsync() => Task.Run(() =>
    {
        var source = Path.GetFullPath(Path.Combine(_applicationDirectories.RendererRoot, "Resources"));
        var target = Path.GetFullPath(Path.Combine(_applicationDirectories.RendererWriteable, "Resources"));
        // Skipped when both paths are the same, because copying a file onto itself would fail, or
        // when no Resources folder ships.
        if (source == target || !Directory.Exists(source))
        {
            return;
        }

        foreach (var file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(target, Path.GetRelativePath(source, file));
            // A shipped file written after its copy overwrites the copy. Files removed from the
            // source stay in the target.
            if (!File.Exists(copy) || File.GetLastWriteTimeUtc(copy) < File.GetLastWriteTimeUtc(file))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
                File.Copy(file, copy, overwrite: true);
            }
        }
    });
}
