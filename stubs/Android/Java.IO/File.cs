// Stands in for Mono.Android's Java.IO.File: a path on this machine's file system.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);
        public override string ToString() => Path;
    }
}
