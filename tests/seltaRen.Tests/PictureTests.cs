/*
 * Tests picture handling in two ways. One test runs a whole picture upload through the progress
 * dialog against a test server. The others call ImageResize directly for scaling and for format
 * detection. The upload test gathers its input in a GUID-named temp folder: a subfolder of
 * pictures, a lone picture and a zip. It runs the dialog, closes the success box when that box
 * appears, then checks the zips the server stored and the picture sizes on disk. The Picture
 * helper writes each solid-colour test bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace seltaRen.Tests
{
    public class PictureTests
    {
        /// <summary>
        /// Writes a width × height bitmap in the given encoding and returns its path. The file
        /// name's extension is not checked against the format, so a PNG can be saved as
        /// "picture.jpg", which the format test depends on.
        /// </summary>
        private static string Picture(string dir, string name, int width, int height, ImageFormat format)
        {
            string path = Path.Combine(dir, name);
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.SteelBlue);
                bmp.Save(path, format);
            }
            return path;
        }

        [Fact]
        public void PicturesAreShrunkToThePartnersMaximumZippedAndUploaded()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                // A new GUID-named root keeps each run's files apart from earlier runs.
                string root = Path.Combine(Path.GetTempPath(), "pictures-" + Guid.NewGuid().ToString("N"));
                string folder = Path.Combine(root, "folder");
                Directory.CreateDirectory(folder);
                // At 1600 × 900 this is the picture the assertions below expect to be shrunk to
                // 800 × 450, while small.png at 200 × 100 stays as it is.
                string big = Picture(folder, "big.jpg", 1600, 900, ImageFormat.Jpeg);
                string small = Picture(folder, "small.png", 200, 100, ImageFormat.Png);
                // The TIFF is expected to arrive in a zip as scan.png.
                Picture(folder, "scan.tif", 200, 100, ImageFormat.Tiff);
                string single = Picture(root, "single.jpg", 300, 400, ImageFormat.Jpeg);
                string zip = Path.Combine(root, "more.zip");
                string inZip = Picture(root, "tall.jpg", 500, 1200, ImageFormat.Jpeg);
                using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                {
                    archive.CreateEntryFromFile(inZip, "tall.jpg");
                    // The upper-case entry name checks that a ".JPG" inside a zip counts as a
                    // picture. At 1600 × 400 it halves to 800 × 200 as asserted below.
                    archive.CreateEntryFromFile(Picture(root, "wide.jpg", 1600, 400, ImageFormat.Jpeg), "WIDE.JPG");
                }
                // The upload takes three kinds of path at once: a folder, a single file and a zip.
                List<string> paths = new List<string> { folder, single, zip };

                // a seller with one partner profile: the upload needs no partner choice
                settings.m_catalogPartner.RemoveAt(1);
                selriToProgressBar upload = new selriToProgressBar(settings, selriToProgressBar.eDo.UploadImage, 1000, paths, new List<long> { 600, 200, 200 });

                // Polls until a visible form titled "Sucess" (matched as spelled) shows, then
                // closes it through BeginInvoke. This posts the close to the form's own thread
                // instead of closing it from the polling callback.
                Ui.Drive(() => upload.ShowDialog(), 60, () =>
                {
                    Form done = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "Sucess");
                    if (done == null) return false;
                    done.BeginInvoke(new Action(done.Close));
                    return true;
                });

                // The server keeps the uploaded zips in a folder named 4711; the pictures are
                // expected to be spread over exactly two of them.
                string[] stored = Directory.GetFiles(Path.Combine(server.StateDir, "pictures", "4711"));
                Assert.Equal(2, stored.Length);
                string[] entries = stored.SelectMany(z => ZipFile.OpenRead(z).Entries.Select(e => e.Name)).OrderBy(n => n).ToArray();
                // a TIFF goes as PNG; an upper-case extension in a zip is a picture too
                Assert.Equal(new[] { "big.jpg", "scan.png", "single.jpg", "small.png", "tall.jpg", "WIDE.JPG" }, entries);
                // Single throws unless exactly one stored zip holds WIDE.JPG.
                ZipArchiveEntry wide = stored.SelectMany(z => ZipFile.OpenRead(z).Entries).Single(e => e.Name == "WIDE.JPG");
                using (Stream data = wide.Open())
                using (Image shrunk = Image.FromStream(data))
                    Assert.Equal(new Size(800, 200), shrunk.Size);
                // Reads the source path itself, because the shrunk big.jpg replaced the file on
                // disk, keeping its 16:9 ratio at 800 × 450.
                using (Image shrunk = Image.FromFile(big))
                    Assert.Equal(new Size(800, 450), shrunk.Size);
                using (Image kept = Image.FromFile(small))
                    Assert.Equal(new Size(200, 100), kept.Size);
            }
        }

        [Fact]
        public void ImageResizeBoundsTheNamedSideKeepsTheRatioAndNeverEnlarges()
        {
            using (Bitmap wide = new Bitmap(1000, 500))
            using (Bitmap tall = new Bitmap(300, 900))
            {
                // 1000 × 500 bounded to width 400 scales by 0.4, giving 400 × 200.
                Assert.Equal(new Size(400, 200), ImageResize.ConstrainProportions(wide, 400, ImageResize.Dimensions.Width, 80).Size);
                // 300 × 900 bounded to height 300 scales by one third, giving 100 × 300.
                Assert.Equal(new Size(100, 300), ImageResize.ConstrainProportions(tall, 300, ImageResize.Dimensions.Height, 80).Size);
                // A bound of 2000 exceeds the width of 1000, so the size stays 1000 × 500 instead
                // of being enlarged.
                Assert.Equal(new Size(1000, 500), ImageResize.ConstrainProportions(wide, 2000, ImageResize.Dimensions.Width, 80).Size);
            }
        }

        [Fact]
        public void ImageResizeTellsPicturesAndTheirFormatByContent()
        {
            string dir = Path.Combine(Path.GetTempPath(), "formats-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Saved as PNG under a .jpg name, so the expected PNG result shows the format is read
            // from the content, not the extension.
            Assert.Equal(ImageFormat.Png, ImageResize.getFormatOfImage(Picture(dir, "picture.jpg", 10, 10, ImageFormat.Png)));
            Assert.Equal(ImageFormat.Jpeg, ImageResize.getFormatOfImage(Picture(dir, "photo.jpeg", 10, 10, ImageFormat.Jpeg)));
            Assert.Equal(ImageFormat.Gif, ImageResize.getFormatOfImage(Picture(dir, "a.gif", 10, 10, ImageFormat.Gif)));
            Assert.Equal(ImageFormat.Bmp, ImageResize.getFormatOfImage(Picture(dir, "a.bmp", 10, 10, ImageFormat.Bmp)));
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "no picture");
            // A text file gives MemoryBmp, which the test takes as the result for something that
            // is not a picture.
            Assert.Equal(ImageFormat.MemoryBmp, ImageResize.getFormatOfImage(Path.Combine(dir, "notes.txt")));
            // isImage goes by extension alone, ignoring case; the paths need not exist.
            Assert.True(ImageResize.isImage("/x/A.JPG"));
            Assert.True(ImageResize.isImage("/x/b.tif"));
            Assert.False(ImageResize.isImage("/x/c.pdf"));
            Assert.False(ImageResize.isImage("/x/d.zip"));
        }
    }
}
