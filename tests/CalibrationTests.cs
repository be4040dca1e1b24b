using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FirstCorrect_GUI.Tests
{
    // Generate and Corrected image through the calibration tools' stand-ins, DataManager as a caller
    // uses it, and the G-code rules.
    [Collection("machine")]
    public class CalibrationTests
    {
        readonly Machine m;

        public CalibrationTests(Machine machine)
        {
            m = machine;
            File.Delete("data/local_calib.json");
            File.Delete("data/data.one_calib");
        }

        void generate_from(Window w, Bitmap src)
        {
            using (src)
                src.Save("data/src.png");
            w.act("generate");
        }

        [Fact]
        public void generate_previews_and_writes_the_calibration()
        {
            using (var w = new Window())
            {
                // Under a culture with a decimal comma and a dot between hours and minutes.
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fi-FI");
                try { generate_from(w, Machine.grid()); }
                finally { CultureInfo.DefaultThreadCurrentCulture = null; }
                Assert.Equal(new[] { "max_EP=0,00", "Generate OK!" }, w.log().Where((l, i) => i % 2 == 1).Skip(1));
                using (var preview = new Bitmap(w.picture()))
                {
                    Assert.Equal(Color.Red.ToArgb(), preview.GetPixel(185, 150).ToArgb());
                    Assert.Equal(Color.Green.ToArgb(), preview.GetPixel(240, 220).ToArgb());
                    Assert.Equal(Color.Black.ToArgb(), preview.GetPixel(530, 400).ToArgb());
                }
                JObject json = JObject.Parse(File.ReadAllText("data/local_calib.json"));
                Assert.Equal("UserCorrect", (string)json["calib_type"]);
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", (string)json["calib_time"]);
                Assert.Equal("FirstCorrect_GUI", (string)json["calib_software"]);
                Assert.Matches("^([0-9a-f]{2}:){5}[0-9a-f]{2}$", (string)json["mech_mac"]);
                Assert.Equal("device-stand-in1.0", (string)json["firm_version"]);
                Assert.Equal(2800, (int)json["image_dst_w"]);
                Assert.Equal(3.0, (double)json["thick0"]);
                Assert.StartsWith("[150.00,150.00][220.00,150.00]", (string)json["data0"]);
                Assert.EndsWith("[990.00,710.00]", (string)json["data0"]);
            }

            // A tool that prints more than a pipe holds still ends the step (cut off after 20 s).
            byte[] tool = File.ReadAllBytes("generate_one_calib.exe");
            try
            {
                File.WriteAllText("generate_one_calib.exe", "#!/bin/sh\ntimeout 20 head -c 100000 /dev/zero\n");
                one_calib("data/data.one_calib", 1);
                using (var w = new Window())
                {
                    generate_from(w, Machine.paper(240, 180));
                    Assert.Equal("Generate OK!", w.log().Last());
                }
            }
            finally
            {
                File.WriteAllBytes("generate_one_calib.exe", tool);
            }
        }

        [Fact]
        public void generate_rejects_displaced_marks_and_a_picture_without_grid()
        {
            using (var w = new Window())
            {
                var e = Assert.Throws<Exception>(() => generate_from(w, Machine.grid(25)));
                Assert.StartsWith("If a large calibration error occurs", e.Message);
                Assert.StartsWith("max_EP=3.", w.log().Last());
                Assert.False(File.Exists("data/local_calib.json"));

                e = Assert.Throws<Exception>(() => generate_from(w, Machine.paper()));
                Assert.StartsWith("An error occurs during calibration file generation.", e.Message);
                Assert.False(File.Exists("data/local_calib.json"));
            }
        }

        [Fact]
        public void corrected_image_measures_the_burned_rectangle()
        {
            using (var w = new Window())
            {
                generate_from(w, Machine.grid());
                using (var src = Machine.paper())
                {
                    using (var g = Graphics.FromImage(src))
                        g.DrawRectangle(new Pen(Color.Black, 6), 560, 400, 80, 80);
                    src.Save("data/local_src.png");
                }
                int mark = m.requests().Count;
                w.act("update_2nd");
                JObject json = JObject.Parse(File.ReadAllText("data/local_calib.json"));
                // The rectangle's centre 600,440 within the fitted box 150..990 x 150..710, scaled
                // to 2800 x 2000, lies 100, 35.7 from the centre.
                Assert.InRange((double)json["thick_deform_x"], 97, 103);
                Assert.InRange((double)json["thick_deform_y"], 32.7, 38.7);
                Assert.Equal(new Size(2800, 2000), w.picture().Size);
                Assert.Equal("GET 8080 /peripherals?type=LaserHead&action=goTo&x=0.0000&y=0.0000&waitTime=5000 0", m.since(mark).Last());

                File.Delete("data/local_src.png");
                Assert.Equal("Snapshot 2nd Fail!", Assert.Throws<Exception>(() => w.act("update_2nd")).Message);
                json = JObject.Parse(File.ReadAllText("data/local_calib.json"));
                Assert.Equal(0.0, (double)json["thick_deform_x"]);
            }
        }

        // A w x 4 .one_calib file: fit on a 40 px grid from (20, 30), map `offset` px to its right.
        static string one_calib(string name, float offset, int w = 5)
        {
            using (var bw = new BinaryWriter(File.Create(name)))
            {
                bw.Write(w);
                bw.Write(4);
                foreach (float d in new[] { offset, 0 })
                    for (int i = 0; i < w; i++)
                        for (int j = 0; j < 4; j++)
                        {
                            bw.Write(20 + 40 * i + d);
                            bw.Write(30 + 40f * j);
                        }
            }
            return name;
        }

        // A DataManager holding two 5 x 4 calibrations on a 240 x 180 picture of paper.
        static DataManager two_calibrations(float thick_a, float offset_a, float thick_b, float offset_b)
        {
            using (var bm = Machine.paper(240, 180))
                bm.Save("data/dm.png");
            var dm = new DataManager();
            dm.add_data(thick_a, one_calib("data/a.one_calib", offset_a), "data/dm.png");
            dm.add_data(thick_b, one_calib("data/b.one_calib", offset_b), "data/dm.png");
            return dm;
        }

        [Fact]
        public void data_manager_keeps_orders_saves_and_opens_calibrations()
        {
            var dm = two_calibrations(5.0f, 3, 3.0f, 1);
            Assert.Equal(new[] { "5.0mm", "3.0mm" }, dm.get_items());
            Assert.True(dm.move_up(1));
            Assert.False(dm.move_up(0));
            Assert.False(dm.move_down(1));
            Assert.Equal(new[] { "3.0mm", "5.0mm" }, dm.get_items());
            Assert.True(dm.move_down(0));
            Assert.True(dm.move_up(1));
            dm.remove_data(-1);
            Assert.Equal(new Size(240, 180), dm.get_src_image(1).Size);
            // A 6 x 4 file previews whole, but joins no list of 5 x 4 calibrations.
            float max_EP = -1;
            using (var paper = Machine.paper(280, 180))
                Assert.NotNull(dm.preview_one_calib(paper, one_calib("data/c.one_calib", 1, 6), ref max_EP));
            Assert.Equal(0.25f, max_EP);
            Assert.Throws<Exception>(() => dm.add_data(3.0f, "data/c.one_calib", "data/dm.png"));
            Assert.Equal(2, dm.get_items().Length);
            // EP circles round the inner point 60,70: map 1 px off the fit is green, 3 px yellow.
            Assert.Equal(Color.Green.ToArgb(), dm.get_preview(0).GetPixel(81, 70).ToArgb());

            File.Delete("data/multi.calib");
            dm.save_multi_calib("data/multi.calib");
            var opened = new DataManager();
            opened.open_multi_calib("data/multi.calib");
            Assert.Equal(dm.get_items(), opened.get_items());
            Assert.Equal(Color.Yellow.ToArgb(), opened.get_preview(1).GetPixel(83, 70).ToArgb());
            opened.remove_data(0);
            Assert.Equal(new[] { "5.0mm" }, opened.get_items());
            Assert.False(opened.has_3mm());
            Assert.Null(opened.get_3mm_fit());
        }

        [Fact]
        public void data_manager_writes_points_and_global_json_from_the_3mm_entry()
        {
            var dm = two_calibrations(2.0f, 1, 3.05f, 2);
            Assert.True(dm.has_3mm());
            Assert.Equal(new PointF(180, 150), dm.get_3mm_fit()[4, 3]);

            dm.save_points_json("data/points.json");
            JObject points = JObject.Parse(File.ReadAllText("data/points.json"));
            Assert.Equal("first", (string)points["type"]);
            Assert.Equal(4, ((JArray)points["points"]).Count);
            Assert.Equal(5, ((JArray)points["points"][0]).Count);
            Assert.Equal(180.0, (double)points["points"][3][4]["x"]);
            Assert.Equal(150.0, (double)points["points"][3][4]["y"]);

            var json = new JObject();
            Assert.True(dm.write_local_calib_json(ref json));
            Assert.Equal(2, (int)json["thick_num"]);
            json = new JObject();
            Assert.True(dm.write_global_calib_json(ref json));
            Assert.Equal(2, (int)json["thick_num"]);
            Assert.Equal(2000, (int)json["image_dst_w"]);
            Assert.Equal(51, (int)json["grid_num_w"]);
            Assert.Equal(2.0, (double)json["thick0"]);
            Assert.Equal(3.05, (double)json["thick1"], 3);
            Assert.StartsWith("[20.00,30.00][60.00,30.00]", (string)json["data1"]);
        }

        [Fact]
        public void a_missing_one_calib_file_gives_no_preview_and_no_item()
        {
            float max_EP = -1;
            Bitmap preview = new Bitmap(1, 1);
            var dm = new DataManager();
            using (var bm = Machine.paper(240, 180))
                bm.Save("data/dm.png");
            var boxes = Machine.run(() =>
            {
                preview = dm.preview_one_calib(Machine.paper(), "data/none.one_calib", ref max_EP);
                dm.add_data(3.0f, "data/none.one_calib", "data/dm.png");
            });
            Assert.Null(preview);
            Assert.Equal(-1, max_EP);
            Assert.Empty(dm.get_items());
            Assert.Equal(2, boxes.Count);
        }

        // Runs `make` under a culture that writes a comma as the decimal separator.
        static string in_german(Func<string> make)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { return make(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void map_gcode_leaves_the_seed_out_of_the_grid_and_draws_it_as_a_circle()
        {
            var pt = new PointF[2, 3];
            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 3; x++)
                    pt[y, x] = new PointF(10 + 10 * x, 20 + 10 * y);
            string[] lines = in_german(() => AutoCorrect.GenGcode.generate_map_gcode("18.0", "18000", "1000", pt, new Point(20, 30))).Split('\n');
            string[] strokes = lines.Where(l => l.StartsWith("G1 X") && l.EndsWith(" S1000") && !l.Contains("Y")).ToArray();
            Assert.Equal(new[] { "G1 X10.5000 S1000", "G1 X20.5000 S1000", "G1 X30.5000 S1000", "G1 X10.5000 S1000", "G1 X30.5000 S1000" }, strokes);
            int seed = Array.IndexOf(lines, "G0 X20 Y30 F15000");
            Assert.True(seed > Array.LastIndexOf(lines, "G1 X30.5000 S1000"));
            Assert.Equal("G1 X20.5000 Y30.0000 F18000 S1000", lines[seed + 1]);
            var circle = lines.Where(l => l.EndsWith(" F18000 S1000")).Select(l => l.Split(' '))
                .Select(p => new PointF(float.Parse(p[1].Substring(1)), float.Parse(p[2].Substring(1)))).ToArray();
            Assert.True(circle.Length > 60);
            Assert.All(circle, p => Assert.InRange(Math.Sqrt((p.X - 20) * (p.X - 20) + (p.Y - 30) * (p.Y - 30)), 0.499, 0.501));
            Assert.Equal("M6 P1", lines[lines.Length - 2]);

            // A seed in the first column: the row's first mark still moves to the row's Y.
            lines = AutoCorrect.GenGcode.generate_map_gcode("18.0", "18000", "1000", pt, new Point(10, 30)).Split('\n');
            Assert.Equal("G1 X19.5000 Y30.0000 S0", lines[Array.IndexOf(lines, "G1 X30.5000 S1000") + 1]);
        }

        [Fact]
        public void path_gcode_clamps_to_the_bed()
        {
            var path = new[] { new[] { new PointF(-5, 350), new PointF(600, 0.5f), new PointF(250, 150) } };
            string gcode = in_german(() => AutoCorrect.GenGcode.generate_gcode(path, "61", "10000", "500"));
            Assert.Contains("\nG0 X1.000 Y299.000\nG1 X499.000 Y1.000\nG1 X250.000 Y150.000\n", gcode);
        }
    }
}
