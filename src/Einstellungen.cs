/*
 * Shows Properties.Settings.Default in a property grid that edits the object directly, so changes
 * apply at once; closing the window then saves them.
 */
using System;
using System.Windows.Forms;

namespace Dalrono
{
    /// <summary>
    /// The settings window (F1): every setting can be edited and is saved when the window is
    /// closed.
    /// </summary>
    public class Einstellungen : Form
    {
        private PropertyGrid eigenschaften;

        public Einstellungen()
        {
            InitializeComponent();
            eigenschaften.SelectedObject = Properties.Settings.Default;
        }

        private void Einstellungen_FormClosed(object sender, FormClosedEventArgs e)
        {
            // This runs however the window is closed; the overriding Save sets every value once
            // before it writes them.
            Properties.Settings.Default.Save();
        }

        private void InitializeComponent()
        {
            this.eigenschaften = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // eigenschaften
            // 
            this.eigenschaften.Dock = System.Windows.Forms.DockStyle.Fill;
            this.eigenschaften.Name = "eigenschaften";
            // 
            // Einstellungen
            // 
            this.ClientSize = new System.Drawing.Size(800, 700);
            this.Controls.Add(this.eigenschaften);
            this.Name = "Einstellungen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Einstellungen";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Einstellungen_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
