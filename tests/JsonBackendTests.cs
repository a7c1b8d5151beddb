/*
 * Tests of JsonBackend's store, each run against a fresh temporary folder. The constructor makes
 * the folder and sets it as the static JsonConnection.Path, and Dispose removes it. The "Statics"
 * collection stops xUnit from running these tests alongside others that change the same static
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace GALVOTIX.App.Wpf.Encoding.Tests
{
    /// <summary>
    /// JsonBackend's store of lists and named objects under JsonConnection.Path.
    /// </summary>
    [Collection("Statics")]
    public class JsonBackendTests : IDisposable
    {
        /// <summary>
        /// The trailing separator lets the check below join the folder and file name by plain
        /// concatenation.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private readonly JsonBackend _backend = new JsonBackend();

        public JsonBackendTests()
        {
            Directory.CreateDirectory(_folder);
            JsonConnection.Path = _folder;
        }

        public void Dispose()
        {
            // The delete is recursive, so it also removes any files that Save or SaveObject wrote.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SavedListLoadsBackAndMissingFileIsEmpty()
        {
            Assert.Empty(_backend.Load<Words>());

            // The list is saved under a file named after its element type, here Words.json.
            _backend.Save(new List<Words> { new Words { Id = "a", English = "A" }, new Words { Id = "b" } });

            Assert.True(File.Exists(_folder + "Words.json"));
            var loaded = _backend.Load<Words>();
            Assert.Equal(new[] { "a", "b" }, loaded.ConvertAll(w => w.Id));
            Assert.Equal("A", loaded[0].English);
        }

        [Fact]
        public void LoadAndSaveWithoutPathThrow()
        {
            // Later tests don't need this path put back, because each test's constructor sets it
            // again.
            JsonConnection.Path = null;

            // Assert.Throws passes only if the exception's type is exactly Exception, not a
            // subclass.
            Assert.Throws<Exception>(() => _backend.Load<Words>());
            Assert.Throws<Exception>(() => _backend.Save(new List<Words>()));
        }

        [Fact]
        public void NamedObjectIsSavedFoundLoadedAndDeleted()
        {
            Assert.False(_backend.CheckForObject("last"));

            _backend.SaveObject(new Words { Id = "x", German = "X" }, "last");

            Assert.True(_backend.CheckForObject("last"));
            Assert.Equal("X", _backend.LoadObject<Words>("last").German);

            _backend.DeleteObject("last");
            Assert.False(_backend.CheckForObject("last"));
        }
    }
}
