namespace FirstCorrect_GUI
{
    partial class Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form));
            this.listBox = new System.Windows.Forms.ListBox();
            this.button_connect = new System.Windows.Forms.Button();
            this.button_process = new System.Windows.Forms.Button();
            this.button_generate = new System.Windows.Forms.Button();
            this.button_upload = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_exposure = new System.Windows.Forms.TextBox();
            this.button_snapshot = new System.Windows.Forms.Button();
            this.label_time = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.button_save_preview = new System.Windows.Forms.Button();
            this.button_finish = new System.Windows.Forms.Button();
            this.button_process_2nd = new System.Windows.Forms.Button();
            this.button_update_2th = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.button_snapshot_2nd = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.button_chinese = new System.Windows.Forms.Button();
            this.button_english = new System.Windows.Forms.Button();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_S = new System.Windows.Forms.TextBox();
            this.button_reset = new System.Windows.Forms.Button();
            this.button_download_file = new System.Windows.Forms.Button();
            this.button_upload_file = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // listBox
            // 
            resources.ApplyResources(this.listBox, "listBox");
            this.listBox.FormattingEnabled = true;
            this.listBox.Name = "listBox";
            // 
            // button_connect
            // 
            resources.ApplyResources(this.button_connect, "button_connect");
            this.button_connect.Name = "button_connect";
            this.button_connect.UseVisualStyleBackColor = true;
            this.button_connect.Click += new System.EventHandler(this.button_Click);
            // 
            // button_process
            // 
            resources.ApplyResources(this.button_process, "button_process");
            this.button_process.Name = "button_process";
            this.button_process.UseVisualStyleBackColor = true;
            this.button_process.Click += new System.EventHandler(this.button_Click);
            // 
            // button_generate
            // 
            resources.ApplyResources(this.button_generate, "button_generate");
            this.button_generate.Name = "button_generate";
            this.button_generate.UseVisualStyleBackColor = true;
            this.button_generate.Click += new System.EventHandler(this.button_Click);
            // 
            // button_upload
            // 
            resources.ApplyResources(this.button_upload, "button_upload");
            this.button_upload.Name = "button_upload";
            this.button_upload.UseVisualStyleBackColor = true;
            this.button_upload.Click += new System.EventHandler(this.button_Click);
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Name = "label3";
            // 
            // textBox_exposure
            // 
            resources.ApplyResources(this.textBox_exposure, "textBox_exposure");
            this.textBox_exposure.Name = "textBox_exposure";
            // 
            // button_snapshot
            // 
            resources.ApplyResources(this.button_snapshot, "button_snapshot");
            this.button_snapshot.Name = "button_snapshot";
            this.button_snapshot.UseVisualStyleBackColor = true;
            this.button_snapshot.Click += new System.EventHandler(this.button_Click);
            // 
            // label_time
            // 
            resources.ApplyResources(this.label_time, "label_time");
            this.label_time.BackColor = System.Drawing.Color.Transparent;
            this.label_time.Name = "label_time";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.BackColor = System.Drawing.Color.Transparent;
            this.label9.ForeColor = System.Drawing.Color.Black;
            this.label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.BackColor = System.Drawing.Color.Transparent;
            this.label10.ForeColor = System.Drawing.Color.Red;
            this.label10.Name = "label10";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.BackColor = System.Drawing.Color.Transparent;
            this.label13.ForeColor = System.Drawing.Color.Black;
            this.label13.Name = "label13";
            // 
            // button_save_preview
            // 
            resources.ApplyResources(this.button_save_preview, "button_save_preview");
            this.button_save_preview.Name = "button_save_preview";
            this.button_save_preview.UseVisualStyleBackColor = true;
            this.button_save_preview.Click += new System.EventHandler(this.button_save_preview_Click);
            // 
            // button_finish
            // 
            resources.ApplyResources(this.button_finish, "button_finish");
            this.button_finish.Name = "button_finish";
            this.button_finish.UseVisualStyleBackColor = true;
            this.button_finish.Click += new System.EventHandler(this.button_Click);
            // 
            // button_process_2nd
            // 
            resources.ApplyResources(this.button_process_2nd, "button_process_2nd");
            this.button_process_2nd.Name = "button_process_2nd";
            this.button_process_2nd.UseVisualStyleBackColor = true;
            this.button_process_2nd.Click += new System.EventHandler(this.button_Click);
            // 
            // button_update_2th
            // 
            resources.ApplyResources(this.button_update_2th, "button_update_2th");
            this.button_update_2th.Name = "button_update_2th";
            this.button_update_2th.UseVisualStyleBackColor = true;
            this.button_update_2th.Click += new System.EventHandler(this.button_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.ForeColor = System.Drawing.Color.Red;
            this.label2.Name = "label2";
            // 
            // button_snapshot_2nd
            // 
            resources.ApplyResources(this.button_snapshot_2nd, "button_snapshot_2nd");
            this.button_snapshot_2nd.Name = "button_snapshot_2nd";
            this.button_snapshot_2nd.UseVisualStyleBackColor = true;
            this.button_snapshot_2nd.Click += new System.EventHandler(this.button_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Name = "label5";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Name = "label1";
            // 
            // button_chinese
            // 
            resources.ApplyResources(this.button_chinese, "button_chinese");
            this.button_chinese.Name = "button_chinese";
            this.button_chinese.UseVisualStyleBackColor = true;
            this.button_chinese.Click += new System.EventHandler(this.button_chinese_Click);
            // 
            // button_english
            // 
            resources.ApplyResources(this.button_english, "button_english");
            this.button_english.Name = "button_english";
            this.button_english.UseVisualStyleBackColor = true;
            this.button_english.Click += new System.EventHandler(this.button_english_Click);
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.BackColor = System.Drawing.Color.White;
            this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Name = "label4";
            // 
            // textBox_S
            // 
            resources.ApplyResources(this.textBox_S, "textBox_S");
            this.textBox_S.Name = "textBox_S";
            // 
            // button_reset
            // 
            resources.ApplyResources(this.button_reset, "button_reset");
            this.button_reset.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(
            128)))), ((int)(((byte)(128)))));
            this.button_reset.Name = "button_reset";
            this.button_reset.UseVisualStyleBackColor = false;
            this.button_reset.Click += new System.EventHandler(this.button_Click);
            // 
            // button_download_file
            // 
            resources.ApplyResources(this.button_download_file, "button_download_file");
            this.button_download_file.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(
            255)))), ((int)(((byte)(255)))));
            this.button_download_file.Name = "button_download_file";
            this.button_download_file.UseVisualStyleBackColor = false;
            this.button_download_file.Click += new System.EventHandler(this.button_Click);
            // 
            // button_upload_file
            // 
            resources.ApplyResources(this.button_upload_file, "button_upload_file");
            this.button_upload_file.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(
            255)))), ((int)(((byte)(255)))));
            this.button_upload_file.Name = "button_upload_file";
            this.button_upload_file.UseVisualStyleBackColor = false;
            this.button_upload_file.Click += new System.EventHandler(this.button_Click);
            // 
            // Form
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button_upload_file);
            this.Controls.Add(this.button_download_file);
            this.Controls.Add(this.button_reset);
            this.Controls.Add(this.textBox_S);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button_english);
            this.Controls.Add(this.button_chinese);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.button_snapshot_2nd);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button_finish);
            this.Controls.Add(this.button_save_preview);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label_time);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox_exposure);
            this.Controls.Add(this.button_update_2th);
            this.Controls.Add(this.button_process_2nd);
            this.Controls.Add(this.button_snapshot);
            this.Controls.Add(this.button_upload);
            this.Controls.Add(this.button_generate);
            this.Controls.Add(this.button_process);
            this.Controls.Add(this.button_connect);
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.pictureBox);
            this.Name = "Form";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.ListBox listBox;
        private System.Windows.Forms.Button button_connect;
        private System.Windows.Forms.Button button_process;
        private System.Windows.Forms.Button button_generate;
        private System.Windows.Forms.Button button_upload;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_exposure;
        private System.Windows.Forms.Button button_snapshot;
        private System.Windows.Forms.Label label_time;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Button button_save_preview;
        private System.Windows.Forms.Button button_finish;
        private System.Windows.Forms.Button button_process_2nd;
        private System.Windows.Forms.Button button_update_2th;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button_snapshot_2nd;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_chinese;
        private System.Windows.Forms.Button button_english;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_S;
        private System.Windows.Forms.Button button_reset;
        private System.Windows.Forms.Button button_download_file;
        private System.Windows.Forms.Button button_upload_file;
    }
}
