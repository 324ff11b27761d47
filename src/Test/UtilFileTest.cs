/*
 * Exercises UtilFile's encrypted save and load of JSON and raw bytes, in a fresh temporary folder
 * for each test instance, and the try limit of Retry. A saved object and array must load back
 * deeply equal, while a known string in them must not appear in the bytes on disk. A missing file,
 * or a file holding the other JSON kind, loads as empty. Delete may be called again on a file
 * already gone.
 */
using CloudCanvas.CloudGem;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace CloudCanvas.Test
{
    public class UtilFileTest
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        [Fact]
        public async Task SavedJsonLoadsBackAndIsNotPlainOnDisk()
        {
            // The saves subfolder does not exist yet, so saving must create it.
            string objectPath = Path.Combine(_folder, "saves", "object.json");
            var savedObject = new JObject { ["player"] = "hidden-player-name", ["score"] = 42 };
            await UtilFile.SaveToFile(objectPath, savedObject);
            Assert.True(JToken.DeepEquals(savedObject, await UtilFile.LoadObjectFromFile(objectPath)));
            Assert.DoesNotContain("hidden-player-name", Encoding.UTF8.GetString(File.ReadAllBytes(objectPath)));

            string arrayPath = Path.Combine(_folder, "array.json");
            var savedArray = new JArray("first", 2, new JObject { ["third"] = true });
            await UtilFile.SaveToFile(arrayPath, savedArray);
            Assert.True(JToken.DeepEquals(savedArray, await UtilFile.LoadArrayFromFile(arrayPath)));
        }

        [Fact]
        public async Task MissingFileOrOtherContentsLoadEmpty()
        {
            string missing = Path.Combine(_folder, "missing.json");
            Assert.Empty(await UtilFile.LoadObjectFromFile(missing));
            Assert.Empty(await UtilFile.LoadArrayFromFile(missing));

            string objectPath = Path.Combine(_folder, "object.json");
            // The saved JSON text is an object, so loading it as an array gives an empty array.
            await UtilFile.SaveToFile(objectPath, "{\"not\": \"an array\"}");
            Assert.Empty(await UtilFile.LoadArrayFromFile(objectPath));
        }

        [Fact]
        public async Task DeleteRemovesTheFileAndRepeatsHarmlessly()
        {
            string path = Path.Combine(_folder, "deleted.json");
            await UtilFile.SaveToFile(path, new byte[] { 1, 2, 3 });
            // LoadBytes gives the stored cipher bytes; decrypting them returns the three bytes
            // saved.
            Assert.Equal(new byte[] { 1, 2, 3 }, Encryption.Decrypt(await UtilFile.LoadBytes(path)));

            await UtilFile.Delete(path);
            Assert.False(File.Exists(path));
            // A second Delete on the missing file must not throw.
            await UtilFile.Delete(path);
        }

        [Fact]
        public async Task RetryTriesAgainUpToMaxTries()
        {
            int calls = 0;
            // Calls 1 and 2 throw and the third returns "done", so calls ends at 3.
            Assert.Equal("done", await Retry.RunAsync(() => ++calls < 3 ? throw new IOException("busy") : "done", 3));
            Assert.Equal(3, calls);

            int failures = 0;
            // All three tries throw; on the third the filter tries < maxTries is false, so that
            // IOException escapes.
            await Assert.ThrowsAsync<IOException>(() => Retry.RunAsync<string>(() => { failures++; throw new IOException("busy"); }, 3));
            Assert.Equal(3, failures);
        }
    }
}
