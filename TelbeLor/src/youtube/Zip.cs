using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace TelbeLor.youtube
{
    public static class Zip
    {
        /// <summary>
        /// Extracts the zip file into outDir, keeping the folders inside it. An empty fileFilter
        /// extracts every entry; otherwise only the entry with that name.
        /// </summary>
        public static void UnZipFile(string zipPath, string outDir, string fileFilter)
        {
            using (ZipFile zip = new ZipFile(zipPath))
            {
                foreach (ZipEntry entry in zip)
                {
                    if (!string.IsNullOrEmpty(fileFilter) && entry.Name != fileFilter)
                    {
                        continue;
                    }

                    string target = Path.Combine(outDir, entry.Name);
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream input = zip.GetInputStream(entry))
                    using (FileStream output = File.Create(target))
                    {
                        input.CopyTo(output);
                    }
                }
            }
        }
    }
}
