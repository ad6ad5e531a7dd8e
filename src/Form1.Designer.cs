namespace DayZED2
{
    partial class Form1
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
            this.buttonLoadGroupPos = new System.Windows.Forms.Button();
            this.buttonLoadSpawnPoints = new System.Windows.Forms.Button();
            this.buttonLoadMap = new System.Windows.Forms.Button();
            this.buttonShowMap = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonLoadGroupPos
            // 
            this.buttonLoadGroupPos.Location = new System.Drawing.Point(12, 12);
            this.buttonLoadGroupPos.Name = "buttonLoadGroupPos";
            this.buttonLoadGroupPos.Size = new System.Drawing.Size(260, 28);
            this.buttonLoadGroupPos.Text = "mapgrouppos.xml laden";
            this.buttonLoadGroupPos.Click += new System.EventHandler(this.buttonLoadGroupPos_Click);
            // 
            // buttonLoadSpawnPoints
            // 
            this.buttonLoadSpawnPoints.Location = new System.Drawing.Point(12, 46);
            this.buttonLoadSpawnPoints.Name = "buttonLoadSpawnPoints";
            this.buttonLoadSpawnPoints.Size = new System.Drawing.Size(260, 28);
            this.buttonLoadSpawnPoints.Text = "cfgplayerspawnpoints.xml laden";
            this.buttonLoadSpawnPoints.Click += new System.EventHandler(this.buttonLoadSpawnPoints_Click);
            // 
            // buttonLoadMap
            // 
            this.buttonLoadMap.Location = new System.Drawing.Point(12, 80);
            this.buttonLoadMap.Name = "buttonLoadMap";
            this.buttonLoadMap.Size = new System.Drawing.Size(260, 28);
            this.buttonLoadMap.Text = "Kartenbild laden";
            this.buttonLoadMap.Click += new System.EventHandler(this.buttonLoadMap_Click);
            // 
            // buttonShowMap
            // 
            this.buttonShowMap.Location = new System.Drawing.Point(12, 114);
            this.buttonShowMap.Name = "buttonShowMap";
            this.buttonShowMap.Size = new System.Drawing.Size(260, 28);
            this.buttonShowMap.Text = "Karte anzeigen";
            this.buttonShowMap.Click += new System.EventHandler(this.buttonShowMap_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(12, 150);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(260, 40);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(284, 200);
            this.Controls.Add(this.buttonLoadGroupPos);
            this.Controls.Add(this.buttonLoadSpawnPoints);
            this.Controls.Add(this.buttonLoadMap);
            this.Controls.Add(this.buttonShowMap);
            this.Controls.Add(this.labelStatus);
            this.Name = "Form1";
            this.Text = "DayZED";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonLoadGroupPos;
        private System.Windows.Forms.Button buttonLoadSpawnPoints;
        private System.Windows.Forms.Button buttonLoadMap;
        private System.Windows.Forms.Button buttonShowMap;
        private System.Windows.Forms.Label labelStatus;
    }
}
