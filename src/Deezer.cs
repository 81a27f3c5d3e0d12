using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Dalrono
{
    /// <summary>
    /// Updates the stored Deezer data: the checksum of the album list that Deezervergleich has
    /// just saved is copied into deezercheck. With true this happens as soon as the window is
    /// shown; afterwards the window closes.
    /// </summary>
    public class Deezer : Form
    {
        private Label hinweis;
        private bool sofort;

        public Deezer(bool sofort)
        {
            InitializeComponent();
            this.sofort = sofort;
        }

        private void Deezer_Shown(object sender, EventArgs e)
        {
            if (sofort)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ObdatixDeezer", "deezeralben.xml"));
                Properties.Settings.Default.deezercheck = xmlDoc.SelectSingleNode("//root/checksum").InnerText;
                Properties.Settings.Default.Save();
                this.Close();
            }
        }

        private void InitializeComponent()
        {
            this.hinweis = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // hinweis
            // 
            this.hinweis.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hinweis.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 15F);
            this.hinweis.Name = "hinweis";
            this.hinweis.Text = "Die Deezer-Daten werden aktualisiert.";
            this.hinweis.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Deezer
            // 
            this.ClientSize = new System.Drawing.Size(600, 200);
            this.Controls.Add(this.hinweis);
            this.Name = "Deezer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Deezer";
            this.Shown += new System.EventHandler(this.Deezer_Shown);
            this.ResumeLayout(false);
        }
    }
}
