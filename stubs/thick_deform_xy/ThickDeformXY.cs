/*
 * Stand-in for the calibration tool thick_deform_xy.exe, which the program runs from its working
 * folder with one number (-40). It reads data/local_dst.png, the corrected picture of the rectangle
 * that Process 2nd burned, finds the centroid of its dark pixels, writes that centroid's offset
 * from the picture's centre, in pixels, as thick_deform_x and thick_deform_y into
 * data/local_calib.json, and writes data/preview_2nd.bmp: the picture with a cross at the centroid.
 * Exits 0 on success, 1 with its reason otherwise.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;

static class ThickDeformXY
{
    static int Main(string[] args)
    {
        try
        {
            if (args.Length != 1 || !double.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                throw new Exception("usage: thick_deform_xy.exe NUMBER");
            using (Bitmap dst = new Bitmap("./data/local_dst.png"))
            {
                bool[] dark = DarkPixels.find(dst, out int w, out int h);
                double sx = 0, sy = 0;
                int n = 0;
                for (int k = 0; k < dark.Length; k++)
                    if (dark[k])
                    {
                        sx += k % w;
                        sy += k / w;
                        n++;
                    }
                if (n == 0)
                    throw new Exception("no dark mark in local_dst.png");
                float cx = (float)(sx / n), cy = (float)(sy / n);
                JObject json = JObject.Parse(File.ReadAllText("./data/local_calib.json"));
                json["thick_deform_x"] = cx - w / 2.0f;
                json["thick_deform_y"] = cy - h / 2.0f;
                File.WriteAllText("./data/local_calib.json", json.ToString());
                using (Bitmap preview = new Bitmap(dst))
                {
                    using (Graphics g = Graphics.FromImage(preview))
                    using (Pen pen = new Pen(Color.Red, Math.Max(1, w / 400)))
                    {
                        float r = Math.Max(w, h) / 20.0f;
                        g.DrawLine(pen, cx - r, cy, cx + r, cy);
                        g.DrawLine(pen, cx, cy - r, cx, cy + r);
                    }
                    preview.Save("./data/preview_2nd.bmp", ImageFormat.Bmp);
                }
                Console.WriteLine("thick_deform {0:0.00} {1:0.00}", cx - w / 2.0f, cy - h / 2.0f);
            }
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("thick_deform_xy: " + ex.Message);
            return 1;
        }
    }
}
