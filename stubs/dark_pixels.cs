/*
 * Shared by the stand-ins generate_one_calib and thick_deform_xy: tells which pixels of a picture
 * of paper are dark marks. The paper level is the brightness that nine tenths of the pixels reach
 * or stay under; a pixel is dark when it is below half of that level.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

static class DarkPixels
{
    public static bool[] find(Bitmap bitmap, out int w, out int h)
    {
        w = bitmap.Width;
        h = bitmap.Height;
        BitmapData bd = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        byte[] data = new byte[w * h * 4];
        Marshal.Copy(bd.Scan0, data, 0, data.Length);
        bitmap.UnlockBits(bd);
        int[] lum = new int[w * h];
        int[] hist = new int[256];
        for (int i = 0; i < lum.Length; i++)
        {
            lum[i] = (data[i * 4] * 114 + data[i * 4 + 1] * 587 + data[i * 4 + 2] * 299) / 1000;
            hist[lum[i]]++;
        }
        int paper = 0;
        for (int n = 0; paper < 255 && n + hist[paper] < lum.Length * 9 / 10; paper++)
            n += hist[paper];
        bool[] dark = new bool[lum.Length];
        for (int i = 0; i < lum.Length; i++)
            dark[i] = lum[i] < paper / 2;
        return dark;
    }
}
