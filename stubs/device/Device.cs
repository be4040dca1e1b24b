/*
 * Stand-in for the cutter's HTTP interface (ports 8080 and 8329), so that the calibration program
 * can be run and tested without a machine. No machine moves and no camera shoots: commands answer
 * "ok", an uploaded G-code job is kept as job.gcode, files go to and come from this stand-in's
 * folder, and camera N "sees" the picture snapN.png in that folder.
 * Usage: device.exe [address, default 127.0.0.1] [folder, default the working folder]
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace Device
{
    static class Program
    {
        const string version = "device-stand-in 1.0";
        static string folder;

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            folder = Path.GetFullPath(args.Length > 1 ? args[1] : ".");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://" + address + ":8080/");
            listener.Prefixes.Add("http://" + address + ":8329/");
            listener.Start();
            Console.WriteLine("listening on " + address + " ports 8080 and 8329, folder " + folder);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    handle(ctx);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                    reply(ctx, 500, Encoding.UTF8.GetBytes(ex.Message));
                }
            }
        }

        static void handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            int port = req.Url.Port;
            string path = req.Url.AbsolutePath;
            var q = req.QueryString;
            Console.WriteLine("{0} {1} {2} {3}", req.HttpMethod, port, req.Url.PathAndQuery, body.Length);

            if (port == 8329 && path == "/camera")
            {
                ok(ctx);
            }
            else if (port == 8329 && path == "/snap")
            {
                send_file(ctx, "snap" + q["stream"] + ".png");
            }
            else if (port != 8080)
            {
                reply(ctx, 404, new byte[0]);
            }
            else if (path == "/cnc/cmd" || path == "/peripherals" || path == "/simulate_open_door" || path == "/simulate_close_door"
                || (path == "/debug" && q["action"] == "M_code_from_mcu"))
            {
                ok(ctx);
            }
            else if (path == "/cnc/data" && req.HttpMethod == "POST" && q["action"] == "upload")
            {
                File.WriteAllBytes(inside("job.gcode"), body);
                ok(ctx);
            }
            else if (path == "/debug" && q["action"] == "systemHelper" && (q["cmd"] ?? "").StartsWith("cp "))
            {
                string[] parts = q["cmd"].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string src = inside(parts[1]);
                string dst = inside(parts[2]);
                if (!File.Exists(src))
                {
                    reply(ctx, 200, Encoding.UTF8.GetBytes("cp: cannot stat '" + parts[1] + "': No such file or directory\n"));
                    return;
                }
                if (Directory.Exists(dst))
                    dst = Path.Combine(dst, Path.GetFileName(src));
                File.Copy(src, dst, true);
                ok(ctx);
            }
            else if (path == "/system" && q["action"] == "mac")
            {
                reply(ctx, 200, Encoding.UTF8.GetBytes(mac() + "\n"));
            }
            else if (path == "/system" && q["action"] == "version")
            {
                reply(ctx, 200, Encoding.UTF8.GetBytes(version + "\n"));
            }
            else if (path == "/file" && req.HttpMethod == "POST" && q["action"] == "upload")
            {
                File.WriteAllBytes(inside(q["filename"]), body);
                ok(ctx);
            }
            else if (path == "/file" && q["action"] == "download")
            {
                send_file(ctx, q["filename"]);
            }
            else
            {
                reply(ctx, 404, new byte[0]);
            }
        }

        // A machine path such as /config/data/video is taken inside this stand-in's folder.
        static string inside(string machine_path)
        {
            return Path.Combine(folder, machine_path.TrimStart('/'));
        }

        static string mac()
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                byte[] b = ni.GetPhysicalAddress().GetAddressBytes();
                if (b.Length > 0 && b.Any(x => x != 0))
                    return string.Join(":", b.Select(x => x.ToString("x2")));
            }
            return "00:00:00:00:00:00";
        }

        static void send_file(HttpListenerContext ctx, string name)
        {
            string file = inside(name ?? "");
            if (name == null || !File.Exists(file))
                reply(ctx, 404, new byte[0]);
            else
                reply(ctx, 200, File.ReadAllBytes(file));
        }

        static void ok(HttpListenerContext ctx)
        {
            reply(ctx, 200, Encoding.UTF8.GetBytes("ok"));
        }

        static void reply(HttpListenerContext ctx, int status, byte[] data)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }
    }
}
