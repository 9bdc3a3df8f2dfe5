using System;
using System.Windows.Forms;

namespace RaytracerGUI
{
    /// <summary>
    /// Hauptfenster: lädt eine Szene, zeigt ihre Objekte und ihr Bild
    /// </summary>
    class MainWindow : Form
    {
        private Scene scene;
        internal ListBox objektListe = new ListBox();
        internal PictureBox bild = new PictureBox();

        public MainWindow(string[] args)
        {
            Text = "Raytracer";
            ClientSize = new System.Drawing.Size(800, 500);

            bild.Dock = DockStyle.Fill;
            objektListe.Dock = DockStyle.Left;
            objektListe.Width = 200;

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem datei = new ToolStripMenuItem("Datei");
            datei.DropDownItems.Add("Szene öffnen…", null, SzeneOeffnen);
            menu.Items.Add(datei);

            Controls.Add(bild);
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
                Rendern();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fehler beim Laden");
            }
        }

        // Bild in der Größe der PictureBox berechnen
        private void Rendern()
        {
            Cursor = Cursors.WaitCursor;
            bild.Image = Raytracer.Render(scene, bild.Width, bild.Height);
            Cursor = Cursors.Default;
        }
    }
}
