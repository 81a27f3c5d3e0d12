/*
 * Shows the given text in large type, centred, in a window that stays on top, above a 120-pixel OK
 * button that closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dalrono
{
    /// <summary>
    /// Shows an error message; the button below it closes the window.
    /// </summary>
    public class Fehler : Form
    {
        private Label meldung;
        private Button schließen;

        public Fehler(string text)
        {
            InitializeComponent();
            // This is set after InitializeComponent, which creates the label.
            meldung.Text = text;
        }

        private void Schließen_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.meldung = new System.Windows.Forms.Label();
            this.schließen = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // meldung
            // 
            this.meldung.Dock = System.Windows.Forms.DockStyle.Fill;
            this.meldung.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 15F);
            this.meldung.Name = "meldung";
            this.meldung.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // schließen
            // 
            this.schließen.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.schließen.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 15F);
            this.schließen.Height = 120;
            this.schließen.Name = "schließen";
            this.schließen.Text = "OK";
            this.schließen.Click += new System.EventHandler(this.Schließen_Click);
            // 
            // Fehler
            // 
            this.ClientSize = new System.Drawing.Size(800, 400);
            this.Controls.Add(this.meldung);
            this.Controls.Add(this.schließen);
            this.Name = "Fehler";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Fehler";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
