/*
 * Static wrappers over System.IO that read a whole text file, create an empty file, delete one and
 * overwrite its text.
 */
using System.IO;
namespace Common.Helper
{
    public class ReadCreateFileHelper
    {
        public static string fileSignal = @"signral.txt";
        public static string ReadFileStore(string file)
        {
            string result = string.Empty;
            // Throws if the file is missing, unlike CreateFileData and DeleteFile, which check
            // existence first.
            using (StreamReader sr = new StreamReader(file))
            {
                    result = sr.ReadToEnd();
            };
            return result;
        }

        public static void CreateFileData(string file)
        {
            if (!System.IO.File.Exists(file))
            {
                // Disposing the returned stream at once releases the handle, leaving a zero-length
                // file.
                using (System.IO.File.Create(file))
                {
                    
                }

            }
        }

        public static void DeleteFile(string file)
        {
            if (System.IO.File.Exists(file))
            {
                System.IO.File.Delete(file);
            }
        }

        public static void ChangeTextFile(string filename, string contentNew)
        {
            // Replaces any existing content, creating the file if absent.
            System.IO.File.WriteAllText(filename, contentNew);

        }
    }
}
