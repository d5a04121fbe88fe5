using System.IO.Compression;

namespace BraneLin.Apps.Common.Compression;

/// <summary>
/// Overwrite functionality for the zip archive 
/// </summary>
public static class ZipArchiveExtensions
{
    /// <summary>
    /// Extracts the files in the archive to the specified directory on the file system, overwriting files as needed.
    /// </summary>
    /// <param name="destinationDirectoryName">The directory on the file system to extract the files to.</param>
    /// <param name="overwrite">Set true to overwrite files if they already exist.</param>
    public static void ExtractToDirectory(this ZipArchive archive, string destinationDirectoryName, bool overwrite)
    {
        // Without overwrite, the framework method is used. It throws if a target file already
        // exists.
        if (!overwrite)
        {
            archive.ExtractToDirectory(destinationDirectoryName);
            return;
        }

        foreach (ZipArchiveEntry file in archive.Entries)
        {
            string completeFileName = Path.Combine(destinationDirectoryName, file.FullName);

            // entries must stay inside the destination directory
            string destinationRoot = Path.GetFullPath(Path.Combine(destinationDirectoryName, "."));
            // The trailing separator stops a sibling path such as "/data/app2" from matching the
            // root "/data/app".
            if (!Path.EndsInDirectorySeparator(destinationRoot))
            {
                destinationRoot += Path.DirectorySeparatorChar;
            }
            if (!Path.GetFullPath(completeFileName).StartsWith(destinationRoot, StringComparison.Ordinal))
            {
                // Entries that resolve outside the destination, for example through "..", are
                // skipped without error.
                continue;
            }

            string? directory = Path.GetDirectoryName(completeFileName);

            if (!Directory.Exists(directory))
            {
                if (directory != null)
                {
                    Directory.CreateDirectory(directory);
                }
            }

            // An empty Name marks a directory entry. Only its folder is created above.
            if (file.Name != "")
            {
                // ExtractToFile without overwrite throws if the file exists, so the old file is
                // deleted first.
                if (File.Exists(completeFileName))
                {
                    File.Delete(completeFileName);
                }

                file.ExtractToFile(completeFileName);
            }
        }
    }
}
