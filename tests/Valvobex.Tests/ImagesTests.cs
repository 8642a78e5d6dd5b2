/*
 * Runs each pixel helper on a two-pixel bitmap, one translucent dark color and one near-white, and
 * checks the exact output colors.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J21 images
    public class ImagesTests
    {
        static Bitmap make()
        {
            Bitmap b = new Bitmap(2, 1, PixelFormat.Format32bppArgb);
            b.SetPixel(0, 0, Color.FromArgb(200, 30, 60, 90));
            b.SetPixel(1, 0, Color.FromArgb(255, 250, 250, 250));
            return b;
        }

        [Fact]
        public void changesPixels()
        {
            // The gray is the mean of the channels, (30 + 60 + 90) / 3 = 60, and the alpha of 200
            // is kept.
            Assert.Equal(Color.FromArgb(200, 60, 60, 60), BitmapUtils.getDisabled(make()).GetPixel(0, 0));
            // Only alpha is scaled: 200 × 0.5 = 100.
            Assert.Equal(Color.FromArgb(100, 30, 60, 90), BitmapUtils.getAlpha(make(), 0.5).GetPixel(0, 0));

            Bitmap light = BitmapUtils.getLight(make(), 15);
            Assert.Equal(Color.FromArgb(200, 45, 75, 105), light.GetPixel(0, 0));
            // 250 + 15 = 265 is clamped to 255.
            Assert.Equal(Color.FromArgb(255, 255, 255, 255), light.GetPixel(1, 0));
            Bitmap light2 = BitmapUtils.getLight2(make(), -40);
            // 30 − 40 = −10 is clamped to 0, while 60 and 90 drop to 20 and 50.
            Assert.Equal(Color.FromArgb(200, 0, 20, 50), light2.GetPixel(0, 0));

            Bitmap mono = BitmapUtils.FaqCopyTo1bpp(make());
            Assert.Equal(PixelFormat.Format1bppIndexed, mono.PixelFormat);
            BitmapData data = mono.LockBits(new Rectangle(0, 0, 2, 1), ImageLockMode.ReadOnly, PixelFormat.Format1bppIndexed);
            // 0x40 is 0100 0000, written most significant bit first: the dark first pixel is bit
            // 0, the light second pixel is bit 1, and the rest is padding.
            Assert.Equal(0x40, System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0));
            mono.UnlockBits(data);

            Assert.Null(ResUtils.getResBitmap("Valvobex.missing.png"));
        }
    }
}
