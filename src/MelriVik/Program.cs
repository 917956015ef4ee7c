/*
 * Scans the Normal, Unique and Trinkets folders under the program's base directory, makes a
 * one-fifth-size thumbnail beside each image taller than 650, and writes each folder's image names
 * to an Images.txt there. Each folder is handled in turn: file names are filtered, qualifying
 * images go through resizeImage and are saved, then the name list is written. The list keeps every
 * matched image, not just those that got a thumbnail. Console.Read at the end holds the console
 * open until input arrives.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace MelriVik {
    class Program {
        static void Main(string[] args) {

            // Create Image List
            string galleryPath = AppDomain.CurrentDomain.BaseDirectory + @"Assets\Gallery\";
            string[] typeList = { "Normal", "Unique", "Trinkets" };
            string fileName = "Images.txt";

            //Create a list of available images
            foreach(string type in typeList) {

                //Set var folder and image list path
                string folderPath = galleryPath + type + @"\";
                string path = galleryPath + type + @"\" + fileName;

                Console.WriteLine(path);

                //Open the folder
                DirectoryInfo dinfo = new DirectoryInfo(folderPath);
                FileInfo[] Files = dinfo.GetFiles();
                //Init lists for final output
                List<string> imageList = new List<string>();

                //Init list to hold image file paths
                List<string> filePaths = new List<string>();

                // Go through each file in the folder
                foreach(FileInfo file in Files) {
                    // Matching is a case-sensitive substring test on the all-lower or all-upper
                    // extensions. Names containing THUMNAIL. are excluded, so thumbnails from an
                    // earlier run are neither listed nor shrunk again.
                    if (!file.Name.Contains("THUMNAIL.") && (file.Name.Contains(".png") || file.Name.Contains(".jpeg") || file.Name.Contains(".jpg") || file.Name.Contains(".PNG") || file.Name.Contains(".JPEG") || file.Name.Contains(".JPG"))) {
                        imageList.Add(file.Name);
                        filePaths.Add(file.FullName);
                    }
                }

                //Resize image
                foreach(string filePath in filePaths) {
                    Console.WriteLine(filePath);
                    //Load each main image
                    Image mainImage = Image.FromFile(filePath);

                    //Set the thumbnail
                    Bitmap thumbnail = null;

                    // Images whose PhysicalDimension height is 650 or less are listed but get no
                    // thumbnail.
                    if (mainImage.PhysicalDimension.Height > 650) {
                        if (filePath.Contains(".png") || filePath.Contains(".PNG")) {
                            // Dropping the 4-character ".png" and appending the marker turns
                            // "cat.png" into "catTHUMNAIL.png", which is created empty, then
                            // written by Save.
                            File.Create(filePath.Substring(0,filePath.Length - 4) + "THUMNAIL.png").Dispose();
                            using (Image thumbnailImage = resizeImage(thumbnail, mainImage)) {
                                thumbnailImage.Save(filePath.Substring(0, filePath.Length - 4) + "THUMNAIL.png", ImageFormat.Png);
                            }
                        } else if (filePath.Contains(".jpeg") || filePath.Contains(".JPEG")) {
                            // ".jpeg" is 5 characters, so "cat.jpeg" becomes "catTHUMNAIL.jpeg".
                            File.Create(filePath.Substring(0, filePath.Length - 5) + "THUMNAIL.jpeg" ).Dispose();
                            using (Image thumbnailImage = resizeImage(thumbnail, mainImage)) {
                                thumbnailImage.Save(filePath.Substring(0, filePath.Length - 5) + "THUMNAIL.jpeg", ImageFormat.Jpeg);
                            }
                        } else if (filePath.Contains(".jpg") || filePath.Contains(".JPG")) {
                            File.Create(filePath.Substring(0, filePath.Length -4) + "THUMNAIL.jpg").Dispose();
                            using (Image thumbnailImage = resizeImage(thumbnail, mainImage)) {
                                thumbnailImage.Save(filePath.Substring(0, filePath.Length -4) + "THUMNAIL.jpg", ImageFormat.Jpeg);
                            }
                        }
                    }
                    // Image.FromFile holds the source file open until the image is disposed.
                    mainImage.Dispose();

                }

                // Reset the image list output
                StreamWriter writer = new StreamWriter(path);

                //Write the image list
                foreach (string image in imageList) {
                    if (!String.IsNullOrEmpty(image)) {
                        // Every name is followed by a comma, so two images give "a.png,b.jpg,"
                        // with a trailing comma.
                        writer.Write(image + ",");
                    }
                }
                writer.Flush();
                writer.Dispose();
            }
            Console.Read();
        }

        //Make sure the image created is the correct size
        public static Image resizeImage(Bitmap resized, Image original) {
            Image.GetThumbnailImageAbort thumbCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
            // Integer division truncates, so a 3001x2004 image becomes 600x400. Only the original
            // is used to compute the result.
            return original.GetThumbnailImage(original.Width / 5, original.Height / 5, thumbCallback, IntPtr.Zero);
        }

        //Funciton needed for the above funciton
        private static bool ThumbnailCallback() {
            // Returning false means the thumbnail generation is never cut short.
            return false;
        }
    }
}
