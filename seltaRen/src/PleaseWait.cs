namespace seltaRen
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Modales Popup zum anzeigen von Fortschrittsketten. Die Form lässt sich vor dem schließen nicht nutzen.
    /// </summary>
    public class PleaseWait : Form
    {
        #region DESIGNER-GENERATED
        private System.Windows.Forms.Label info;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Konstruktor, der die Hauptform entgegennimmt
        /// </summary>
        /// <param name="parent">
        /// Die Hauptform zum zentrieren
        /// </param>
        public PleaseWait(Form parent)
        {
            // Must run first, because the centering below reads this.Size, which
            // InitializeComponent sets.
            InitializeComponent();
            // zentrieren
            Point place = new Point();
            // Centers over the parent with integer division. A parent at X 100 and 800 wide and a
            // dialog 385 wide give 100 + 415 / 2 = 307.
            place.X = parent.Location.X + (parent.Size.Width  - this.Size.Width ) / 2;
            place.Y = parent.Location.Y + (parent.Size.Height - this.Size.Height) / 2;
            // Honored because StartPosition is Manual. It uses the parent's outer bounds, not its
            // client area.
            Location = place;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.info = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // info
            // 
            this.info.AutoSize = true;
            this.info.Location = new System.Drawing.Point(12, 19);
            this.info.Name = "info";
            this.info.Size = new System.Drawing.Size(160, 13);
            this.info.TabIndex = 0;
            this.info.Text = "Bitte warten Sie einen Moment...";
            this.info.UseWaitCursor = true;
            // 
            // PleaseWait
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(379, 73);
            this.ControlBox = false;
            this.Controls.Add(this.info);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MinimumSize = new System.Drawing.Size(381, 75);
            this.Name = "PleaseWait";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "selriTo Upload";
            this.TopMost = true;
            this.UseWaitCursor = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
