namespace seltaRen
{
    partial class selriToProgressBar
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(selriToProgressBar));
            this.lbMessage = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.pbAbort = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbMessage
            // 
            this.lbMessage.AutoSize = true;
            this.lbMessage.Location = new System.Drawing.Point(3, 0);
            this.lbMessage.MinimumSize = new System.Drawing.Size(444, 40);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(444, 40);
            this.lbMessage.TabIndex = 0;
            this.lbMessage.Text = "...";
            // 
            // progressBar1
            // 
            this.progressBar1.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.progressBar1.Location = new System.Drawing.Point(6, 50);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(444, 23);
            this.progressBar1.TabIndex = 1;
            // 
            // pbAbort
            // 
            this.pbAbort.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.pbAbort.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pbAbort.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbAbort.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pbAbort.ForeColor = System.Drawing.Color.Black;
            this.pbAbort.Location = new System.Drawing.Point(375, 79);
            this.pbAbort.Name = "pbAbort";
            this.pbAbort.Size = new System.Drawing.Size(75, 23);
            this.pbAbort.TabIndex = 2;
            this.pbAbort.Text = "Abort";
            this.pbAbort.UseVisualStyleBackColor = true;
            this.pbAbort.Click += new System.EventHandler(this.pbAbort_Click);
            // 
            // selriToProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(462, 109);
            this.Controls.Add(this.pbAbort);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lbMessage);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "selriToProgressBar";
            this.Text = "selriTo Upload";
            this.Shown += new System.EventHandler(this.doThis);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lbMessage;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button pbAbort;
    }
}
