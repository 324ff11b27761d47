/*
 * File helpers for the data folder. Text, JSON tokens and bytes are written as bytes passed
 * through Encryption.Encrypt, and the loads pass the bytes read back through Encryption.Decrypt
 * before decoding them as UTF-8 JSON. Every disk access runs inside Retry.RunAsync with a count of
 * 10. A missing file is logged; LoadBytes then gives null and Delete simply returns.
 */
using CloudCanvas.CloudGem;
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace CloudCanvas
{
    public class UtilFile
    {
        public static async Task<JObject> LoadObjectFromFile(string filePath)
        {
            byte[] encryptedBytes = await LoadBytes(filePath);
            string contents = System.Text.Encoding.UTF8.GetString(Encryption.Decrypt(encryptedBytes));
            // Empty decoded text gives an empty JObject. Invalid JSON throws to the caller, unlike
            // in LoadArrayFromFile.
            if (String.IsNullOrEmpty(contents))
                return new JObject();
            return JObject.Parse(contents);
        }

        public static async Task<JArray> LoadArrayFromFile(string filePath)
        {
            byte[] encryptedBytes = await LoadBytes(filePath);
            string contents = System.Text.Encoding.UTF8.GetString(Encryption.Decrypt(encryptedBytes));
            if (String.IsNullOrEmpty(contents))
                return new JArray();

            // Parse errors are logged as a warning and give an empty array instead of an
            // exception.
            try
            {
                return JArray.Parse(contents);
            }
            catch(Exception e)
            {
                Logging.Warning("Unable to parse file contents to JArray: " + e.Message);
                return new JArray();
            }

        }

        public static async Task<Byte[]> LoadBytes(string filePath)
        {
            return await Retry.RunAsync(() =>
            {
                if (!File.Exists(filePath))
                {
                    // The directory check only adds a more specific log line; both cases return
                    // null.
                    if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                    {
                        Logging.Debug("Cloud Canvas Directory not found: " + Path.GetDirectoryName(filePath));
                    }
                    Logging.Debug("Cloud Canvas File not found when attempting to LoadBytes. File:" + filePath);
                    return null;
                }

                return File.ReadAllBytes(filePath);
            }, 10);
        }

        public static async Task SaveToFile(string filePath, string content)
        {
            byte[] contentBytes = System.Text.Encoding.UTF8.GetBytes(content);
            await SaveToFile(filePath, contentBytes);
        }

        public static async Task SaveToFile(string filePath, JToken content)
        {
            byte[] contentBytes = System.Text.Encoding.UTF8.GetBytes(content.ToString());
            await SaveToFile(filePath, contentBytes);
        }

        public static async Task SaveToFile(string filePath, byte[] content)
        {
            // Creates the directory first, so the first save into a new data folder succeeds. An
            // existing file is overwritten.
            await Retry.RunAsync(() => { Directory.CreateDirectory(Path.GetDirectoryName(filePath)); File.WriteAllBytes(filePath, Encryption.Encrypt(content)); }, 10);
        }


        /// <summary>
        /// Delete a file - handles throttling from the OS and retries multiple times
        /// </summary>
        public static async Task Delete(string filePath)
        {
            await Retry.RunAsync(() =>
            {
                if (!File.Exists(filePath))
                {
                    if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                    {
                        Logging.Debug("Cloud Canvas Directory not found: " + Path.GetDirectoryName(filePath));
                    }
                    Logging.Debug("Cloud Canvas File not found when attempting to Delete. File:" + filePath);
                    // A missing file is not treated as an error: Delete logs it and returns.
                    return;
                }

                File.Delete(filePath);
            }, 10);
        }
    }
}
