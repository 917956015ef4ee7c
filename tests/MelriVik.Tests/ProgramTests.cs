/*
 * Integration tests that build a fresh gallery folder, copy MelriVik.exe beside it, run it under
 * mono and check the files it writes. Each test passes Run a callback that fills the Normal,
 * Unique or Trinkets folders, using Picture to write blank 100-pixel-wide images. Once the process
 * ends, the test reads the Images.txt lists or the THUMNAIL files from the returned gallery path.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace MelriVik.Tests {
    public class ProgramTests {

        //Run MelriVik.exe in a new folder, as a user does, after adding pictures to its gallery
        private static string Run(Action<string> addFiles) {
            // A random folder name keeps runs from seeing each other's output; the folder is not
            // deleted afterwards.
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string gallery = Path.Combine(root, "Assets", "Gallery");
            // All three type folders exist even when left empty, since a test expects an empty
            // Unique folder to still get an Images.txt.
            foreach (string type in new[] { "Normal", "Unique", "Trinkets" }) {
                Directory.CreateDirectory(Path.Combine(gallery, type));
            }
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MelriVik.exe"), Path.Combine(root, "MelriVik.exe"));
            addFiles(gallery);

            // Standard input is redirected so it can be closed at once, and any read of console
            // input then ends instead of waiting.
            ProcessStartInfo start = new ProcessStartInfo("mono", "MelriVik.exe") { WorkingDirectory = root, UseShellExecute = false, RedirectStandardInput = true };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process program = Process.Start(start)) {
                program.StandardInput.Close();
                // A run longer than 60 seconds fails the test here, and a nonzero exit code fails
                // it on the next line.
                Assert.True(program.WaitForExit(60000));
                Assert.Equal(0, program.ExitCode);
            }
            return gallery;
        }

        private static void Picture(string path, int height, ImageFormat format) {
            // The width is fixed at 100, so only the height sets a picture's shape.
            using (Bitmap picture = new Bitmap(100, height)) {
                picture.Save(path, format);
            }
        }

        [Fact]
        public void ImageListsHoldOnlyThePictures() {
            string gallery = Run(g => {
                Picture(Path.Combine(g, "Normal", "a.png"), 10, ImageFormat.Png);
                Picture(Path.Combine(g, "Normal", "b.JPG"), 10, ImageFormat.Jpeg);
                File.WriteAllText(Path.Combine(g, "Normal", "notes.txt"), "");
                //A thumbnail left by an earlier run
                Picture(Path.Combine(g, "Normal", "aTHUMNAIL.png"), 10, ImageFormat.Png);
            });

            //The folder gives its files in no fixed order
            Assert.Contains(File.ReadAllText(Path.Combine(gallery, "Normal", "Images.txt")), new[] { "a.png,b.JPG,", "b.JPG,a.png," });
            Assert.Equal("", File.ReadAllText(Path.Combine(gallery, "Unique", "Images.txt")));
        }

        [Fact]
        public void TallPicturesGetAFifthSizeThumbnail() {
            string gallery = Run(g => {
                // A 100 by 700 picture gets a thumbnail, while the 650-pixel one below must not.
                Picture(Path.Combine(g, "Unique", "tall.png"), 700, ImageFormat.Png);
                Picture(Path.Combine(g, "Unique", "tall.jpeg"), 700, ImageFormat.Jpeg);
                Picture(Path.Combine(g, "Unique", "tall.jpg"), 700, ImageFormat.Jpeg);
                Picture(Path.Combine(g, "Unique", "short.png"), 650, ImageFormat.Png);
            });

            foreach (string ext in new[] { "png", "jpeg", "jpg" }) {
                using (Image thumbnail = Image.FromFile(Path.Combine(gallery, "Unique", "tallTHUMNAIL." + ext))) {
                    // A fifth of each side gives 100 / 5 = 20 wide and 700 / 5 = 140 high.
                    Assert.Equal(new Size(20, 140), thumbnail.Size);
                    // The thumbnail keeps its source's extension and encoding, with both jpeg and
                    // jpg saved as JPEG.
                    Assert.Equal(ext == "png" ? ImageFormat.Png : ImageFormat.Jpeg, thumbnail.RawFormat);
                }
            }
            Assert.False(File.Exists(Path.Combine(gallery, "Unique", "shortTHUMNAIL.png")));
        }
    }
}
