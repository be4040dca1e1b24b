using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FirstCorrect_GUI.Tests
{
    // The jobs that drive the machine, each as its button runs it, against the device stand-in.
    [Collection("machine")]
    public class JobTests
    {
        readonly Machine m;

        public JobTests(Machine machine)
        {
            m = machine;
            using (var bm = Machine.paper(400, 300))
                bm.Save(m.file("snap0.png"));
            using (var bm = Machine.paper(600, 450))
                bm.Save(m.file("snap1.png"));
        }

        [Fact]
        public void connect_shows_the_overview_picture()
        {
            using (var w = new Window())
            {
                int mark = m.requests().Count;
                w.act("connect");
                Assert.Equal(new Size(400, 300), w.picture().Size);
                Assert.Equal("Connect OK!", w.log().Last());
                Assert.Equal(new[] { "GET 8080 /peripherals?type=FillLight&action=setBri&value=255 0", "GET 8329 /snap?stream=0&mode=origin 0" },
                    m.since(mark));
            }
        }

        [Fact]
        public void process_sends_the_grid_then_door_and_start_button()
        {
            using (var w = new Window())
            {
                int mark = m.requests().Count;
                w.act("process");
                var reqs = m.since(mark);
                Assert.StartsWith("POST 8080 /cnc/data?action=upload ", reqs[0]);
                Assert.Equal("GET 8080 /debug?action=M_code_from_mcu&cmd=M52B0&dest=34 0", reqs[1]);
                Assert.Equal("GET 8080 /debug?action=M_code_from_mcu&cmd=M53A0&dest=34 0", reqs[2]);
                string job = File.ReadAllText(m.file("job.gcode"));
                Assert.Equal(13 * 9 - 1, job.Split('\n').Count(l => l.StartsWith("G1 X") && l.EndsWith(" S1000") && !l.Contains("Y")));
                Assert.Contains("G0 X300 Y150 F15000\n", job);
                Assert.Equal("Process Start!", w.log().Last());

                // Two clicks in a row: the second job waits until the first has ended.
                w.click("button_process");
                Assert.True(Machine.wait(() => w.log().Count(l => l == "Processing ...") == 2));
                w.click("button_snapshot");
                Assert.True(Machine.wait(() => w.log().Contains("Snapshot OK!") && w.log().Count(l => l == "Process Start!") == 2, 20000));
                string[] log = w.log();
                Assert.True(Array.LastIndexOf(log, "Process Start!") < Array.LastIndexOf(log, "Snapshot ..."));
            }
        }

        [Fact]
        public void snapshot_sets_exposure_and_saves_the_close_picture()
        {
            using (var w = new Window())
            {
                int mark = m.requests().Count;
                // Under a culture with a decimal comma, the head's moves still use a point.
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
                try { w.act("snapshot"); }
                finally { CultureInfo.DefaultThreadCurrentCulture = null; }
                Assert.Equal(new[]
                {
                    "GET 8329 /camera?stream=1&exp=100 0",
                    "GET 8080 /simulate_open_door 0",
                    "GET 8080 /simulate_close_door 0",
                    "GET 8080 /peripherals?type=FillLight&action=setBri&value=255 0",
                    "GET 8080 /peripherals?type=LaserHead&action=goTo&x=175.0000&y=130.0000&waitTime=5000 0",
                    "GET 8329 /snap?stream=1&mode=origin 0",
                    "GET 8080 /peripherals?type=LaserHead&action=goTo&x=0.0000&y=0.0000&waitTime=5000 0",
                }, m.since(mark));
                Assert.Equal(new Size(600, 450), w.picture().Size);
                using (var saved = new Bitmap("data/src.png"))
                    Assert.Equal(new Size(600, 450), saved.Size);
            }
        }

        [Fact]
        public void snapshot_stops_on_a_bad_exposure_before_any_request()
        {
            using (var w = new Window())
            {
                var box = w.get<TextBox>("textBox_exposure");
                int mark = m.requests().Count;
                w.on_ui(() => box.Text = "");
                Assert.Equal("The value entered is incorrect!", Assert.Throws<Exception>(() => w.act("snapshot")).Message);
                w.on_ui(() => box.Text = "1001");
                Assert.Equal("The value entered is too large or small!", Assert.Throws<Exception>(() => w.act("snapshot_2nd")).Message);
                Assert.DoesNotContain(m.since(mark), r => r.Contains("8329"));
            }
        }

        [Fact]
        public void process_2nd_burns_the_split_rectangle_when_the_slats_are_removed()
        {
            using (var w = new Window())
            {
                w.on_ui(() => w.get<TextBox>("textBox_S").Text = "321");
                int mark = m.requests().Count;
                w.act("process_2nd", box => box.Invoke(new Action(((Button)box.Controls["button_ok"]).PerformClick)));
                Assert.Equal(3, m.since(mark).Count);
                string job = File.ReadAllText(m.file("job.gcode"));
                Assert.Contains("M4 S321\nG0 X270.000 Y129.750\nG1 X270.000 Y125.000\nG1 X274.750 Y125.000\nG0 X275.250 Y125.000\n", job);
                Assert.Equal(4, job.Split('\n').Count(l => l.StartsWith("G0 X2")));
            }
        }

        [Fact]
        public void process_2nd_stops_when_the_slats_are_not_removed()
        {
            using (var w = new Window())
            {
                int mark = m.requests().Count;
                var e = Assert.Throws<Exception>(() =>
                    w.act("process_2nd", box => box.Invoke(new Action(((Button)box.Controls["button_cancle"]).PerformClick))));
                Assert.Equal("Slats not removed?", e.Message);
                Assert.Empty(m.since(mark));
            }
        }

        [Fact]
        public void snapshot_2nd_saves_the_close_picture_beside_the_first()
        {
            using (var w = new Window())
            {
                File.WriteAllText("data/keep.txt", "generate's output");
                w.act("snapshot_2nd");
                Assert.True(File.Exists("data/keep.txt"));
                using (var saved = new Bitmap("data/local_src.png"))
                    Assert.Equal(new Size(600, 450), saved.Size);
                Assert.Equal("Snapshot 2nd OK!", w.log().Last());
            }
        }

        [Fact]
        public void upload_sends_the_calibration_plain_and_zipped()
        {
            using (var w = new Window())
            {
                File.WriteAllText("data/local_calib.json", "{\"version\": 1}");
                w.act("upload");
                Assert.Equal("{\"version\": 1}", File.ReadAllText(m.file("local_calib.json")));
                using (var zip = ZipFile.OpenRead(m.file("local_calib_zip")))
                using (var r = new StreamReader(zip.Entries.Single(e => e.FullName == "local_calib.json").Open()))
                    Assert.Equal("{\"version\": 1}", r.ReadToEnd());
            }
        }

        [Fact]
        public void finish_homes_the_head_and_shows_the_completion_box()
        {
            using (var w = new Window())
            {
                int mark = m.requests().Count;
                var boxes = w.act("finish");
                Assert.Equal(new[] { "GET 8080 /cnc/cmd?cmd=$H 0" }, m.since(mark));
                Assert.Single(boxes);
            }
        }

        [Fact]
        public void reset_file_copies_the_factory_file_on_the_machine()
        {
            using (var w = new Window())
            {
                Directory.CreateDirectory(m.file("config/factory/video"));
                Directory.CreateDirectory(m.file("config/data/video"));
                File.WriteAllText(m.file("config/factory/video/local_calib.json"), "factory");
                Assert.Single(w.act("reset_file"));
                Assert.Equal("factory", File.ReadAllText(m.file("config/data/video/local_calib.json")));
                Assert.Equal("Reset fileok", w.log().Last());
            }
        }

        [Fact]
        public void upload_file_and_download_file_move_the_calibration()
        {
            using (var w = new Window())
            {
                File.WriteAllText("data/local_calib.json", "mine");
                w.act("upload_file");
                Assert.Equal("mine", File.ReadAllText(m.file("local_calib.json")));
                File.WriteAllText(m.file("local_calib.json"), "the machine's");
                w.act("download_file");
                Assert.Equal("the machine's", File.ReadAllText("data/src_local_calib.json"));
                Assert.Equal("mine", File.ReadAllText("data/local_calib.json"));
            }
        }

        [Fact]
        public void save_preview_writes_the_picture_box_image()
        {
            using (var w = new Window())
            {
                w.act("connect");
                File.Delete("data/picturebox.png");
                w.click("button_save_preview");
                using (var saved = new Bitmap("data/picturebox.png"))
                    Assert.Equal(new Size(400, 300), saved.Size);
            }
        }

        [Fact]
        public void laserbox_calls_no_button_uses()
        {
            Laserbox.set_ip("127.0.0.1");
            File.WriteAllText("data/job.nc", "G0 X1 Y1\n");
            int mark = m.requests().Count;
            Laserbox.start_process_file("data/job.nc");
            Assert.Equal("G0 X1 Y1\n", File.ReadAllText(m.file("job.gcode")));
            Assert.Equal(3, m.since(mark).Count);
            using (var bm = Laserbox.snapshot(3))
                Assert.Equal(new Size(400, 300), bm.Size);
            Assert.Equal("GET 8329 /snap?stream=0&mode=correction&thick=3.0 0", m.since(mark).Last());
            using (var bm = Laserbox.snapshot_cmd("127.0.0.1:8329/snap?stream=1&mode=origin"))
                Assert.Equal(new Size(600, 450), bm.Size);
            Assert.Equal("device-stand-in 1.0\n", Laserbox.common_cmd("127.0.0.1:8080/system?action=version"));
        }

        [Fact]
        public void a_reply_without_ok_fails_the_job()
        {
            var other = new HttpListener();
            other.Prefixes.Add("http://127.0.0.2:8080/");
            other.Start();
            new Thread(() =>
            {
                var ctx = other.GetContext();
                var body = Encoding.UTF8.GetBytes("busy");
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }).Start();
            using (var w = new Window())
            {
                Laserbox.set_ip("127.0.0.2");
                try
                {
                    Assert.Equal("Run gcode error! $H", Assert.Throws<Exception>(() => w.act("finish")).Message);
                }
                finally
                {
                    Laserbox.set_ip("127.0.0.1");
                    other.Close();
                }
            }
        }
    }
}
