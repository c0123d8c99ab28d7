namespace Cysavex.Utilities.PDF {
    partial class FormMain {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.lstViewLog = new System.Windows.Forms.ListView();
            this.colMessaggio = new System.Windows.Forms.ColumnHeader();
            this.btnAnnulla = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstViewLog
            // 
            this.lstViewLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lstViewLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colMessaggio });
            this.lstViewLog.Location = new System.Drawing.Point(8, 8);
            this.lstViewLog.Name = "lstViewLog";
            this.lstViewLog.Size = new System.Drawing.Size(584, 320);
            this.lstViewLog.View = System.Windows.Forms.View.Details;
            this.colMessaggio.Text = "Messaggio";
            this.colMessaggio.Width = 560;
            // 
            // btnAnnulla
            // 
            this.btnAnnulla.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAnnulla.Location = new System.Drawing.Point(512, 336);
            this.btnAnnulla.Name = "btnAnnulla";
            this.btnAnnulla.Size = new System.Drawing.Size(80, 24);
            this.btnAnnulla.Text = "Annulla";
            this.btnAnnulla.Click += new System.EventHandler(this.btnAnnulla_Click);
            // 
            // FormMain
            // 
            this.ClientSize = new System.Drawing.Size(600, 368);
            this.Controls.Add(this.lstViewLog);
            this.Controls.Add(this.btnAnnulla);
            this.Name = "FormMain";
            this.Text = "Conversione PDF in PDF/A";
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView lstViewLog;
        private System.Windows.Forms.ColumnHeader colMessaggio;
        private System.Windows.Forms.Button btnAnnulla;
    }
}
