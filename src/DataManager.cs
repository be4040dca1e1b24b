/*
 * Holds an ordered list of calibration items, each a thickness with a measured point grid (map), a
 * fitted grid (fit) and a source image. It moves that list between the UI, binary files and JSON.
 * Items come from single-calibration files read by read_one_calib and can be removed or reordered,
 * and the whole list is saved to or restored from one binary file. map_w and map_h hold the grid
 * size that every listed item shares: add_data and open_multi_calib set them, and the save methods
 * read them. Previews draw both grids on an image and colour interior nodes by generate_EP's error
 * ratio, while UNIBitmap exposes a locked bitmap's pixels as bytes for the saved file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace FirstCorrect_GUI
{
    /// <summary>
    /// One calibration item. Because it is a struct, m_data[i] yields a copy, but map, fit and bm
    /// are references shared with that copy. Both grids are indexed [x, y].
    /// </summary>
    struct OneCalib
    {
        public float thick;
        public PointF[,] map;
        public PointF[,] fit;
        public Bitmap bm;

        /// <summary>
        /// Flattens fit row by row, y outer and x inner, into bracketed pairs with two decimals and
        /// no separator: (1.234, 5.6) followed by (2, 3) gives [1.23,5.60][2.00,3.00].
        /// </summary>
        public string get_fit_str()
        {
            string str = "";
            int w = fit.GetLength(0);
            int h = fit.GetLength(1);
            for(int y=0; y<h; y++)
            {
                for(int x=0; x<w; x++)
                {
                    str += string.Format(CultureInfo.InvariantCulture, "[{0:0.00},{1:0.00}]", fit[x, y].X, fit[x, y].Y);
                }
            }
            return str;
        }
    }
    /// <summary>
    /// Locks the whole bitmap as 32-bit ARGB and copies its pixels into data, taking each row as
    /// w*4 bytes. The bitmap stays locked, and edits made in data reach it only when Dispose copies
    /// them back and unlocks.
    /// </summary>
    class UNIBitmap : IDisposable
    {
        public UNIBitmap(Bitmap bitmap)
        {
            bm = bitmap;
            w = bm.Width;
            h = bm.Height;
            data = new byte[w * h * 4];
            bd = bm.LockBits(new Rectangle(0, 0, w, h),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            ptr = bd.Scan0;
            Marshal.Copy(ptr, data, 0, w * h * 4);
            Marshal.Copy(data, 0, ptr, w * h * 4);
        }
        /// <summary>
        /// Writes data back before unlocking. The Bitmap itself is not disposed and stays owned by
        /// the caller.
        /// </summary>
        public void Dispose()
        {
            Marshal.Copy(data, 0, ptr, w * h * 4);
            bm.UnlockBits(bd);
        }
        /// <summary>
        /// Bytes are stored B, G, R, A per pixel; for w = 10, pixel (2, 1) starts at (1*10+2)*4 =
        /// 48.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            int k = (y * w + x) * 4;
            data[k + 3] = color.A;
            data[k + 2] = color.R;
            data[k + 1] = color.G;
            data[k] = color.B;
        }
        public int w;
        public int h;
        public byte[] data;
        public IntPtr get_ptr()
        {
            return ptr;
        }
        Bitmap bm;
        BitmapData bd;
        IntPtr ptr;
    }
    class DataManager
    {
        /// <summary>
        /// Reads the grid file, checks its size against the list, copies the image and appends one
        /// item at the end.
        /// </summary>
        public void add_data(float thick, string one_calib_file, string src_png)
        {
            OneCalib oc = new OneCalib();
            oc.thick = thick;
            // A file that cannot be read adds nothing; read_one_calib has already shown why.
            if (!read_one_calib(one_calib_file, ref oc.map, ref oc.fit))
                return;
            // All listed items share one grid size, map_w x map_h, which saving writes once: the
            // first item sets it, and an item of another size is refused.
            if (m_data.Count == 0)
            {
                map_w = oc.map.GetLength(0);
                map_h = oc.map.GetLength(1);
            }
            else if (oc.map.GetLength(0) != map_w || oc.map.GetLength(1) != map_h)
            {
                throw new Exception("The grid of " + one_calib_file + " differs from the listed calibrations!");
            }
            // Copying the file-loaded bitmap and then disposing it means the item holds no open
            // handle on src_png.
            Bitmap bm = new Bitmap(src_png);
            oc.bm = new Bitmap(bm);
            bm.Dispose();
            m_data.Add(oc);
        }
        /// <summary>
        /// A negative index is ignored; an index at or past the end throws from RemoveAt.
        /// </summary>
        public void remove_data(int index)
        {
            if (index >= 0)
                m_data.RemoveAt(index);
        }
        /// <summary>
        /// Swaps the item with the one before it. For index 0 or below it returns false and leaves
        /// the list as it was.
        /// </summary>
        public bool move_up(int index)
        {
            if (index - 1 >= 0)
            {
                var t = m_data[index - 1];
                m_data[index - 1] = m_data[index];
                m_data[index] = t;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Swaps the item with the one after it; returns false for the last item or a negative
        /// index.
        /// </summary>
        public bool move_down(int index)
        {
            if (index < 0 || index + 1 >= m_data.Count)
                return false;
            var t = m_data[index + 1];
            m_data[index + 1] = m_data[index];
            m_data[index] = t;
            return true;
        }
        /// <summary>
        /// Returns a new Bitmap that the caller owns and may dispose without touching the stored
        /// image.
        /// </summary>
        public Bitmap get_src_image(int index)
        {
            return new Bitmap(m_data[index].bm);
        }
        /// <summary>
        /// Draws over a copy of the stored image, so the stored image itself stays unchanged.
        /// </summary>
        public Bitmap get_preview(int index)
        {
            return generate_preview(m_data[index].bm,
                                    m_data[index].map,
                                    m_data[index].fit);
        }
        /// <summary>
        /// The layout opens with item count, map_w and map_h as Int32. Each item then holds its
        /// thickness as a float, map and fit as map_w*map_h X,Y float pairs (x outer, y inner), and
        /// the image as Int32 width and height followed by width*height*4 BGRA bytes. A 15x11 grid
        /// costs 1320 bytes per array. Errors are shown in a message box and not rethrown, so the
        /// file keeps whatever was written before the failure.
        /// </summary>
        public void save_multi_calib(string filename)
        {
            try
            {
                using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
                {
                    using (BinaryWriter bw = new BinaryWriter(fs))
                    {
                        int item_count = m_data.Count;
                        bw.Write(item_count);
                        bw.Write(map_w);
                        bw.Write(map_h);
                        for (int i = 0; i < item_count; i++)
                        {
                            bw.Write(m_data[i].thick);
                            var map = m_data[i].map;
                            for (int x = 0; x < map_w; x++)
                            {
                                for (int y = 0; y < map_h; y++)
                                {
                                    bw.Write(map[x, y].X);
                                    bw.Write(map[x, y].Y);
                                }
                            }
                            var fit = m_data[i].fit;
                            for (int x = 0; x < map_w; x++)
                            {
                                for (int y = 0; y < map_h; y++)
                                {
                                    bw.Write(fit[x, y].X);
                                    bw.Write(fit[x, y].Y);
                                }
                            }
                            // UNIBitmap keeps each stored image locked only while its bytes are
                            // copied out; the using block unlocks it.
                            using (UNIBitmap bm = new UNIBitmap(m_data[i].bm))
                            {
                                bw.Write(bm.w);
                                bw.Write(bm.h);
                                bw.Write(bm.data, 0, bm.data.Length);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Mirrors save_multi_calib field for field, so any change to one layout must also be made
        /// in the other. The list is cleared first. A failed read therefore leaves it empty or
        /// holding only the items read before the error, which is shown and not rethrown.
        /// </summary>
        public void open_multi_calib(string filename)
        {
            try
            {
                m_data.Clear();
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        int item_count = br.ReadInt32();
                        int w = br.ReadInt32();
                        int h = br.ReadInt32();
                        map_w = w;
                        map_h = h;
                        for (int i = 0; i < item_count; i++)
                        {
                            OneCalib oc = new OneCalib();
                            oc.thick = br.ReadSingle();
                            oc.map = new PointF[w, h];
                            for (int x = 0; x < w; x++)
                            {
                                for (int y = 0; y < h; y++)
                                {
                                    oc.map[x, y].X = br.ReadSingle();
                                    oc.map[x, y].Y = br.ReadSingle();
                                }
                            }
                            oc.fit = new PointF[w, h];
                            for (int x = 0; x < w; x++)
                            {
                                for (int y = 0; y < h; y++)
                                {
                                    oc.fit[x, y].X = br.ReadSingle();
                                    oc.fit[x, y].Y = br.ReadSingle();
                                }
                            }
                            int bw = br.ReadInt32();
                            int bh = br.ReadInt32();
                            // A new Bitmap(w, h) is 32-bit ARGB, the same layout UNIBitmap locks,
                            // so the stored BGRA bytes land as saved once Dispose copies them into
                            // the bitmap.
                            oc.bm = new Bitmap(bw, bh);
                            var bm = new UNIBitmap(oc.bm);
                            br.Read(bm.data, 0, bm.data.Length);
                            bm.Dispose();
                            m_data.Add(oc);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Labels follow list order with one decimal and an mm suffix, using the current culture:
        /// thickness 3 becomes 3.0mm.
        /// </summary>
        public string[] get_items()
        {
            Queue<string> items = new Queue<string>();
            for (int i = 0; i < m_data.Count; i++)
                items.Enqueue($"{m_data[i].thick:0.0}mm");
            return items.ToArray();
        }
        /// <summary>
        /// Reads a grid file without adding it to the list. On success it sets max_EP and returns
        /// an image drawn over a copy of bk. On failure it returns null and leaves max_EP
        /// unchanged, since read_one_calib has already shown the error.
        /// </summary>
        public Bitmap preview_one_calib(Bitmap bk, string one_calib_file, ref float max_EP)
        {
            PointF[,] map = null, fit = null;
            if (read_one_calib(one_calib_file, ref map, ref fit))
            {
                max_EP = get_max_EP(map, fit);
                return generate_preview(bk, map, fit);
            }
            return null;
        }
        /// <summary>
        /// Any thickness within 0.1 of 3 counts, so 2.95 matches and 3.2 does not.
        /// </summary>
        public bool has_3mm()
        {
            const float e = 0.1f;
            for (int i = 0; i < m_data.Count; i++)
                if (Math.Abs(m_data[i].thick - 3) < e)
                    return true;
            return false;
        }
        /// <summary>
        /// Returns the fit of the first item within 0.1 of 3 as the stored array itself, not a
        /// copy; returns null when no item matches.
        /// </summary>
        public PointF[,] get_3mm_fit()
        {
            const float e = 0.1f;
            for (int i = 0; i < m_data.Count; i++)
                if (Math.Abs(m_data[i].thick - 3) < e)
                    return m_data[i].fit;
            return null;
        }
        /// <summary>
        /// The keys before thick_num are fixed constants. After them come thick_num and one thickN
        /// and one dataN per item, numbered in list order, with dataN holding get_fit_str's text.
        /// JObject.Add throws if json already has any of these names. The method always returns
        /// true.
        /// </summary>
        public bool write_global_calib_json(ref JObject json)
        {
            // 캘리브레이션 전역 파라미터 파일 .json
            // original
            json.Add(new JProperty("image_src_w", 4656));
            json.Add(new JProperty("image_src_h", 3496));
            // dst
            json.Add(new JProperty("image_dst_w", 2000));
            json.Add(new JProperty("image_dst_h", 1200));
            // grid
            json.Add(new JProperty("grid_num_w", 51));
            json.Add(new JProperty("grid_num_h", 31));
            // thick
            json.Add(new JProperty("thick_num", m_data.Count));
            for (int i = 0; i < m_data.Count; i++)
            {
                string key = $"thick{i}";
                float value = m_data[i].thick;
                json.Add(new JProperty(key, value));
            }
            for (int i = 0; i < m_data.Count; i++)
            {
                string key = $"data{i}";
                string value = m_data[i].get_fit_str();
                json.Add(new JProperty(key, value));
            }
            return true;
        }
        /// <summary>
        /// Same keys and order as write_global_calib_json; only the fixed image and grid constants
        /// differ.
        /// </summary>
        public bool write_local_calib_json(ref JObject json)
        {
            // 캘리브레이션 로컬 파라미터 파일 calib_param.json
            // original
            json.Add(new JProperty("image_src_w", 4656));
            json.Add(new JProperty("image_src_h", 3496));
            // dst
            json.Add(new JProperty("image_dst_w", 2800));
            json.Add(new JProperty("image_dst_h", 2000));
            // grid
            json.Add(new JProperty("grid_num_w", 15));
            json.Add(new JProperty("grid_num_h", 11));
            // thick
            json.Add(new JProperty("thick_num", m_data.Count));
            for (int i = 0; i < m_data.Count; i++)
            {
                string key = $"thick{i}";
                float value = m_data[i].thick;
                json.Add(new JProperty(key, value));
            }
            for (int i = 0; i < m_data.Count; i++)
            {
                string key = $"data{i}";
                string value = m_data[i].get_fit_str();
                json.Add(new JProperty(key, value));
            }
            return true;
        }
        /// <summary>
        /// Needs an item within 0.1 of 3, because fit comes from get_3mm_fit, and reads that grid
        /// using the shared map_w by map_h. points is an array of map_h rows, each holding map_w
        /// {x, y} objects, so a 15x11 grid gives 11 rows of 15.
        /// </summary>
        public bool save_points_json(string filename)
        {
            // 보정 좌표 json 저장
            JObject json = new JObject();                                       // 전체 JSON 파일
            json.Add(new JProperty("type", "first"));     // 타입 = "first"
            json.Add(new JProperty("focus", 3));          // 포커스 = 3mm
            json.Add(new JProperty("focusOffset", 0));    // 포커스 보정 = 0
            json.Add(new JProperty("offsetX", 0));        // X 오프셋 = 0
            json.Add(new JProperty("offsetY", 0));        // Y 오프셋 = 0
            var fit = get_3mm_fit();
            JArray row_array_total = new JArray();
            {
                for (int y = 0; y < map_h; y++)
                {
                    JArray col_array = new JArray();
                    for (int x = 0; x < map_w; x++)
                    {
                        JObject temp = new JObject();
                        temp.Add(new JProperty("x", fit[x, y].X));
                        temp.Add(new JProperty("y", fit[x, y].Y));
                        col_array.Add(temp);
                    }
                    row_array_total.Add(col_array);
                }
            }
            json.Add(new JProperty("points", row_array_total));
            File.WriteAllText(filename, json.ToString());
            return true;
        }
        /// <summary>
        /// Sizes the arrays from the file header; the shared map_w and map_h are left as they are.
        /// </summary>
        bool read_one_calib(string filename, ref PointF[,] map, ref PointF[,] fit)
        {
            // The file holds Int32 width and height, then map and fit as width*height X,Y float
            // pairs, x outer and y inner, with no thickness or image. Any read error is shown in a
            // message box and yields false.
            try
            {
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        int map_w = br.ReadInt32();
                        int map_h = br.ReadInt32();
                        map = new PointF[map_w, map_h];
                        for (int x = 0; x < map_w; x++)
                        {
                            for (int y = 0; y < map_h; y++)
                            {
                                map[x, y].X = br.ReadSingle();
                                map[x, y].Y = br.ReadSingle();
                            }
                        }
                        fit = new PointF[map_w, map_h];
                        for (int x = 0; x < map_w; x++)
                        {
                            for (int y = 0; y < map_h; y++)
                            {
                                fit[x, y].X = br.ReadSingle();
                                fit[x, y].Y = br.ReadSingle();
                            }
                        }
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Euclidean distance: (0, 0) to (3, 4) gives 5.
        /// </summary>
        float dist(ref PointF pt1, ref PointF pt2)
        {
            float dx = pt1.X - pt2.X;
            float dy = pt1.Y - pt2.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
        /// <summary>
        /// Draws on a copy of bk: map cells in blue, fit cells in red, a 40-pixel circle on each
        /// interior map node coloured by its error ratio, and a thick black 80x60 box at the middle
        /// map node, such as map[7, 5] for a 15x11 grid. Cell edges shared by neighbouring cells
        /// are drawn twice, and border nodes get no circle.
        /// </summary>
        Bitmap generate_preview(Bitmap bk, PointF[,] map, PointF[,] fit)
        {
            // The grid's own size, so a file previewed before it is listed draws whole.
            int map_w = map.GetLength(0), map_h = map.GetLength(1);
            var EPs = generate_EP(map, fit);
            Bitmap bm = new Bitmap(bk);
            var gp = Graphics.FromImage(bm);
            gp.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Pen pen = new Pen(Color.Blue, 2);
            for (int x = 0; x < map_w - 1; x++)
            {
                for (int y = 0; y < map_h - 1; y++)
                {
                    PointF lt = map[x, y];
                    PointF lb = map[x, y + 1];
                    PointF rt = map[x + 1, y];
                    PointF rb = map[x + 1, y + 1];
                    gp.DrawLine(pen, lt, lb);
                    gp.DrawLine(pen, lt, rt);
                    gp.DrawLine(pen, lb, rb);
                    gp.DrawLine(pen, rt, rb);
                }
            }
            pen.Color = Color.Red;
            for (int x = 0; x < map_w - 1; x++)
            {
                for (int y = 0; y < map_h - 1; y++)
                {
                    PointF lt = fit[x, y];
                    PointF lb = fit[x, y + 1];
                    PointF rt = fit[x + 1, y];
                    PointF rb = fit[x + 1, y + 1];
                    gp.DrawLine(pen, lt, lb);
                    gp.DrawLine(pen, lt, rt);
                    gp.DrawLine(pen, lb, rb);
                    gp.DrawLine(pen, rt, rb);
                }
            }
            pen.Width = 4;
            for (int x = 1; x < map_w - 1; x++)
            {
                for (int y = 1; y < map_h - 1; y++)
                {
                    // Ratios below 0.5 are green, from 0.5 up to 1 yellow, and 1 and above red.
                    if (EPs[x, y] < 0.5f)
                        pen.Color = Color.Green;
                    else if (EPs[x, y] < 1.0f)
                        pen.Color = Color.Yellow;
                    else
                        pen.Color = Color.Red;
                    PointF pt = map[x, y];
                    gp.DrawEllipse(pen, pt.X - 20, pt.Y - 20, 40, 40);
                }
            }
            PointF center = map[map_w / 2, map_h / 2];
            pen.Color = Color.Black;
            pen.Width = 10;
            gp.DrawRectangle(pen, center.X - 40, center.Y - 30, 80, 60);
            pen.Dispose();
            gp.Dispose();
            return bm;
        }
        /// <summary>
        /// Computes an error ratio for each interior node: ten times the distance between its map
        /// and fit points, divided by the mean distance from that fit point to its four fit
        /// neighbours. With neighbours 100 apart, an offset of 3 gives 0.3 (green in the preview)
        /// and an offset of 7 gives 0.7 (yellow). Border entries stay 0.
        /// </summary>
        float[,] generate_EP(PointF[,] map, PointF[,] fit)
        {
            int map_w = map.GetLength(0), map_h = map.GetLength(1);
            float[,] EPs = new float[map_w, map_h];
            for (int x = 1; x < map_w - 1; x++)
            {
                for (int y = 1; y < map_h - 1; y++)
                {
                    float dl = dist(ref fit[x, y], ref fit[x - 1, y]);
                    float dr = dist(ref fit[x, y], ref fit[x + 1, y]);
                    float db = dist(ref fit[x, y], ref fit[x, y + 1]);
                    float dt = dist(ref fit[x, y], ref fit[x, y - 1]);
                    float mean = (dl + dr + db + dt) / 4.0f;
                    EPs[x, y] = 10 * dist(ref map[x, y], ref fit[x, y]) / mean;
                }
            }
            return EPs;
        }
        /// <summary>
        /// The border zeros take part in the maximum, so a grid with fewer than 3 nodes in either
        /// direction yields 0.
        /// </summary>
        float get_max_EP(PointF[,] map, PointF[,] fit)
        {
            var EPs = generate_EP(map, fit);
            float max = -999999;
            foreach (float val in EPs)
                max = Math.Max(max, val);
            return max;
        }
        /// <summary>
        /// Shared grid size, 15x11 until the first add_data or open_multi_calib replaces it.
        /// save_multi_calib and save_points_json index every item with it.
        /// </summary>
        int map_w = 15;
        int map_h = 11;
        /// <summary>
        /// List order is the display order and also the index used by the JSON keys and the saved
        /// file.
        /// </summary>
        List<OneCalib> m_data = new List<OneCalib>();
    }
}
