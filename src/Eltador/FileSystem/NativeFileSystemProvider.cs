namespace Eltador.FileSystem;

public interface IFileSystemProvider;

public class NativeFileSystemProvider : IFileSystemProvider;
