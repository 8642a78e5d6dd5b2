/*
 * Makes adjusted copies of a Bitmap: alpha scaled, brightness shifted, grey averaged, or reduced
 * to 1 or 8 bits per pixel. It can also paint a bitmap straight onto the screen. The pixel filters
 * either walk GetPixel/SetPixel over every coordinate, or lock both bitmaps and work on a copied
 * byte buffer, clamping channels through checkRange. CopyToBpp and SplashImage go through native
 * GDI. They turn the Bitmap into an HBITMAP, select it into a memory device context and BitBlt
 * from it. They then free every context and handle they created. No method writes to its input
 * bitmap's pixels.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Valvobex.utils
{		
	///<summary>
	///图片操作扩展类
	///</summary>			
	internal class BitmapUtils
	{
		/// <summary>
		/// Raster-operation argument passed to both BitBlt calls.
		/// </summary>
		private static int SRCCOPY = 13369376;
        private static uint BI_RGB = 0;
        private static uint DIB_RGB_COLORS = 0;
        /// <summary>
        /// Header fields followed by an inline 256-entry colour table. Because SizeConst is fixed,
        /// cols must hold a 256-element array before marshalling, as CopyToBpp ensures.
        /// </summary>
        public struct BITMAPINFO
        {
            public uint biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public uint biCompression;
            public uint biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public uint biClrUsed;
            public uint biClrImportant;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public uint[] cols;
        }
		
        /// <summary>
        /// Native entry points for CopyToBpp and SplashImage. Each handle from GetDC,
        /// CreateCompatibleDC or GetHbitmap is paired in those methods with ReleaseDC, DeleteDC or
        /// DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        [DllImport("user32.dll")]
        public static extern int InvalidateRect(IntPtr hwnd,IntPtr rect, int bErase);        
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hwnd);
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hwnd,IntPtr hdc);
        [DllImport("gdi32.dll")]
        public static extern int DeleteDC(IntPtr hdc);
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);        
        [DllImport("gdi32.dll")]
        public static extern int BitBlt(IntPtr hdcDst,int xDst,int yDst,int w,int h,IntPtr hdcSrc,int xSrc,int ySrc,int rop);
        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFO bmi, uint Usage, out IntPtr bits, IntPtr hSection, uint dwOffset);

        /// <summary>
        /// 渐变图片
        /// </summary>
        /// <param name="bmSrc"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static Bitmap getAlpha(Bitmap bmSrc, double val)
        {
        	// The copy keeps the source pixel format, and SetPixel throws for indexed formats. val
        	// scales only alpha: A=200 with val 0.5 gives 100. With val above 1 alpha can pass
        	// 255, and with val below 0 it drops under 0; in both cases Color.FromArgb throws.
        	Bitmap b = new Bitmap(bmSrc.Width, bmSrc.Height, bmSrc.PixelFormat);
			for (int x = 0; x < bmSrc.Width; x++)
			{
			    for (int y = 0; y < bmSrc.Height; y++)
			    {
			        Color pixColor = bmSrc.GetPixel(x, y);
			        b.SetPixel(x, y, Color.FromArgb((int)(pixColor.A * val), pixColor.R, pixColor.G, pixColor.B));
			    }
			}
			return b;	
        }

        /// <summary>
        /// 亮度平滑调整
        /// </summary>
        /// <param name="bmSrc"></param>
        /// <returns></returns>
        public static Bitmap getLight2(Bitmap bmSrc, int val)
        {
            // Adds val to R, G and B through checkRange and keeps alpha. With val 15, R=250
            // becomes 255; with val -20, R=10 becomes 0.
            Bitmap b = new Bitmap(bmSrc.Width, bmSrc.Height, bmSrc.PixelFormat);
            for (int i = 0; i < bmSrc.Width; i++)
            {
                for (int j = 0; j < bmSrc.Height; j++)
                {
                    int r, g, bb;
                    Color pixColor = bmSrc.GetPixel(i, j);
                    r = checkRange(pixColor.R + val);
                    g = checkRange(pixColor.G + val);
                    bb = checkRange(pixColor.B + val);
                    b.SetPixel(i, j, Color.FromArgb(pixColor.A, r, g, bb));
                }
            }
            return b;
        }
        
        
        /// <summary>
        /// 亮度调整
        /// </summary>
        /// <param name="srcBitmap"></param>
        /// <param name="shineValue"></param>
        /// <returns></returns>
		public static Bitmap getLight(Bitmap srcBitmap,  int shineValue = 15)
		{
			int width = srcBitmap.Width;
            int height = srcBitmap.Height;
            Rectangle rect = new Rectangle(0, 0, width, height);
            // Locking as Format32bppArgb returns every pixel as 4 bytes, whatever the source
            // format. The step of 4 in the loop below depends on this.
            System.Drawing.Imaging.BitmapData srcData = srcBitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Bitmap newBitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            System.Drawing.Imaging.BitmapData newData = newBitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            IntPtr srcPtr = srcData.Scan0;
            IntPtr newPtr = newData.Scan0;
            int srcLength = srcData.Stride * height;
            byte[] srcBytes = new byte[srcLength];
            int newLength = newData.Stride * height;
            byte[] newBytes = new byte[newLength];

            System.Runtime.InteropServices.Marshal.Copy(srcPtr, srcBytes, 0, srcLength);
            // Format32bppArgb stores each pixel as blue, green, red, alpha. Offsets 0 to 2 get
            // shineValue added and clamped, and offset 3 (alpha) is copied unchanged. With the
            // default 15, blue 250 becomes 255.
            for (int i = 0; i < srcLength; i += 4)
            {
                newBytes[i] = (byte)checkRange(srcBytes[i] + shineValue);
                newBytes[i + 1] = (byte)checkRange(srcBytes[i + 1] + shineValue);
                newBytes[i + 2] = (byte)checkRange(srcBytes[i + 2] + shineValue);
                newBytes[i + 3] = srcBytes[i + 3];
            }
            System.Runtime.InteropServices.Marshal.Copy(newBytes, 0, newPtr, newLength);

            // Both locks must be released before the new bitmap is returned or the source is used
            // again.
            srcBitmap.UnlockBits(srcData);
            newBitmap.UnlockBits(newData);
            return newBitmap;
		}
		
		/// <summary>
		/// Clamps a channel value into 0..255: -5 becomes 0, 300 becomes 255, and 128 stays 128.
		/// </summary>
		private static int checkRange(int a)
		{	
			if (a < 0)
      			a = 0;
      		else if (a > 255)     			
      			a = 255;
      		return  a;  	
		}
		        
        /// <summary>
        /// 灰度图片
        /// </summary>
        /// <param name="bmSrc"></param>
        /// <returns></returns>
        public static Bitmap getDisabled(Bitmap bmSrc)
        {
        	int ret;
			Bitmap b = new Bitmap(bmSrc.Width, bmSrc.Height, bmSrc.PixelFormat);
			for (int x=0; x<bmSrc.Width; x++)
			{
				for (int y=0; y<bmSrc.Height; y++)
				{
					Color pixColor= bmSrc.GetPixel(x, y);
					// The grey level is the plain integer mean of the three channels, e.g.
					// (30+60+91)/3 = 60. Alpha is kept.
					ret=(pixColor.R+pixColor.G+pixColor.B) / 3;
	                b.SetPixel(x, y, Color.FromArgb(pixColor.A, ret, ret, ret));
				}		
			}
			return b;	
        }

        public static Bitmap CopyToBpp(Bitmap b, int bpp)
        {
            // Palettes are built below only for 1 and 8 bits per pixel. Any other value is
            // rejected before a GDI handle is created.
            if (bpp != 1 && bpp != 8) throw new System.ArgumentException("1 or 8", "bpp");

            int w = b.Width, h = b.Height;
            // GetHbitmap creates a new GDI bitmap, which this method frees with DeleteObject at
            // the end.
            IntPtr hbm = b.GetHbitmap();
            BITMAPINFO bmi;
            bmi = new BITMAPINFO();
            // 40 is the byte size of the header fields before cols: 4+4+4+2+2+4×6.
            bmi.biSize = 40;
            bmi.biWidth = w;
            bmi.biHeight = h;
            bmi.biPlanes = 1;
            bmi.biBitCount = (short)bpp;
            bmi.biCompression = BI_RGB;
            bmi.biSizeImage = (uint)(((w + 7) & 0xFFFFFFF8) * h / 8);
            bmi.biXPelsPerMeter = 1000000;
            bmi.biYPelsPerMeter = 1000000;
            // ncols is 2 for 1 bpp and 256 for 8 bpp. It fills both colour-count fields and bounds
            // the palette loop, which therefore fits the 256-entry cols array.
            uint ncols = (uint)1 << bpp;
            bmi.biClrUsed = ncols;
            bmi.biClrImportant = ncols;
            bmi.cols = new uint[256];


            // 1 bpp gets a black-and-white palette. 8 bpp gets 256 greys whose three components
            // are equal, so the packing order inside MAKERGB does not affect them.
            if (bpp == 1)
            {
                bmi.cols[0] = MAKERGB(0, 0, 0);
                bmi.cols[1] = MAKERGB(255, 255, 255);
            }
            else
                for (int i = 0; i < (int)ncols; i++)
                    bmi.cols[i] = MAKERGB(i, i, i);
            IntPtr pBits;
            // The DIB section carries the palette built above. Blitting into it makes GDI map each
            // source pixel onto that palette, and this is where the colour reduction happens.
            IntPtr hbm2 = CreateDIBSection(IntPtr.Zero, ref bmi, DIB_RGB_COLORS, out pBits, IntPtr.Zero, 0);

            IntPtr sdc = GetDC(IntPtr.Zero);
            IntPtr hdc = CreateCompatibleDC(sdc);
            SelectObject(hdc, hbm);

            IntPtr ddc = CreateCompatibleDC(sdc);
            SelectObject(ddc, hbm2);
            // Both memory contexts come from the same screen context, so they are compatible with
            // each other. The blit copies the whole w×h area.
            BitBlt(ddc, 0, 0, w, h, hdc, 0, 0, SRCCOPY);

            // This is built before the cleanup below, which deletes hbm2 along with the contexts
            // and hbm.
            Bitmap r = System.Drawing.Image.FromHbitmap(hbm2);

            // sdc came from GetDC, so it is given back with ReleaseDC instead of DeleteDC.
            DeleteDC(hdc);
            DeleteDC(ddc);
            ReleaseDC(IntPtr.Zero, sdc);
            DeleteObject(hbm);
            DeleteObject(hbm2);
            return r;
        }

        /// <summary>
        /// Paints b directly onto the screen device context at screen coordinates x, y, not into
        /// any window. It uses the same create, select, blit, release sequence as CopyToBpp.
        /// </summary>
        public static void SplashImage(Bitmap b, int x, int y)
        {
            IntPtr hbm = b.GetHbitmap();
            IntPtr sdc = GetDC(IntPtr.Zero);
            IntPtr hdc = CreateCompatibleDC(sdc);
            SelectObject(hdc, hbm);
            BitBlt(sdc, x, y, b.Width, b.Height, hdc, 0, 0, SRCCOPY);
            DeleteDC(hdc);
            ReleaseDC(IntPtr.Zero, sdc);
            DeleteObject(hbm);
        }

        private static uint MAKERGB(int r, int g, int b)
        {
            // Packs the three values into one uint, each masked to 8 bits. For example, MAKERGB(1,
            // 2, 3) gives 0x020103.
            return (uint)((b & 0xff) | ((r & 0xff) << 8) | ((g & 0xff) << 16));
        }


        public static Bitmap FaqCopyTo1bpp(Bitmap b)
        {
            int w = b.Width, h = b.Height;
            Rectangle r = new Rectangle(0, 0, w, h);
            System.Drawing.Imaging.BitmapData data;
            // A source in any other format is first redrawn into a 32bppPArgb copy, so every pixel
            // below reads as 4 bytes. From then on b refers to that copy.
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppPArgb)
            {
                Bitmap b2 = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                Graphics g = Graphics.FromImage(b2);
                g.DrawImage(b, r, 0, 0, w, h, GraphicsUnit.Pixel);
                g.Dispose();
                b = b2;
            }
            data = b.LockBits(r, System.Drawing.Imaging.ImageLockMode.ReadOnly, b.PixelFormat);
            Bitmap b1 = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
            System.Drawing.Imaging.BitmapData data1 = b1.LockBits(r, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // p0 is the pixel's byte offset. Bytes p0+2, p0+1 and p0 hold red, green and
                    // blue; alpha is not read.
                    int p0 = y * data.Stride + x * 4;
                    Color pixel = Color.FromArgb(
                        System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, p0 + 2),
                        System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, p0 + 1),
                        System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, p0 + 0));
                    // Only pixels with brightness above 0.5 get their bit set. Pure red (255,0,0)
                    // has brightness exactly 0.5, so its bit stays clear.
                    if (pixel.GetBrightness() > 0.5)
                    {
                        // Eight pixels share one byte, with the leftmost in the high bit. For x =
                        // 10 the byte is y*Stride + 1 and the mask is 0x80 >> 2 = 0x20.
                        int pos = y * data1.Stride + (x >> 3);
                        byte mask = (byte)(0x80 >> (x & 0x7));
                        byte b0 = System.Runtime.InteropServices.Marshal.ReadByte(data1.Scan0, pos);
                        System.Runtime.InteropServices.Marshal.WriteByte(data1.Scan0, pos, (byte)(b0 | mask));
                    }
                }
            }
            // Here b may be the converted copy rather than the caller's bitmap; both locks are
            // released before returning.
            b1.UnlockBits(data1);
            b.UnlockBits(data);
            return b1;
        }
	}
}
