/*
 * Modal dialog shown before processing that asks the operator whether the slats were removed,
 * using an image and two red labels. The OK button sets DialogResult.OK and the cancel button sets
 * DialogResult.Cancel, and both then close the form, so a caller using ShowDialog gets the answer
 * as its return value.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FirstCorrect_GUI
{
    public class FormWarn : System.Windows.Forms.Form
    {
        private IContainer components;
        private PictureBox pictureBox1;
        private Button button_cancle;
        private Button button_ok;
        private Label label1;
        private Label label2;

        public FormWarn()
        {
            InitializeComponent();
        }

        private void button_ok_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_cancle_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            pictureBox1 = new PictureBox();
            button_cancle = new Button();
            button_ok = new Button();
            label1 = new Label();
            label2 = new Label();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            SuspendLayout();
            // 
            // pictureBox1
            // 
            pictureBox1.BackColor = Color.White;
            pictureBox1.BackgroundImage = Properties.Resources._2fe1758fbde0a30993f007a47f494277;
            pictureBox1.BackgroundImageLayout = ImageLayout.Center;
            pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            pictureBox1.Location = new Point(13, 13);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(706, 468);
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // 
            // button_cancle
            // 
            button_cancle.Font = new Font("宋体", 26.25F, FontStyle.Bold, GraphicsUnit.Point, 134);
            button_cancle.Location = new Point(209, 541);
            button_cancle.Name = "button_cancle";
            button_cancle.Size = new Size(341, 67);
            button_cancle.TabIndex = 1;
            button_cancle.Text = "没拆呢！/NO!";
            button_cancle.UseVisualStyleBackColor = true;
            button_cancle.Click += new System.EventHandler(button_cancle_Click);
            // 
            // button_ok
            // 
            button_ok.Location = new Point(561, 12);
            button_ok.Name = "button_ok";
            button_ok.Size = new Size(158, 41);
            button_ok.TabIndex = 2;
            button_ok.Text = "  确认拆了!\r\nYes, slats removed!";
            button_ok.UseVisualStyleBackColor = true;
            button_ok.Click += new System.EventHandler(button_ok_Click);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("宋体", 25.8F, FontStyle.Bold, GraphicsUnit.Point, 134);
            label1.ForeColor = Color.Red;
            label1.Location = new Point(245, 437);
            label1.Name = "label1";
            label1.Size = new Size(290, 44);
            label1.TabIndex = 3;
            label1.Text = "刀条拆了吗？\r\n";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("宋体", 25.8F, FontStyle.Bold, GraphicsUnit.Point, 134);
            label2.ForeColor = Color.Red;
            label2.Location = new Point(59, 481);
            label2.Name = "label2";
            label2.Size = new Size(641, 44);
            label2.TabIndex = 4;
            label2.Text = "Have you removed the slats?";
            // 
            // FormWarn
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(742, 620);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(button_ok);
            Controls.Add(button_cancle);
            Controls.Add(pictureBox1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "FormWarn";
            Text = "FormWarn";
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
