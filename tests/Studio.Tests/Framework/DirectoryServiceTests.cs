/*
 * Checks that once IOWarehouseSetup is in the scene, CrossPlatform's unique-name helpers look at
 * the real folder. A fresh temp folder holds take.srec, take-1.srec and a Session folder.
 */
using System.IO;
using Jalvorix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class DirectoryServiceTests
    {
        // IOWarehouseSetup installs the file system as the directory service; new names are then
        // numbered past the files and folders already in the folder.
        [Fact]
        public void UniqueNamesAreNumberedPastWhatTheFolderHolds()
        {
            Player.Reset();
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "studio-io-" + Path.GetRandomFileName())).FullName;
            File.WriteAllText(Path.Combine(folder, "take.srec"), "");
            File.WriteAllText(Path.Combine(folder, "take-1.srec"), "");
            Directory.CreateDirectory(Path.Combine(folder, "Session"));
            new GameObject("IO").AddComponent<IOWarehouseSetup>();

            // take and take-1 are taken, so both "take" and "take-1" with "srec" (no dot) give
            // take-2.srec; "take-4" is free as given. A bare "take" is also free, because only
            // take.srec exists.
            Assert.Equal("take-2.srec", CrossPlatform.MakeUniqueFileName("take", ".srec", folder));
            Assert.Equal("take-2.srec", CrossPlatform.MakeUniqueFileName("take-1", "srec", folder));
            Assert.Equal("take-4.srec", CrossPlatform.MakeUniqueFileName("take-4", ".srec", folder));
            Assert.Equal("Session-1", CrossPlatform.MakeUniqueName("Session", folder));
            Assert.Equal("take", CrossPlatform.MakeUniqueName("take", folder));
        }
    }
}
