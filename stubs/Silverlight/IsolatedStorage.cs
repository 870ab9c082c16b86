// Stand-in for Silverlight 4's isolated storage: one store folder per application in the user's local data, kept between runs, with a quota that starts at 1 MB.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Browser;

namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageException : Exception
    {
        public IsolatedStorageException(string message) : base(message) { }
    }

    public sealed class IsolatedStorageFile
    {
        private const long DefaultQuota = 1048576;
        private readonly string root, quotaFile;

        private IsolatedStorageFile(string folder)
        {
            root = Path.Combine(folder, "files");
            quotaFile = Path.Combine(folder, "quota");
            Directory.CreateDirectory(root);
        }

        public static IsolatedStorageFile GetUserStoreForApplication()
        {
            string application = Application.Current.GetType().Assembly.GetName().Name;
            return new IsolatedStorageFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Silverlight", "is", application));
        }

        public long Quota
        {
            get { return File.Exists(quotaFile) ? long.Parse(File.ReadAllText(quotaFile), CultureInfo.InvariantCulture) : DefaultQuota; }
        }

        public long AvailableFreeSpace
        {
            get { return Math.Max(0, Quota - new DirectoryInfo(root).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length)); }
        }

        // The user's answer to the plug-in's request: the host prints it and grants it.
        public bool IncreaseQuotaTo(long newQuotaSize)
        {
            if (newQuotaSize <= Quota) throw new ArgumentException("The new quota must be larger than the old quota.", "newQuotaSize");
            // Every request is granted and recorded here, whatever made the call. Silverlight
            // shows its quota dialog only when the call comes from a user-initiated event handler,
            // such as a button click. Outside such a handler, or when the user declines, it
            // returns false and leaves the quota unchanged.
            Browser.Requests.Add("isolated storage quota " + newQuotaSize + " bytes: granted");
            File.WriteAllText(quotaFile, newQuotaSize.ToString(CultureInfo.InvariantCulture));
            return true;
        }

        public void CreateDirectory(string dir) { Directory.CreateDirectory(In(dir)); }
        public bool DirectoryExists(string path) { return Directory.Exists(In(path)); }
        public bool FileExists(string path) { return File.Exists(In(path)); }

        public string[] GetFileNames(string searchPattern)
        {
            string dir = In(Path.GetDirectoryName(searchPattern));
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFiles(dir, Path.GetFileName(searchPattern)).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        public IsolatedStorageFileStream CreateFile(string path) { return OpenFile(path, FileMode.Create); }

        public IsolatedStorageFileStream OpenFile(string path, FileMode mode)
        {
            try { return new IsolatedStorageFileStream(In(path), mode, mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite, this); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new IsolatedStorageException("Operation not permitted on IsolatedStorageFileStream.");
            }
        }

        public void MoveFile(string sourceFileName, string destinationFileName)
        {
            try { File.Move(In(sourceFileName), In(destinationFileName)); }
            catch (IOException) { throw new IsolatedStorageException("Operation not permitted."); }
        }

        public void DeleteFile(string file)
        {
            try { File.Delete(In(file)); }
            catch (IOException) { throw new IsolatedStorageException("Unable to delete the file."); }
        }

        // Removes the files; the quota the user granted stays.
        public void Remove()
        {
            Directory.Delete(root, true);
        }

        private string In(string path) { return Path.Combine(root, path ?? ""); }
    }

    public class IsolatedStorageFileStream : FileStream
    {
        private readonly IsolatedStorageFile store;

        // Unbuffered, so the bytes on disk are the bytes stored.
        internal IsolatedStorageFileStream(string path, FileMode mode, FileAccess access, IsolatedStorageFile store)
            : base(path, mode, access, FileShare.None, 1)
        {
            this.store = store;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (Position + count - Length > store.AvailableFreeSpace) throw new IsolatedStorageException("There is not enough free space to perform the operation.");
            base.Write(buffer, offset, count);
        }
    }
}
