/*
 * Checks the main window, run on its own thread through Window, for layout and language. All 28
 * top-level controls must be visible, non-empty, inside the client area and free of overlaps, with
 * the picture box the largest. The listed controls start in English, and the exposure box starts
 * at 100. Clicking the Chinese and English buttons must swap every listed text and then restore
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FirstCorrect_GUI.Tests
{
    [Collection("machine")]
    public class StartTests
    {
        /// <summary>
        /// shown() reads texts in Keys order and the asserts compare against Values order, so both
        /// views of this one dictionary must line up.
        /// </summary>
        static readonly Dictionary<string, (string en, string zh)> texts = new Dictionary<string, (string, string)>
        {
            ["button_connect"] = ("Connect", "连接"),
            ["button_process"] = ("Process", "加工"),
            ["button_snapshot"] = ("Snapshot", "拍照"),
            ["button_generate"] = ("Generate", "生成"),
            ["button_process_2nd"] = ("Process 2nd", "二次加工"),
            ["button_snapshot_2nd"] = ("Snapshot 2nd", "二次拍照"),
            ["button_update_2th"] = ("Corrected image", "矫正图像"),
            ["button_upload"] = ("Upload", "上传"),
            ["button_finish"] = ("Finish", "完成"),
            ["button_reset"] = ("Reset file", "重置文件"),
            ["button_upload_file"] = ("Upload file", "上传文件"),
            ["button_download_file"] = ("Download file", "下载文件"),
            ["button_save_preview"] = ("Save preview", "保存预览"),
            ["label3"] = ("Exposure", "曝光"),
            ["label4"] = ("Speed", "速度"),
        };

        /// <summary>
        /// Reads each Text through Invoke, because the controls belong to the window's own thread.
        /// </summary>
        string[] shown(Window w) => w.on_ui(() => texts.Keys.Select(k => w.get<Control>(k).Text).ToArray());

        [Fact]
        public void window_is_laid_out_in_english_and_switches_language()
        {
            using (var w = new Window())
            {
                Control[] controls = w.on_ui(() => w.form.Controls.Cast<Control>().ToArray());
                Assert.Equal(28, controls.Length);
                Assert.All(controls, c => Assert.True(c.Visible && c.Width > 0 && c.Height > 0
                    && w.form.ClientRectangle.Contains(c.Bounds), c.Name));
                // Every ordered pair is tested, 28 × 27 = 756 checks, so each overlap is reported
                // by name.
                foreach (var a in controls)
                    foreach (var b in controls.Where(b => b != a))
                        Assert.False(a.Bounds.IntersectsWith(b.Bounds), a.Name + " overlaps " + b.Name);
                Assert.Equal("pictureBox", controls.OrderByDescending(c => c.Width * c.Height).First().Name);
                Assert.Equal(texts.Values.Select(t => t.en), shown(w));
                Assert.Equal("100", w.get<TextBox>("textBox_exposure").Text);

                // click waits on Invoke, so the handler has finished before shown() reads the new
                // texts.
                w.click("button_chinese");
                Assert.Equal(texts.Values.Select(t => t.zh), shown(w));
                w.click("button_english");
                Assert.Equal(texts.Values.Select(t => t.en), shown(w));
            }
        }
    }
}
