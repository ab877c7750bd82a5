/*
 * Checks FileEnumerator.GetFiles against a temporary folder holding one empty file, and against a
 * path that does not exist.
 */
using System;
using System.IO;
using RetroUIStart.Helpers;
using Xunit;

namespace RetroUIStart.Tests
{
    public class FileEnumeratorTests
    {
        [Fact]
        public void GetFiles_ListsTheFolderAndGivesAnEmptyListForAMissingOne()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                var file = Path.Combine(dir, "Documents.library-ms");
                File.WriteAllText(file, "");

                Assert.Equal(new[] { file }, FileEnumerator.GetFiles(dir));
                // A missing folder gives an empty list rather than throwing.
                Assert.Empty(FileEnumerator.GetFiles(Path.Combine(dir, "gone")));
            }
            finally
            {
                // The recursive delete removes the folder and its file even when an assertion
                // fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
