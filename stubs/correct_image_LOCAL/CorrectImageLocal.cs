/*
 * Stand-in for the calibration tool correct_image_LOCAL.exe, which the program runs from its working
 * folder with one number (-40). It reads data/local_calib.json (image_dst_w, image_dst_h and the
 * fitted grid points in data0) and data/local_src.png, and writes data/local_dst.png: the part of
 * local_src.png inside the bounding box of the fitted points, scaled to image_dst_w x image_dst_h.
 * Exits 0 on success, 1 with its reason otherwise.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

static class CorrectImageLocal
{
    static int Main(string[] args)
    {
        try
        {
            if (args.Length != 1 || !double.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                throw new Exception("usage: correct_image_LOCAL.exe NUMBER");
            JObject json = JObject.Parse(File.ReadAllText("./data/local_calib.json"));
            int dst_w = (int)json["image_dst_w"];
            int dst_h = (int)json["image_dst_h"];
            var pts = Regex.Matches((string)json["data0"], @"\[([-0-9.eE+]+),([-0-9.eE+]+)\]").Cast<Match>()
                .Select(m => new PointF(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture),
                                        float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture))).ToList();
            if (pts.Count == 0)
                throw new Exception("no fitted points in data0");
            RectangleF box = RectangleF.FromLTRB(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Max(p => p.X), pts.Max(p => p.Y));
            using (Bitmap src = new Bitmap("./data/local_src.png"))
            using (Bitmap dst = new Bitmap(dst_w, dst_h, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(dst))
                {
                    g.InterpolationMode = InterpolationMode.Bilinear;
                    g.PixelOffsetMode = PixelOffsetMode.Half;
                    g.DrawImage(src, new Rectangle(0, 0, dst_w, dst_h), box, GraphicsUnit.Pixel);
                }
                dst.Save("./data/local_dst.png", ImageFormat.Png);
            }
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("correct_image_LOCAL: " + ex.Message);
            return 1;
        }
    }
}
