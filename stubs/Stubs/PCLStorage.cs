// Stand-in for PCLStorage: real folders and files under LocalStorage, the folder named by the environment variable
// LOCAL_STORAGE, else a folder under the machine's local application data.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists, OpenIfExists }
    public enum ExistenceCheckResult { NotFound, FileExists, FolderExists }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
    }

    public interface IFolder
    {
        string Name { get; }
        string Path { get; }
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new LocalFileSystem();
    }

    class LocalFileSystem : IFileSystem
    {
        public IFolder LocalStorage
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("LOCAL_STORAGE");
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuanoVel");
                Directory.CreateDirectory(path);
                return new LocalFolder(path);
            }
        }
    }

    class LocalFile : IFile
    {
        public LocalFile(string path) { Path = path; }
        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }
    }

    class LocalFolder : IFolder
    {
        public LocalFolder(string path) { Path = path; }
        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        string Child(string name, CreationCollisionOption option, Func<string, bool> exists)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (exists(path) && option == CreationCollisionOption.FailIfExists) throw new IOException(name + " exists");
            for (var i = 2; exists(path) && option == CreationCollisionOption.GenerateUniqueName; i++)
                path = System.IO.Path.Combine(Path, System.IO.Path.GetFileNameWithoutExtension(name) + " (" + i + ")" + System.IO.Path.GetExtension(name));
            return path;
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = Child(desiredName, option, Directory.Exists);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path)) Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = Child(desiredName, option, File.Exists);
            if (option != CreationCollisionOption.OpenIfExists || !File.Exists(path)) File.WriteAllText(path, "");
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<IFile> GetFileAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            // Throws System.IO.FileNotFoundException here, while PCLStorage throws its own
            // FileNotFoundException from PCLStorage.Exceptions, so a catch for that type will not
            // see this one.
            if (!File.Exists(path)) throw new FileNotFoundException(name);
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists
                : Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
        }
    }

    public static class FileExtensions
    {
        public static Task<string> ReadAllTextAsync(this IFile file) => Task.FromResult(File.ReadAllText(file.Path));

        public static Task WriteAllTextAsync(this IFile file, string contents)
        {
            File.WriteAllText(file.Path, contents);
            return Task.CompletedTask;
        }
    }
}
