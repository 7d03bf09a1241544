using System;
using System.IO;

namespace SensorView.Utils
{
    /// <summary>
    /// A new empty temporary file that is deleted on Dispose.
    /// </summary>
    public class TempFile : IDisposable
    {
        public TempFile()
        {
            Path = System.IO.Path.GetTempFileName();
        }

        public string Path { get; private set; }

        public void Dispose()
        {
            File.Delete(Path);
        }
    }
}
