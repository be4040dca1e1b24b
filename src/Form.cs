/*
 * Runs a calibration sequence on a networked machine through the `Laserbox` calls, one
 * button-triggered action at a time. A click starts a worker thread, which takes `job_lock` and
 * dispatches to a single action such as connect, marking, snapshot, generating, correcting,
 * uploading or resetting. Actions pass their results to each other through files under ./data/, so
 * their order matters: snapshot writes src.png, generate reads it and writes local_calib.json, and
 * update_2nd and upload read that json. Failures surface as exceptions whose text follows the
 * `language` field; the dispatcher logs them and shows a message box, while `LoadLanguage`
 * switches control texts to match.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Windows.Forms;


namespace FirstCorrect_GUI
{
    public partial class Form : System.Windows.Forms.Form
    {
        /// <summary>
        /// Sets the thread's UI culture, then reapplies the form's localized resources to the form
        /// itself and to every control by name, so texts change language without rebuilding the
        /// form. A language value other than the two handled keeps the current culture, and a null
        /// form is ignored.
        /// </summary>
        private void LoadLanguage(Form aForm, lang language)
        {
            if (aForm != null)
            {
                switch (language)
                {
                    case lang.Chinese:
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("zh");
                        break;
                    case lang.English:
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
                        break;
                }
                // The resource manager is keyed by the form's type and resolves values against the
                // current UI culture set just above, which is why the culture must be changed
                // first.
                System.ComponentModel.ComponentResourceManager resources =
                                 new System.ComponentModel.ComponentResourceManager(aForm.GetType());
                resources.ApplyResources(aForm, "$this");
                LoadingControls(aForm, resources);
            }
        }
        /// <summary>
        /// 实现加载语言包（遍历窗体的所有控件成员的标签赋值）
        /// </summary>
        /// <param name="aControl">遍历的窗体的所有控件成员Collection</param>
        /// <param name="aResources">使用的资源</param>
        private void LoadingControls(Control aControl, System.ComponentModel.ComponentResourceManager aResources)
        {
            // Menu items are not part of `Controls`, so a `MenuStrip` has its items walked
            // separately through `Loading`.
            if (aControl is MenuStrip)
            {
                //menu菜单
                aResources.ApplyResources(aControl, aControl.Name);
                MenuStrip aMenuStrip = (MenuStrip)aControl;
                if (aMenuStrip.Items.Count > 0)
                {
                    foreach (ToolStripMenuItem aItem in aMenuStrip.Items)
                    {
                        Loading(aItem, aResources);
                    }
                }
            }
            

            // Depth-first over nested containers; each child's resources are looked up by its
            // `Name`, so renaming a control breaks its translation unless the resource keys are
            // renamed too.
            foreach (Control aSubControl in aControl.Controls)
            {
                aResources.ApplyResources(aSubControl, aSubControl.Name);
                LoadingControls(aSubControl, aResources);//递归
            }
        }

        //遍历根菜单下所有节点，读取语言包
        private void Loading(ToolStripMenuItem aItem, System.ComponentModel.ComponentResourceManager aResources)
        {
            if (aItem != null)
            {
                // Each menu item and then its drop-down items, recursively, get their resources by
                // name, mirroring `LoadingControls` for menus.
                aResources.ApplyResources(aItem, aItem.Name);
                if (aItem.DropDownItems.Count > 0)
                {
                    foreach (ToolStripMenuItem item in aItem.DropDownItems)
                    {
                        Loading(item, aResources);//递归
                    }
                }
            }
        }

        //global variable

        private int language = 1;

        /// <summary>
        /// Holds calibration data between actions: `generate` adds to it and `write_json` asks it
        /// to fill its part of local_calib.json.
        /// </summary>
        private DataManager m_data_manager = new DataManager();

        /// <summary>
        /// Shared by every worker thread from `button_click_thread`, so only one action drives the
        /// machine and touches ./data/ at a time.
        /// </summary>
        private readonly object job_lock = new object();


        #region function
        /// <summary>
        /// Each call adds two entries, the clock text from `label_time` and then the message, so
        /// log times have the timer's one-second resolution.
        /// </summary>
        private void add_log(string s)
        {
            // Under Mono the list box paints from its own item list on the window's thread, so a
            // job's thread hands its lines to that thread instead of changing the list under it.
            if (listBox.InvokeRequired)
            {
                listBox.Invoke(new Action<string>(add_log), s);
                return;
            }
            // The list is bounded: once it holds 1025 or more items, the next call clears it and
            // starts again with just the two new entries.
            if (listBox.Items.Count > 1024)
            {
                listBox.Items.Clear();
            }
            listBox.Items.Add(label_time.Text);
            listBox.Items.Add(s);
            // Selecting the last entry scrolls the list to the newest line; `Update` repaints at
            // once rather than waiting for the message loop.
            listBox.SelectedIndex = listBox.Items.Count - 1;
            listBox.Update();
        }

        /// <summary>
        /// Logs the text first so it is kept in the list after the blocking message box is closed.
        /// </summary>
        private void alert(string s)
        {
            this.add_log(s);
            MessageBox.Show(s);
        }
        #endregion

        #region function
        //清空文件夹
        private void clear_dir(string dir)
        {
            //删除dir里面的所有东西
            if (Directory.Exists(dir))
            {
                // Recursive delete then recreate, so the folder exists and is empty afterwards; on
                // ./data/ this also removes every earlier result, including the zip subfolder and
                // local_calib.json.
                Directory.Delete(dir, true);
            }
            Directory.CreateDirectory(dir);
        }
        //压缩文件夹
        private void zip_dir(string dir, string zip_file)
        {
            // `ZipFile.CreateFromDirectory` throws if the target file exists, so an old archive is
            // removed first.
            if (File.Exists(zip_file))
            {
                File.Delete(zip_file);
            }
            ZipFile.CreateFromDirectory(dir, zip_file);
        }
        //生成打点坐标
        private PointF[,] generate_process_pt(float X0, float Y0, int W, int H)
        {
            // Builds a grid with H rows and W columns spaced 10 apart, indexed [row, column]. For
            // example, (240, 110, 13, 9) gives x from 240 to 360 and y from 110 to 190.
            PointF[,] pt = new PointF[H, W];
            for (int i = 0; i < H; ++i)
            {
                for (int j = 0; j < W; ++j)
                {
                    pt[i, j] = new PointF(X0 + j * 10, Y0 + i * 10);
                }
            }
            return pt;
        }

        /// <summary>
        /// Returns quietly when `s` parses as a number within MN..MX inclusive, and throws
        /// otherwise. With bounds 1..1000, "0" throws the range message and "abc" throws the
        /// "incorrect" message. Parsing uses the current culture's number format.
        /// </summary>
        private void check_value(string s, int MN, int MX)
        {
            try
            {
                double d = Convert.ToDouble(s);
                if (d > MX || d < MN)
                {
                    if (language == 0)
                    {
                        throw new Exception("输入数值过大或过小！");
                    }
                    else if (language == 1)
                    {
                        throw new Exception("The value entered is too large or small!");
                    }
                }
            }
            // Only a failed conversion (FormatException, OverflowException) lands here; the range
            // message thrown above is a plain Exception and passes through with its own text.
            catch (SystemException)
            {
                if (language == 0)
                {
                    throw new Exception("输入数值不正确！");
                }
                else if (language == 1)
                {
                    throw new Exception("The value entered is incorrect!");
                }
            }
        }

        /// <summary>
        /// Returns an unstarted process; callers start it, wait for it and read `ExitCode`
        /// themselves. Only standard input is redirected, and no console window is shown.
        /// </summary>
        private Process CreateProcessTasks(string exe_path, string str_arguments = "")
        {
            Process proce = new Process();
            //设置要启动的可执行文件名和参数
            proce.StartInfo.FileName = exe_path;
            proce.StartInfo.Arguments = str_arguments;
            //设置输出流为重定向方式
            proce.StartInfo.UseShellExecute = false;
            //设置可重定向的标准输入
            proce.StartInfo.RedirectStandardInput = true;
            //设置可重定向的标准输出
            // Not redirected: nothing reads it, so a tool that filled the pipe would never exit.
            proce.StartInfo.RedirectStandardOutput = false;
            //设置可重定向的错误输出
            proce.StartInfo.RedirectStandardError = false;
            //设置是否建立启动进程的窗口
            proce.StartInfo.CreateNoWindow = true;
            return proce;
        }

        /// <summary>
        /// Normalizes the device's MAC text, for example "aa:bb\n" becomes "aa-bb".
        /// </summary>
        private string get_mac()
        {
            string mac = Laserbox.get_mac();
            mac = mac.Replace(":", "-").Replace("\n", "");
            return mac;
        }

        /// <summary>
        /// Builds the header fields, lets `DataManager` add its calibration data into the same
        /// object, then writes the whole object to `filename`, replacing any existing file.
        /// </summary>
        private void write_json(in DataManager dm, string filename)
        {
            try
            {
                JObject json = new JObject();
                json.Add(new JProperty("version", 1));
                json.Add(new JProperty("calib_mech", "P2"));
                json.Add(new JProperty("calib_type", "UserCorrect"));
                // Invariant culture and an explicit pattern keep the timestamp format fixed
                // whatever UI language is selected.
                json.Add(new JProperty("calib_time", DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                json.Add(new JProperty("calib_software", this.Text));
                json.Add(new JProperty("mech_mac", Laserbox.get_mac().TrimEnd('\n')));
                json.Add(new JProperty("firm_version", Laserbox.get_firm_version().Replace(" ", "").Replace("\n", "")));
                // Passed by ref so `DataManager` adds to the object that already holds the header
                // fields written above.
                dm.write_local_calib_json(ref json);
                File.WriteAllText(filename, json.ToString());

            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message + "\r\n" + err.StackTrace);
                // The step fails too, so no success is logged without a written file.
                throw;
            }

        }

        /// <summary>
        /// Rewrites two keys in place (adding them if absent) and keeps every other key, then
        /// writes the file back; `update_2nd` uses it to zero both values before running its tools.
        /// </summary>
        private void set_thick_deform_xy(string json_file, float x, float y)
        {
            JObject json = JObject.Parse(File.ReadAllText(json_file, System.Text.Encoding.UTF8));
            json["thick_deform_x"] = x;
            json["thick_deform_y"] = y;
            // Converting the `JObject` to a string yields indented JSON text.
            string new_json = System.Convert.ToString(json);//转换成json文件格式
            File.WriteAllText(json_file, new_json);//重新写入json文件
        }

        /// <summary>
        /// Returns four three-point polylines that together trace a 10 by 10 square centred on (X,
        /// Y), each around one corner. Each ends 0.25 short of a side's midpoint, leaving a 0.5 gap
        /// there. For (275, 130), pp[0] runs (270, 129.75) to (270, 125) to (274.75, 125).
        /// </summary>
        private PointF[][] generate_rect_split(float X, float Y)
        {
            PointF[][] pp = new PointF[4][];
            pp[0] = new PointF[3] { new PointF(X - 5, Y - 0.25f), new PointF(X - 5, Y - 5), new PointF(X - 0.25f, Y - 5) };
            pp[1] = new PointF[3] { new PointF(X + 0.25f, Y - 5), new PointF(X + 5, Y - 5), new PointF(X + 5, Y - 0.25f) };
            pp[2] = new PointF[3] { new PointF(X + 5, Y + 0.25f), new PointF(X + 5, Y + 5), new PointF(X + 0.25f, Y + 5) };
            pp[3] = new PointF[3] { new PointF(X - 0.25f, Y + 5), new PointF(X - 5, Y + 5), new PointF(X - 5, Y + 0.25f) };
            return pp;
        }

        /// <summary>
        /// Reads the whole file into memory and closes it before decoding, so the image file is not
        /// held open and a later tool run can overwrite it.
        /// </summary>
        private Bitmap FileToBitmap(string fileName)
        {
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();
            Stream ms = new MemoryStream(bytes);
            ms.Read(bytes, 0, bytes.Length);
            ms.Seek(0, SeekOrigin.Begin);
            try
            {
                // A Bitmap built from a stream needs that stream for its lifetime. The copy gives
                // an independent bitmap, so the inner one is disposed and closing ms in finally is
                // allowed. Unreadable image data returns null.
                using (Bitmap bm = new Bitmap(ms))
                    return new Bitmap(bm);
            }
            catch (ArgumentNullException) { return null; }
            catch (ArgumentException) { return null; }
            finally { ms.Close(); }
        }

        #endregion

        #region Action

        /// <summary>
        /// Runs on a worker thread, so the captured image is assigned through `Invoke` on the
        /// picture box's thread.
        /// </summary>
        private void connect()
        {
            add_log("Connect ...");
            Laserbox.set_ip(Properties.Settings.Default.ip);
            Laserbox.open_light();
            Image origin = Laserbox.snapshot_origin();
            pictureBox.Invoke(new Action(() => pictureBox.BackgroundImage = origin));
            add_log("Connect OK!");
        }

        /// <summary>
        /// Marks the 13 by 9 dot grid. After handing the G-code to the machine it waits a fixed
        /// five seconds, so the log line only reports that processing has started.
        /// </summary>
        private void process()
        {
            add_log("Processing ...");
            PointF[,] process_pt = generate_process_pt(240, 110, 13, 9);

            String S = "18000";
            String F = "18.0";
            String E = "1000";

            Laserbox.start_process(AutoCorrect.GenGcode.generate_map_gcode(F, S, E, process_pt, new Point(300, 150)));

            Thread.Sleep(5000);
            add_log("Process Start!");
        }

        /// <summary>
        /// Checks the exposure before sending it, moves the camera, and waits two seconds before
        /// capturing. It then clears ./data/ and saves src.png, which wipes the previous run's
        /// output, so `generate` must come after a fresh snapshot.
        /// </summary>
        private void snapshot()
        {
            add_log("Snapshot ...");
            check_value(textBox_exposure.Text, 1, 1000);
            Laserbox.set_exposure("1", textBox_exposure.Text);
            Laserbox.awake();
            Laserbox.open_light();
            Laserbox.move_to(new PointF(175, 130));
            Thread.Sleep(2000);
            Bitmap src = Laserbox.snapshot_local();
            // The picture box gets its own copy, so the displayed image is separate from `src`,
            // which is saved to disk afterwards.
            pictureBox.Invoke(new Action(() => pictureBox.BackgroundImage = new Bitmap(src)));

            clear_dir("./data/");
            src.Save("./data/src.png");
            add_log("Snapshot OK!");
            Laserbox.move_to(new PointF(0, 0));
        }

        /// <summary>
        /// Runs the external generator, which must exit with 0. It then reads ./data/data.one_calib
        /// to preview the correction. If the reported max_EP is above 1.0 the method throws before
        /// anything is recorded; for example 1.23 logs "max_EP=1.23" and no local_calib.json is
        /// written.
        /// </summary>
        private void generate()
        {
            add_log("Generate ...");

            Process task_pro = CreateProcessTasks("./generate_one_calib.exe", "");
            task_pro.Start();
            task_pro.WaitForExit(); //等待exe执行完成
            // Any exit code but 0 counts as failure, as in update_2nd: under Mono a tool's exit(-1)
            // reads back as 255.
            if (task_pro.ExitCode != 0)
            {
                if (language == 0)
                {
                    throw new Exception("生成矫正文件时出现错误，请把data文件夹发给开发人员进行调试！");
                }
                else if (language == 1)
                {
                    throw new Exception("An error occurs during calibration file generation. Please send the data folder to the developer for commissioning.");
                }

            }

            //预览矫正效果
            float max_EP = 0.0f;
            // The source bitmap is disposed once the preview is built; `result` is a separate
            // image that the picture box keeps.
            Bitmap bitmap = new Bitmap("./data/src.png");
            Bitmap result = m_data_manager.preview_one_calib(bitmap, "./data/data.one_calib", ref max_EP);
            bitmap.Dispose();

            if (result == null)
            {
                if (language == 0)
                {
                    throw new Exception("读取data.one_calib异常！");
                }
                else if (language == 1)
                {
                    throw new Exception("Exceptions occur in data.one_calib reading!");
                }

            }
            pictureBox.Invoke(new Action(() => pictureBox.BackgroundImage = result));

            add_log(string.Format("max_EP={0:0.00}", max_EP));
            if (max_EP > 1.0f)
            {
                if (language == 0)
                {
                    throw new Exception("校准误差过大，请检查以下项目：(1)确保白纸铺平；(2)确保关盖后取图，尝试重新设置曝光量；(3)确保打点直径超过2mm，尝试重新设置焦距和速度；(4)以上尝试均失败时，查看拍照远端是否清晰，考虑更换摄像头！\n");
                }
                else if (language == 1)
                {
                    throw new Exception("If a large calibration error occurs, check the following:\n" +
                        "(1) Ensure that the A4 paper is placed flat.\n" +
                        "(2) Ensure the image is captured after you close the lid, and try to set the exposure.\n" +
                        "(3) Ensure the processing diameter is greater than 2 mm, and try to set the focal length and speed again.\n" +
                        "(4) If the error persists, check whether the distant - view shot is clear and consider replacing the close-view camera. \n");
                }

            }
            // Reached only when the error check passes, so local_calib.json is written only for an
            // accepted calibration.
            m_data_manager.add_data(3.0f, "./data/data.one_calib", "./data/src.png");
            write_json(m_data_manager, "./data/local_calib.json");

            add_log("Generate OK!");
        }

        /// <summary>
        /// Asks for confirmation in a modal dialog. OK draws the split square at (275, 130) using
        /// the speed text from `textBox_S`. Any other answer throws, so the click ends as an error
        /// and the button never turns green.
        /// </summary>
        private void process_2nd()
        {
            FormWarn formWarn = new FormWarn();
            if (DialogResult.OK == formWarn.ShowDialog())
            {
                PointF[][] pp = generate_rect_split(275, 130);
                add_log("Processing 2nd... ");

                string E = "10000";
                string F = "61";
                string S = textBox_S.Text;
                Laserbox.start_process(AutoCorrect.GenGcode.generate_gcode(pp, F, E, S));
                Thread.Sleep(5000);
                add_log("Process 2nd ok!");
            }
            else
            {
                if (language == 0)
                {
                    throw new Exception("刀条没拆？");
                }
                else if (language == 1)
                {
                    throw new Exception("Slats not removed?");
                }
            }

        }

        /// <summary>
        /// Unlike `snapshot` it only makes sure ./data/ exists and saves local_src.png, keeping the
        /// first pass's files that `update_2nd` reads. The camera stays where it is until
        /// `update_2nd` moves it home.
        /// </summary>
        private void snapshot_2nd()
        {

            Laserbox.open_light();
            add_log("Snapshot 2nd ...");
            check_value(textBox_exposure.Text, 1, 1000);
            Laserbox.set_exposure("1", textBox_exposure.Text);
            Laserbox.awake();
            Laserbox.move_to(new PointF(175, 130));
            Thread.Sleep(2000);
            Bitmap src = Laserbox.snapshot_local();
            pictureBox.Invoke(new Action(() => pictureBox.BackgroundImage = new Bitmap(src)));
            Directory.CreateDirectory("./data/");
            src.Save("./data/local_src.png");
            add_log("Snapshot 2nd OK!");
        }

        /// <summary>
        /// Needs local_calib.json from `generate`. It zeroes the two thick_deform values, then runs
        /// the correction tool and the thick_deform tool in that order, each with the same
        /// argument. A non-zero exit stops the sequence with an exception.
        /// </summary>
        private void update_2nd()
        {
            add_log("Corrected image ...");
            set_thick_deform_xy("./data/local_calib.json", 0, 0);
            Process task_pro_0 = CreateProcessTasks("./correct_image_LOCAL.exe", "-40");
            task_pro_0.Start();
            task_pro_0.WaitForExit(); //等待exe执行完成
            if (task_pro_0.ExitCode == 0)
            {
                add_log("Corrected image  OK!");
            }
            else
            {
                throw new Exception("Snapshot 2nd Fail!");
            }

            add_log("thick_deform_xy ...");
            Process task_pro_1 = CreateProcessTasks("./thick_deform_xy.exe", "-40");
            task_pro_1.Start();
            task_pro_1.WaitForExit(); //等待exe执行完成
            if (task_pro_1.ExitCode == 0)
            {
                add_log("thick_deform_xy OK!");
            }
            else
            {
                throw new Exception("thick_deform_xy Fail!");
            }
            //显示
            Bitmap preview = FileToBitmap("./data/preview_2nd.bmp");
            pictureBox.Invoke(new Action(() => pictureBox.BackgroundImage = preview));
            Laserbox.move_to(new PointF(0, 0));
        }

        /// <summary>
        /// Rebuilds ./data/zip/ from scratch with only the json, zips it to local_calib.zip, and
        /// uploads both the json and the zip under the remote names shown.
        /// </summary>
        private void upload()
        {
            this.add_log("Upload ...");
            this.add_log("复制数据...");
            this.clear_dir("./data/zip/");
            System.IO.File.Copy("./data/local_calib.json", "./data/zip/local_calib.json", true);
            this.add_log("压缩文件...");
            this.zip_dir("./data/zip/", "./data/local_calib.zip");
            this.add_log("上传文件...");
            Laserbox.http_upload_file("./data/local_calib.json", "local_calib.json");
            Laserbox.http_upload_file("./data/local_calib.zip", "local_calib_zip");
            this.add_log("Upload OK!");
        }


        /// <summary>
        /// Sends a single command to the machine, then tells the user the run is complete.
        /// </summary>
        private void finish()
        {
            Laserbox.run_one_gcode("$H");
            if (language == 0)
            {
                MessageBox.Show("一次校准完成！\n请关闭本软件！\n");
            }
            else if (language == 1)
            {
                MessageBox.Show("Calibration completed! \nPlease exit the calibration tool.\n");
            }

        }

        //重置
        private void reset_file()
        {
            // Sends an HTTP request built from the configured IP that asks the device to copy its
            // factory local_calib.json over the one in its data folder. The device's response text
            // is logged and shown as it comes back.
            add_log("Reset file ...");
            string res = Laserbox.apply_cmd("http://" + Properties.Settings.Default.ip + ":8080/debug?action=systemHelper&type=1&password=PASSWORD_PLACEHOLDER&cmd=cp%20/config/factory/video/local_calib.json%20/config/data/video");
            add_log("Reset file" + res);
            MessageBox.Show("Reset file" + res);
        }

        private void upload_file()
        {
            // Uploads only the json, without building the zip that `upload` sends.
            add_log("Upload file ...");
            Laserbox.http_upload_file("./data/local_calib.json", "local_calib.json");
            add_log("Upload file OK!");
        }

        private void download_file()
        {
            // Saves the device's file as src_local_calib.json, so the local local_calib.json is
            // not overwritten.
            add_log("Download ...");
            Laserbox.http_download_file("local_calib.json", "./data/src_local_calib.json");
            add_log("Download ok");
        }

        #endregion

        #region Ui
        private void button_Click(object sender, EventArgs e)
        {
            // Each click gets its own thread, so the window stays responsive through the sleeps
            // and the external tools. button_click_thread runs the actions one at a time.
            Thread p = new Thread(button_click_thread);
            // The button is passed as the thread argument; a new thread is a foreground thread, so
            // a running action keeps the process alive until it ends.
            p.Start(sender);
        }

        private void button_click_thread(object sender)
        {
            // The original text is captured before it is changed, so it can be restored after the
            // action. The yellow colour and " ..." are set before waiting for the lock, so a
            // queued click shows as pending.
            Button button = (Button)sender;
            string raw = button.Text;
            button.Invoke(new Action(() => { button.BackColor = Color.Yellow; button.Text += " ..."; }));
            // One job drives the machine at a time: a second click waits here until the running
            // job has ended.
            Monitor.Enter(job_lock);
            try
            {
                // Dispatches by comparing the button reference; a button not listed here still
                // takes the lock and turns green without doing anything.
                if (button == button_connect)
                {
                    this.connect();
                }
                else if (button == button_process)
                {
                    this.process();
                }
                else if (button == button_snapshot)
                {
                    this.snapshot();
                }
                else if (button == button_generate)
                {
                    this.generate();
                }
                else if (button == button_process_2nd)
                {
                    this.process_2nd();
                }
                else if (button == button_snapshot_2nd)
                {
                    this.snapshot_2nd();
                }
                else if (button == button_update_2th)
                {
                    this.update_2nd();
                }
                else if (button == button_upload)
                {
                    this.upload();
                }
                else if (button == button_finish)
                {
                    this.finish();
                }
                else if (button == button_reset)
                {
                    this.reset_file();
                }
                else if (button == button_download_file)
                {
                    this.download_file();
                }
                else if (button == button_upload_file)
                {
                    this.upload_file();
                }
                // Green marks success only; after a failure the button stays yellow while its text
                // is still restored below.
                button.Invoke(new Action(() => button.BackColor = Color.Green));
            }
            catch (Exception exp)
            {
                // The exception's own text, in the selected language, goes to the log; the dialog
                // shows only a generic retry message.
                this.add_log(exp.Message);
                if (language == 0)
                {
                    MessageBox.Show("出现错误，请重新校准！");
                }
                else if (language == 1)
                {
                    MessageBox.Show("Errors occur. Please perform the calibration again.");
                }

            }
            finally
            {
                // Released in `finally` so a failed action does not block later clicks.
                Monitor.Exit(job_lock);
            }
            button.Invoke(new Action(() => button.Text = raw));
        }

        //构造函数
        public Form()
        {
            InitializeComponent();
            // Button actions run on worker threads, which hand their writes to the window's thread
            // but read the text boxes directly. Turning this check off keeps those reads from
            // throwing a cross-thread exception under the debugger.
            CheckForIllegalCrossThreadCalls = false;
            // The IP is also set again in `connect` from the same setting, so a changed setting is
            // picked up there.
            Laserbox.set_ip(Properties.Settings.Default.ip);

            // English here matches the initial value of `language`, so control texts and exception
            // messages start in the same language.
            this.LoadLanguage(this, lang.English);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // The timer ticks every second; this text is also the timestamp `add_log` writes
            // before each message.
            label_time.Text = DateTime.Now.ToLocalTime().ToString("HH:mm:ss");
        }
        //保存preview image
        private void button_save_preview_Click(object sender, EventArgs e)
        {
            // Runs on the window's thread without `job_lock` and saves a copy of the currently
            // shown image; the ./data/ folder must already exist.
            Bitmap image = new Bitmap(this.pictureBox.BackgroundImage);
            image.Save("./data/picturebox.png");
        }

        private void button_chinese_Click(object sender, EventArgs e)
        {
            // The field chooses the language of exception and dialog text, and `LoadLanguage`
            // chooses control texts; both buttons set them together to keep them matched.
            language = 0;
            LoadLanguage(this, lang.Chinese);
        }

        private void button_english_Click(object sender, EventArgs e)
        {
            language = 1;
            LoadLanguage(this, lang.English);
        }

        #endregion


    }
}
