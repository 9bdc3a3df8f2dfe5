using System;
using System.Windows.Forms;

namespace RaytracerGUI
{
    /// <summary>
    /// Hauptfenster: lädt eine Szene und zeigt ihre Objekte
    /// </summary>
    class MainWindow : Form
    {
        private Scene scene;
        internal ListBox objektListe = new ListBox();

        public MainWindow(string[] args)
        {
            Text = "Raytracer";
            ClientSize = new System.Drawing.Size(800, 500);

            objektListe.Dock = DockStyle.Left;
            objektListe.Width = 200;

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem datei = new ToolStripMenuItem("Datei");
            datei.DropDownItems.Add("Szene öffnen…", null, SzeneOeffnen);
            menu.Items.Add(datei);

            Controls.Add(objektListe);
            Controls.Add(menu);
            MainMenuStrip = menu;

            if (args.Length > 0)
            {
                SzeneLaden(args[0]);
            }
        }

        private void SzeneOeffnen(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Szene (*.xml)|*.xml";
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                SzeneLaden(dialog.FileName);
            }
        }

        // Fehler beim Laden werden angezeigt, das Fenster bleibt offen
        private void SzeneLaden(string pfad)
        {
            try
            {
                scene = new Scene(pfad);
                objektListe.Items.Clear();
                foreach (RaytracerObject objekt in scene.Objects)
                {
                    objektListe.Items.Add(objekt);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fehler beim Laden");
            }
        }
    }
}
