using System.IO;
using UnityEngine;

namespace Assets.Scripts.LanvoVel.Common
{
    /// <summary>
    /// Đọc/ghi file văn bản trong Application.persistentDataPath.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Trả về chuỗi rỗng khi file chưa có.
        /// </summary>
        public static string LoadTextFromFile(string fileName)
        {
            string path = Path.Combine(Application.persistentDataPath, fileName);
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            return File.ReadAllText(path);
        }

        public static void WriteTextToFile(string fileName, string text)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), text);
        }
    }
}
