/*
 * A static HTTP client for the cutter: each call builds a URL from the shared ip base plus a port
 * and a path, sends it, and reads the reply as text or as an image. check_ex validates command
 * replies and throws when the body lacks "ok", so most public methods report failure by exception
 * rather than by return value. set_ip must run before other calls, otherwise the default base in
 * ip is used. start_process uploads the G-code first and only then sends the door and button
 * commands. start_process_file feeds it the bytes from read_file.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace FirstCorrect_GUI
{
    public static class Laserbox
    {
        //1.private函数
        private static void check_ex(string ret, string tip)
        {
            // Success only needs "ok" to appear somewhere in the reply. ret must not be null,
            // since IndexOf is called on it. The thrown exception carries tip as its message.
            if (ret.IndexOf("ok") < 0)
            {
                throw new Exception(tip);
            }
        }

        /// <summary>
        /// Sends one GET with a 10-second timeout and returns the whole body decoded as UTF-8.
        /// Network errors and non-success HTTP statuses surface as a WebException from GetResponse,
        /// and the text is not inspected here.
        /// </summary>
        public static string apply_cmd(string http_cmd)
        {
            HttpWebRequest request = WebRequest.Create(http_cmd) as HttpWebRequest;
            request.Method = "GET";
            request.Accept = "application/xml";
            request.Timeout = 10000;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            Stream s = response.GetResponseStream();

            StreamReader reader = new StreamReader(s, System.Text.Encoding.GetEncoding("utf-8"));
            string text = reader.ReadToEnd();
            reader.Close();
            s.Close();
            response.Close();
            return text;
        }

        /// <summary>
        /// Wrapper that does not throw. Any exception from the request gives false with a fixed
        /// connection-failure message in info. A reply without "ok" gives false with tip plus a
        /// failure suffix. Only a reply containing "ok" gives true, with tip plus a success suffix.
        /// </summary>
        private static bool apply_cmd(string http_cmd, string tip, ref string info)
        {
            string ret;
            try
            {
                ret = apply_cmd(http_cmd);
            }
            catch (Exception)
            {
                info = "连接USB失败";
                return false;
            }

            if (ret.IndexOf("ok") >= 0)
            {
                info = tip + "成功";
            }
            else
            {
                info = tip + "失败";
                return false;
            }
            return true;
        }

        //2.上传/运行g代码
        static private bool run_many_gcodes(string local_file, ref string info)
        {
            // start is taken before the file is opened, so the reported time covers reading,
            // uploading and waiting for the reply.
            DateTime start = DateTime.Now;
            FileStream fs = new FileStream(local_file, FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(fs);
            //发送请求到远程服务器的URL
            HttpWebRequest httpWebRequest = WebRequest.Create(ip + ":8080/cnc/data?action=upload&zip=false") as HttpWebRequest;
            httpWebRequest.Method = "POST";
            httpWebRequest.Timeout = 40000;
            httpWebRequest.ContentType = "application/octet-stream";
            // The request is declared as the full file length, so the single Read below must
            // supply that many bytes before the request stream is closed.
            httpWebRequest.ContentLength = fs.Length;
            byte[] buffer = new byte[10000000];

            int s = reader.Read(buffer, 0, buffer.Length);

            Stream postData = httpWebRequest.GetRequestStream();

            postData.Write(buffer, 0, s);

            postData.Flush();
            postData.Close();

            //发送请求并获取相应回应数据
            HttpWebResponse httpResp = httpWebRequest.GetResponse() as HttpWebResponse;
            //直到request.GetResponse()程序才开始向目标网页发送Post请求
            Stream stream = httpResp.GetResponseStream();
            StreamReader streamReader = new StreamReader(stream);
            TimeSpan cost = DateTime.Now - start;
            info = "上传校准 返回值=";
            // Only the first line of the reply is kept in info.
            string text = streamReader.ReadLine();
            info += text;
            info += " 花费时间=";
            info += cost.TotalSeconds.ToString();
            stream.Close();
            streamReader.Close();
            // info always begins with a fixed prefix, so any "ok" from the reply sits at an index
            // above zero and this test means the reply contained "ok".
            return (info.IndexOf("ok") > 0);
        }

        //3.private函数：文件读写
        private static byte[] read_file(string filename)
        {
            byte[] buffer;
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    // One Read call fills a 200,000,000-byte scratch array, then exactly the bytes
                    // returned are copied into a right-sized result. An empty file gives a
                    // zero-length array.
                    byte[] tmp = new byte[200000000];
                    int size = reader.Read(tmp, 0, tmp.Length);
                    buffer = new byte[size];
                    for (int i = 0; i < size; i++)
                    {
                        buffer[i] = tmp[i];
                    }
                }
            }
            return buffer;
        }

        //对外接口
        //1.App动作
        public static void set_ip(string _ip)
        {
            ip = "http://" + _ip;
        }

        //2.运行一条g代码
        public static void run_one_gcode(string gcode)
        {
            // The G-code is appended to the query as given, so callers must pass text that is
            // already valid in a URL query.
            check_ex(apply_cmd(ip + ":8080/cnc/cmd?cmd=" + gcode), "Run gcode error! " + gcode);
        }

        //3.从一组Gcode开始过程
        public static void start_process(byte[] buffer)
        {
            // Posts the whole buffer to the data endpoint with a 30-second timeout. Unlike
            // run_many_gcodes, no zip parameter is sent.
            HttpWebRequest httpWebRequest = WebRequest.Create(ip + ":8080/cnc/data?action=upload") as HttpWebRequest;
            httpWebRequest.Method = "POST";
            httpWebRequest.Timeout = 30000;
            httpWebRequest.ContentType = "application/octet-stream";
            Stream postData = httpWebRequest.GetRequestStream();
            postData.Write(buffer, 0, buffer.Length);
            postData.Flush();
            postData.Close();
            Stream stream = httpWebRequest.GetResponse().GetResponseStream();
            StreamReader streamReader = new StreamReader(stream);
            string text = streamReader.ReadLine();
            stream.Close();
            streamReader.Close();
            // If the upload reply lacks "ok", this throws before any door or button command is
            // sent.
            check_ex(text, "Upload gcode file error!");

            // The door command and then the button command are each sent with argument 0, and
            // either one throws on a reply without "ok".
            set_door(0);
            press_button(0);
        }

        public static void start_process(string gcode)
        {
            // ASCII encoding replaces any non-ASCII character with '?'.
            start_process(System.Text.Encoding.ASCII.GetBytes(gcode));
        }

        public static void set_door(int t)
        {
            string ret = "";
            // Only 0 selects M52B0; every other value, not just 1, selects M52B1.
            if (t == 0)
                ret = apply_cmd(ip + ":8080/debug?action=M_code_from_mcu&cmd=M52B0&dest=34");
            else
                ret = apply_cmd(ip + ":8080/debug?action=M_code_from_mcu&cmd=M52B1&dest=34");
            // The door, button and light commands share this message, so the exception does not
            // say which one was rejected.
            check_ex(ret, "Process start error!");
        }

        public static void press_button(int type)
        {
            string ret = "";
            // Only 0 selects M53A0; any other value selects M53A1.
            if (type == 0)
                ret = apply_cmd(ip + ":8080/debug?action=M_code_from_mcu&cmd=M53A0&dest=34");
            else
                ret = apply_cmd(ip + ":8080/debug?action=M_code_from_mcu&cmd=M53A1&dest=34");

            check_ex(ret, "Process start error!");
        }

        public static void open_light()
        {
            // Sets the fill light brightness to 255 through the peripherals endpoint.
            string ret = apply_cmd(ip + ":8080/peripherals?type=FillLight&action=setBri&value=255");
            check_ex(ret, "Process start error!");
        }

        //4.从文件开始
        public static void start_process_file(string filename)
        {
            // The whole file is read into memory, then uploaded by start_process, which also sends
            // the door and button commands.
            byte[] buffer = read_file(filename);
            start_process(buffer);
        }

        //5.抓拍图像
        public static Bitmap snapshot(float thick = 3)
        {
            //抓拍一张图像
            string http_cmd = ip + ":8329/snap?stream=0&mode=correction&thick=" + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}", thick);
            // thick is formatted with one decimal place and a point in every culture, so 3 gives
            // "thick=3.0". This request waits up to 30 seconds, while the other snapshots wait 10.
            HttpWebRequest request = WebRequest.Create(http_cmd) as HttpWebRequest;
            request.Method = "GET";
            request.Accept = "application/xml";
            request.Timeout = 30000;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            Stream s = response.GetResponseStream();

            // The image is copied into a new Bitmap because GDI+ needs the source stream to stay
            // open for an Image built from a stream, and that stream is closed next.
            Bitmap img;
            using (Image image = System.Drawing.Image.FromStream(s))
                img = new Bitmap(image);
            s.Close();
            response.Close();
            return img;
        }

        public static Bitmap snapshot_origin()
        {
            //抓拍一张图像
            string http_cmd = ip + ":8329/snap?stream=0&mode=origin";
            // Same request as snapshot, but with mode=origin and no thickness.
            HttpWebRequest request = WebRequest.Create(http_cmd) as HttpWebRequest;
            request.Method = "GET";
            request.Accept = "application/xml";
            request.Timeout = 10000;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            Stream s = response.GetResponseStream();

            Bitmap img;
            using (Image image = System.Drawing.Image.FromStream(s))
                img = new Bitmap(image);
            s.Close();
            response.Close();
            return img;
        }

        public static Bitmap snapshot_local()
        {
            //抓拍一张图像
            string http_cmd = ip + ":8329/snap?stream=1&mode=origin";
            // Differs from snapshot_origin only in using stream=1.
            HttpWebRequest request = WebRequest.Create(http_cmd) as HttpWebRequest;
            request.Method = "GET";
            request.Accept = "application/xml";
            request.Timeout = 10000;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            Stream s = response.GetResponseStream();

            Bitmap img;
            using (Image image = System.Drawing.Image.FromStream(s))
                img = new Bitmap(image);
            s.Close();
            response.Close();
            return img;
        }

        public static Bitmap snapshot_cmd(string s)
        {
            string http_cmd = "http://" + s;
            HttpWebRequest request = WebRequest.Create(http_cmd) as HttpWebRequest;
            request.Method = "GET";
            request.Accept = "application/xml";
            request.Timeout = 10000;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            Stream stream = response.GetResponseStream();
            Bitmap img;
            using (Image image = System.Drawing.Image.FromStream(stream))
                img = new Bitmap(image);
            stream.Close();
            response.Close();
            return img;
        }

        public static string common_cmd(string cmd)
        {
            // Like snapshot_cmd, cmd is a full address without a scheme. The raw UTF-8 body is
            // returned unchecked.
            string http_cmd = "http://" + cmd;
            HttpWebRequest request = WebRequest.Create(http_cmd) as HttpWebRequest;
            request.Method = "GET";
            request.Accept = "application/xml";
            request.Timeout = 10000;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            Stream stream = response.GetResponseStream();
            StreamReader reader = new StreamReader(stream, Encoding.UTF8);
            string buffer = reader.ReadToEnd();
            reader.Close();
            stream.Close();
            response.Close();
            return buffer;
        }

        //6.上传/下载机器内存中的文件
        static public void http_upload_file(string local_file, string remote_file)
        {
            //发送请求到远程服务器的URL
            HttpWebRequest httpWebRequest = WebRequest.Create(ip + ":8080/file?action=upload&filename=" + remote_file) as HttpWebRequest;
            httpWebRequest.Method = "POST";
            httpWebRequest.Timeout = 40000;
            httpWebRequest.ContentType = "application/octet-stream";
            // The whole local file is read before the request stream is opened. remote_file goes
            // into the query as given.
            byte[] buffer = read_file(local_file);

            Stream postData = httpWebRequest.GetRequestStream();

            postData.Write(buffer, 0, buffer.Length);

            postData.Flush();

            postData.Close();

            //发送请求并获取相应回应数据
            HttpWebResponse httpResp = httpWebRequest.GetResponse() as HttpWebResponse;
            //直到request.GetResponse()程序才开始向目标网页发送Post请求
            Stream stream = httpResp.GetResponseStream();
            StreamReader streamReader = new StreamReader(stream);
            string text = streamReader.ReadLine();
            streamReader.Close();
            stream.Close();
            // Only the first reply line is checked.
            check_ex(text, " upload error!");
        }

        static public void http_download_file(string remote_file, string local_file)
        {
            HttpWebRequest request = WebRequest.Create(ip + ":8080/file?action=download&filename=" + remote_file) as HttpWebRequest;
            request.Timeout = 10000;
            Stream stream = request.GetResponse().GetResponseStream();
            // FileMode.Create overwrites any existing local file.
            Stream target = new FileStream(local_file, FileMode.Create);
            byte[] tmp = new byte[10000000];
            int size = stream.Read(tmp, 0, tmp.Length);
            // Copies the body in chunks of up to 10,000,000 bytes until Read returns 0, which
            // marks the end of the body.
            while (size > 0)
            {
                target.Write(tmp, 0, size);
                size = stream.Read(tmp, 0, tmp.Length);
            }
            target.Close();
            stream.Close();
        }

        //c.设置曝光值
        static public void set_exposure(string stream, string exp)
        {
            // Both values are inserted as given. For example, ("0", "100") builds
            // ":8329/camera?stream=0&exp=100".
            string cmd = ip + ":8329/camera?stream=" + stream + "&exp=" + exp;
            check_ex(apply_cmd(cmd), " set exposure error!");
        }

        //d.app唤醒电脑
        static public void awake()
        {
            // Sends a simulated door open and then a close. The replies are not checked; only
            // request exceptions propagate.
            apply_cmd(ip + ":8080/simulate_open_door");
            apply_cmd(ip + ":8080/simulate_close_door");
        }

        static public void move_to(PointF pt)
        {
            // Coordinates use four decimals and a point in every culture, so (12.5, 3) gives
            // x=12.5000&y=3.0000. waitTime is fixed at 5000.
            var cmd = string.Format(System.Globalization.CultureInfo.InvariantCulture, ":8080/peripherals?type=LaserHead&action=goTo&x={0:0.0000}&y={1:0.0000}&waitTime=5000", pt.X, pt.Y);
            check_ex(apply_cmd(ip + cmd), "Run gcode error! ");
        }

        static public string get_mac()
        {
            // Returns the raw reply without an "ok" check, as get_firm_version does.
            return apply_cmd(ip + ":8080/system?action=mac");
        }

        static public string get_firm_version()
        {
            return apply_cmd(ip + ":8080/system?action=version");
        }

        /// <summary>
        /// Default base used until set_ip replaces it. It holds the scheme and host without a port,
        /// so every caller appends ":8080" or ":8329".
        /// </summary>
        static private string ip = "http://203.0.113.1";
    }
}
