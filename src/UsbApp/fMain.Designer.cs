namespace UsbApp
{
    partial class fMain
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fMain));
            this.pLogo = new System.Windows.Forms.PictureBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolSSStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tSequenceTimer = new System.Windows.Forms.Timer(this.components);
            this.tUSBTimeout = new System.Windows.Forms.Timer(this.components);
            this.bBrowseApplicationFile = new System.Windows.Forms.PictureBox();
            this.bFlashApplicationFile = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pFlashProgress = new System.Windows.Forms.ProgressBar();
            this.lStatus = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.usb = new LibHid.UsbHidPort(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pLogo)).BeginInit();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bBrowseApplicationFile)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bFlashApplicationFile)).BeginInit();
            this.SuspendLayout();
            // 
            // pLogo
            // 
            this.pLogo.Image = ((System.Drawing.Image)(resources.GetObject("pLogo.Image")));
            this.pLogo.Location = new System.Drawing.Point(57, 132);
            this.pLogo.Name = "pLogo";
            this.pLogo.Size = new System.Drawing.Size(150, 75);
            this.pLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pLogo.TabIndex = 43;
            this.pLogo.TabStop = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolSSStatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 260);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(261, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.Stretch = false;
            this.statusStrip1.TabIndex = 44;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolSSStatus
            // 
            this.toolSSStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.toolSSStatus.ForeColor = System.Drawing.Color.Black;
            this.toolSSStatus.Name = "toolSSStatus";
            this.toolSSStatus.Size = new System.Drawing.Size(110, 17);
            this.toolSSStatus.Text = "USB : Not Connected";
            // 
            // tSequenceTimer
            // 
            this.tSequenceTimer.Interval = 200;
            this.tSequenceTimer.Tick += new System.EventHandler(this.tSequenceTimer_Tick);
            // 
            // tUSBTimeout
            // 
            this.tUSBTimeout.Interval = 2000;
            this.tUSBTimeout.Tick += new System.EventHandler(this.tUSBTimeout_Tick);
            // 
            // bBrowseApplicationFile
            // 
            this.bBrowseApplicationFile.Image = ((System.Drawing.Image)(resources.GetObject("bBrowseApplicationFile.Image")));
            this.bBrowseApplicationFile.Location = new System.Drawing.Point(76, 27);
            this.bBrowseApplicationFile.Name = "bBrowseApplicationFile";
            this.bBrowseApplicationFile.Size = new System.Drawing.Size(30, 30);
            this.bBrowseApplicationFile.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.bBrowseApplicationFile.TabIndex = 46;
            this.bBrowseApplicationFile.TabStop = false;
            this.bBrowseApplicationFile.Click += new System.EventHandler(this.bBrowseApplicationFile_Click);
            // 
            // bFlashApplicationFile
            // 
            this.bFlashApplicationFile.Image = ((System.Drawing.Image)(resources.GetObject("bFlashApplicationFile.Image")));
            this.bFlashApplicationFile.Location = new System.Drawing.Point(146, 27);
            this.bFlashApplicationFile.Name = "bFlashApplicationFile";
            this.bFlashApplicationFile.Size = new System.Drawing.Size(30, 30);
            this.bFlashApplicationFile.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.bFlashApplicationFile.TabIndex = 47;
            this.bFlashApplicationFile.TabStop = false;
            this.bFlashApplicationFile.Click += new System.EventHandler(this.bFlashApplicationFile_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(76, 62);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 13);
            this.label1.TabIndex = 50;
            this.label1.Text = "Open";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(143, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 13);
            this.label2.TabIndex = 51;
            this.label2.Text = "Flash";
            // 
            // pFlashProgress
            // 
            this.pFlashProgress.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.pFlashProgress.Location = new System.Drawing.Point(57, 106);
            this.pFlashProgress.Maximum = 1000;
            this.pFlashProgress.Name = "pFlashProgress";
            this.pFlashProgress.Size = new System.Drawing.Size(149, 12);
            this.pFlashProgress.TabIndex = 52;
            this.pFlashProgress.Value = 50;
            // 
            // lStatus
            // 
            this.lStatus.AutoSize = true;
            this.lStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lStatus.ForeColor = System.Drawing.Color.Green;
            this.lStatus.Location = new System.Drawing.Point(54, 90);
            this.lStatus.Name = "lStatus";
            this.lStatus.Size = new System.Drawing.Size(139, 13);
            this.lStatus.TabIndex = 53;
            this.lStatus.Text = "Successfully flashed !!!";
            this.lStatus.Visible = false;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.Green;
            this.label3.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label3.Location = new System.Drawing.Point(207, 262);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 20);
            this.label3.TabIndex = 54;
            this.label3.Text = "Successfully flashed !!!";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label3.Visible = false;
            this.label3.Click += new System.EventHandler(this.label3_Click);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.Green;
            this.label4.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label4.Location = new System.Drawing.Point(119, 262);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(82, 20);
            this.label4.TabIndex = 55;
            this.label4.Text = "Successfully flashed !!!";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label4.Visible = false;
            // 
            // usb
            // 
            this.usb.ProductId = 0;
            this.usb.VendorId = 0;
            this.usb.OnSpecifiedDeviceArrived += new System.EventHandler(this.usb_OnSpecifiedDeviceArrived);
            this.usb.OnSpecifiedDeviceRemoved += new System.EventHandler(this.usb_OnSpecifiedDeviceRemoved);
            this.usb.OnDeviceArrived += new System.EventHandler(this.usb_OnDeviceArrived);
            this.usb.OnDeviceRemoved += new System.EventHandler(this.usb_OnDeviceRemoved);
            this.usb.OnDataRecieved += new LibHid.DataRecievedEventHandler(this.usb_OnDataRecieved);
            this.usb.OnDataSend += new System.EventHandler(this.usb_OnDataSend);
            // 
            // fMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(261, 282);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lStatus);
            this.Controls.Add(this.pFlashProgress);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.bFlashApplicationFile);
            this.Controls.Add(this.bBrowseApplicationFile);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.pLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GarroTor v1.0.4";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fMain_FormClosing);
            this.Load += new System.EventHandler(this.fMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pLogo)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bBrowseApplicationFile)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bFlashApplicationFile)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pLogo;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolSSStatus;
        private System.Windows.Forms.Timer tSequenceTimer;
        private System.Windows.Forms.Timer tUSBTimeout;
        private System.Windows.Forms.PictureBox bBrowseApplicationFile;
        private System.Windows.Forms.PictureBox bFlashApplicationFile;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ProgressBar pFlashProgress;
        private LibHid.UsbHidPort usb;
        private System.Windows.Forms.Label lStatus;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
    }
}
