// Stands in for ComponentOne C1.C1Zip (commercial zip library, not served): C1ZipFile.Create and
// Entries.AddFolder, handed on to System.IO.Compression so the zip really holds the folder's files.
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
    public class C1ZipFile
    {
        public C1ZipEntryCollection Entries { get; private set; }

        public void Create(string fileName)
        {
            using (new ZipArchive(new FileStream(fileName, FileMode.Create, FileAccess.Write), ZipArchiveMode.Create)) { }
            Entries = new C1ZipEntryCollection(fileName);
        }
    }

    public class C1ZipEntryCollection
    {
        readonly string zipFileName;

        internal C1ZipEntryCollection(string zipFileName)
        {
            this.zipFileName = zipFileName;
        }

        // 폴더의 파일을 하위 폴더까지 상대 경로로 추가 (사용 중인 로그 파일도 읽는다)
        public void AddFolder(string folder)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (var zip = new ZipArchive(new FileStream(zipFileName, FileMode.Open, FileAccess.ReadWrite), ZipArchiveMode.Update))
            {
                foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                {
                    string name = file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/');
                    using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (var target = zip.CreateEntry(name).Open())
                        source.CopyTo(target);
                }
            }
        }
    }
}
