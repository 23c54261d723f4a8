/*
 * Reads, writes and deletes a whole text file by path, each with one System.IO File call.
 */
using System.IO;

/// <summary>
/// Whole-file text IO.
/// </summary>
public class CFileUtil
{
    public static string LoadFile(string path)
    {
        return File.ReadAllText(path);
    }

    public static void SaveFile(string path, string content)
    {
        File.WriteAllText(path, content);
    }

    public static void DeleteFile(string path)
    {
        File.Delete(path);
    }
}
