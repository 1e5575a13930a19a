// Stand-in for the unserved Xceed DocX library: only the members DalraVan calls.
using System.IO;

namespace Xceed.Words.NET
{
    public class DocX : Xceed.Document.NET.Document
    {
        private DocX(Stream stream) : base(stream) { }

        public static DocX Load(string filename)
        {
            using (var file = File.OpenRead(filename))
                return new DocX(file);
        }

        public static DocX Load(Stream stream) => new DocX(stream);
    }
}
