/*
 * Test helpers: the device stand-in started on loopback for the whole run, the main window run on
 * its own thread as Program runs it, the Form's private actions called on a worker thread as
 * button_click_thread calls them, and every box that a job opens closed (or answered).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;
using WinForm = System.Windows.Forms.Form;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FirstCorrect_GUI.Tests
{
    public sealed class Machine : IDisposable
    {
        public static readonly string dir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string folder = Path.Combine(dir, "machine");
        readonly Process device;
        readonly List<string> lines = new List<string>();

        public Machine()
        {
            // Mono's settings provider reads the config file of the entry assembly, which a test
            // run has none of, so the ip setting is pointed at loopback here.
            Properties.Settings.Default["ip"] = "127.0.0.1";
            Environment.CurrentDirectory = dir;
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            var psi = new ProcessStartInfo(Path.Combine(dir, "device.exe"), "127.0.0.1 \"" + folder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            device = new Process { StartInfo = psi };
            device.OutputDataReceived += (s, e) => { lock (lines) if (e.Data != null) lines.Add(e.Data); };
            device.Start();
            device.BeginOutputReadLine();
            Assert.True(wait(() => requests().Any(l => l.StartsWith("listening"))), "device stand-in did not start");
        }

        public List<string> requests()
        {
            lock (lines) return lines.ToList();
        }

        // The requests that reached the machine after the first `mark` lines of its log.
        public List<string> since(int mark)
        {
            Thread.Sleep(200);
            return requests().Skip(mark).ToList();
        }

        public string file(string name) => Path.Combine(folder, name);

        public static bool wait(Func<bool> ok, int ms = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (!ok())
            {
                if (sw.ElapsedMilliseconds > ms)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            device.Kill();
        }

        // Runs `job` on a worker thread; each box that opens meanwhile goes to `answer`, or is
        // closed. Returns the boxes seen; the job's exception is rethrown.
        public static List<WinForm> run(Action job, WinForm main = null, Action<WinForm> answer = null)
        {
            Exception error = null;
            var worker = new Thread(() =>
            {
                try { job(); }
                catch (TargetInvocationException e) { error = e.InnerException; }
                catch (Exception e) { error = e; }
            });
            worker.Start();
            var boxes = new List<WinForm>();
            while (!worker.Join(100))
            {
                WinForm[] open;
                try { open = System.Windows.Forms.Application.OpenForms.Cast<WinForm>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                foreach (WinForm box in open.Where(f => f != main && f.Visible && !boxes.Contains(f)))
                {
                    boxes.Add(box);
                    if (answer != null)
                        answer(box);
                    else
                        box.BeginInvoke(new Action(box.Close));
                }
            }
            if (error != null)
                throw error;
            return boxes;
        }

        public static Bitmap paper(int w = 1200, int h = 900)
        {
            var bm = new Bitmap(w, h);
            using (var g = Graphics.FromImage(bm))
                g.Clear(Color.White);
            return bm;
        }

        // A 13 x 9 grid of round dark marks, 70 px apart, the first at 150,150; `shift` moves the
        // mark in column 6, row 4 to the right.
        public static Bitmap grid(int shift = 0)
        {
            var bm = paper();
            using (var g = Graphics.FromImage(bm))
                for (int j = 0; j < 9; j++)
                    for (int i = 0; i < 13; i++)
                    {
                        int x = 150 + i * 70 + (i == 6 && j == 4 ? shift : 0), y = 150 + j * 70;
                        g.FillEllipse(Brushes.Black, x - 8, y - 8, 17, 17);
                    }
            return bm;
        }
    }

    [CollectionDefinition("machine")]
    public class MachineCollection : ICollectionFixture<Machine> { }

    // The main window, built and run on its own thread.
    public sealed class Window : IDisposable
    {
        public Form form;
        readonly Thread ui;

        public Window()
        {
            var ready = new ManualResetEvent(false);
            ui = new Thread(() =>
            {
                form = new Form();
                form.Shown += (s, e) => ready.Set();
                System.Windows.Forms.Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ready.WaitOne(20000), "window did not show");
        }

        public T get<T>(string field) where T : class =>
            (T)typeof(Form).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        public T on_ui<T>(Func<T> f) => (T)form.Invoke(f);

        public void click(string button) =>
            form.Invoke(new Action(get<System.Windows.Forms.Button>(button).PerformClick));

        // Calls a private action of the Form as button_click_thread does.
        public List<WinForm> act(string action, Action<WinForm> answer = null) =>
            Machine.run(() => typeof(Form).GetMethod(action, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null),
                form, answer);

        public string[] log() =>
            on_ui(() => get<System.Windows.Forms.ListBox>("listBox").Items.Cast<object>().Select(o => o.ToString()).ToArray());

        public Image picture() => on_ui(() => get<System.Windows.Forms.PictureBox>("pictureBox").BackgroundImage);

        public void Dispose()
        {
            form.BeginInvoke(new Action(form.Close));
            ui.Join(10000);
        }
    }
}
