// Stand-in for the Windows Runtime storage API (Windows.Storage, Windows.Storage.Streams) and the
// System.IO extension methods that join it to .NET streams. Folders and files are real ones on disk.
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum CreationCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists, OpenIfExists }

    public enum FileAccessMode { Read, ReadWrite }

    /// <summary>The app's data folders, kept under BaseFolder.</summary>
    public class ApplicationData
    {
        /// <summary>The folder that holds LocalState and TempState; a test or a host may set it.</summary>
        public static string BaseFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BackEnd");

        public static ApplicationData Current { get; } = new ApplicationData();

        public StorageFolder LocalFolder { get { return new StorageFolder(Path.Combine(BaseFolder, "LocalState")); } }

        public StorageFolder TemporaryFolder { get { return new StorageFolder(Path.Combine(BaseFolder, "TempState")); } }
    }

    public class StorageFolder
    {
        private readonly string _path;

        public StorageFolder(string path)
        {
            // Trailing separators are cut so Path adds exactly one, whereas WinRT's
            // StorageFolder.Path has none at the end.
            _path = System.IO.Path.TrimEndingDirectorySeparator(path);
        }

        /// <summary>The folder's path, ending with a separator.</summary>
        public string Path { get { return _path + System.IO.Path.DirectorySeparatorChar; } }

        public Task<StorageFile> GetFileAsync(string name)
        {
            string path = System.IO.Path.Combine(_path, name.Replace('\\', System.IO.Path.DirectorySeparatorChar));
            if (!File.Exists(path))
                throw new FileNotFoundException("The system cannot find the file specified.", path);
            return Task.FromResult(new StorageFile(path));
        }

        public Task<StorageFile> CreateFileAsync(string name, CreationCollisionOption option)
        {
            Directory.CreateDirectory(_path);
            string path = System.IO.Path.Combine(_path, name);
            // GenerateUniqueName and FailIfExists act as OpenIfExists here, keeping and returning
            // an existing file, where WinRT would give the new file a new name or throw; the
            // folder is also created when absent, which WinRT does not do.
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(path))
                File.WriteAllBytes(path, new byte[0]);
            return Task.FromResult(new StorageFile(path));
        }
    }

    public class StorageFile
    {
        public StorageFile(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public Task DeleteAsync()
        {
            // File.Delete does nothing for a file that is already gone, where WinRT's DeleteAsync
            // fails.
            File.Delete(Path);
            return Task.CompletedTask;
        }

        public Task<IRandomAccessStream> OpenAsync(FileAccessMode mode)
        {
            FileAccess access = mode == FileAccessMode.Read ? FileAccess.Read : FileAccess.ReadWrite;
            return Task.FromResult<IRandomAccessStream>(new RandomAccessStream(new FileStream(Path, FileMode.Open, access, FileShare.Read)));
        }

        public Task<IRandomAccessStreamWithContentType> OpenReadAsync()
        {
            return Task.FromResult<IRandomAccessStreamWithContentType>(new RandomAccessStream(File.OpenRead(Path)));
        }
    }

    public static class FileIO
    {
        public static Task AppendTextAsync(StorageFile file, string contents)
        {
            return File.AppendAllTextAsync(file.Path, contents);
        }
    }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    public interface IRandomAccessStream : IDisposable
    {
        Stream Stream { get; }
    }

    public interface IRandomAccessStreamWithContentType : IRandomAccessStream
    {
    }

    /// <summary>A file stream seen as a Windows Runtime random access stream.</summary>
    public class RandomAccessStream : IRandomAccessStreamWithContentType
    {
        public RandomAccessStream(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStorageExtensions
    {
        public static Task<Stream> OpenStreamForReadAsync(this global::Windows.Storage.StorageFile file)
        {
            return Task.FromResult<Stream>(File.OpenRead(file.Path));
        }

        public static Task<Stream> OpenStreamForWriteAsync(this global::Windows.Storage.StorageFile file)
        {
            return Task.FromResult<Stream>(new FileStream(file.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite));
        }
    }

    public static class WindowsRuntimeStreamExtensions
    {
        public static Stream AsStreamForRead(this IRandomAccessStream stream)
        {
            return stream.Stream;
        }

        public static Stream AsStreamForWrite(this IRandomAccessStream stream)
        {
            return stream.Stream;
        }
    }
}
