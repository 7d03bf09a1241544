using System.IO;

namespace SensorView.FileSystem
{
    /// <summary>
    /// A file system path that converts to and from string.
    /// </summary>
    public class PathString
    {
        private readonly string _path;

        public PathString(string path)
        {
            _path = path;
        }

        public static implicit operator PathString(string path)
        {
            return new PathString(path);
        }

        public static implicit operator string(PathString path)
        {
            return path._path;
        }

        public static PathString Combine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        /// <summary>
        /// The folder that holds this path; for a path without a folder part, such as "App", the
        /// current folder ".".
        /// </summary>
        public PathString Parent
        {
            get
            {
                var parent = Path.GetDirectoryName(_path);
                return string.IsNullOrEmpty(parent) ? "." : parent;
            }
        }

        public DirectoryInfo DirectoryInfo
        {
            get { return new DirectoryInfo(_path); }
        }

        public FileInfo FileInfo
        {
            get { return new FileInfo(_path); }
        }

        /// <summary>
        /// True when a file or a folder is there.
        /// </summary>
        public bool Exists
        {
            get { return File.Exists(_path) || Directory.Exists(_path); }
        }

        /// <summary>
        /// Removes the folder when it is empty. A folder that still holds something is left in
        /// place without an error when quiet is set, and throws IOException otherwise.
        /// </summary>
        public void DeleteDirectory(bool quiet)
        {
            try
            {
                Directory.Delete(_path, false);
            }
            catch (IOException) when (quiet)
            {
            }
        }
    }
}
