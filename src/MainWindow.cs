/*
 * Builds a window with an object list, x/y/z offset fields and a move button on the left, and the
 * rendered image filling the rest. A scene comes either from the first command-line argument or
 * from the Datei menu. Both paths go through SzeneLaden, which replaces the scene, refills the
 * list and renders. The list holds the scene's own object instances, so moving the selected one
 * changes the scene that Rendern draws next.
 */
using System;
using System.Windows.Forms;

namespace RaytracerGUI
{
    /// <summary>
    /// Hauptfenster: lädt eine Szene, zeigt ihre Objekte und ihr Bild und verschiebt Objekte
    /// </summary>
    class MainWindow : Form
    {
        /// <summary>
        /// Assigned only when the Scene constructor returns, so a failed load keeps the previous
        /// scene and list.
        /// </summary>
        private Scene scene;
        /// <summary>
        /// The tests set and read these controls directly.
        /// </summary>
        internal ListBox objektListe = new ListBox();
        internal PictureBox bild = new PictureBox();
        internal NumericUpDown xFeld = new NumericUpDown();
        internal NumericUpDown yFeld = new NumericUpDown();
        internal NumericUpDown zFeld = new NumericUpDown();
        internal Button verschiebenKnopf = new Button();

        public MainWindow(string[] args)
        {
            Text = "Raytracer";
            ClientSize = new System.Drawing.Size(800, 500);

            bild.Dock = DockStyle.Fill;
            // Links: Liste der Objekte, darunter x, y, z und der Knopf zum Verschieben
            FlowLayoutPanel links = new FlowLayoutPanel();
            links.Dock = DockStyle.Left;
            links.Width = 200;
            objektListe.Size = new System.Drawing.Size(190, 300);
            links.Controls.Add(objektListe);
            // Each field allows -1000 to 1000 with two decimals; the three values together form
            // the offset vector.
            foreach (NumericUpDown feld in new[] { xFeld, yFeld, zFeld })
            {
                feld.DecimalPlaces = 2;
                feld.Minimum = -1000;
                feld.Maximum = 1000;
                feld.Width = 58;
                links.Controls.Add(feld);
            }
            verschiebenKnopf.Text = "Verschieben";
            verschiebenKnopf.AutoSize = true;
            verschiebenKnopf.Click += Verschieben;
            links.Controls.Add(verschiebenKnopf);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem datei = new ToolStripMenuItem("Datei");
            datei.DropDownItems.Add("Szene öffnen…", null, SzeneOeffnen);
            menu.Items.Add(datei);

            // bild is added before the panel and menu so that, under WinForms docking, Fill takes
            // only the space the left panel and top menu leave.
            Controls.Add(bild);
            Controls.Add(links);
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
                // Cleared before the refill so only the new scene's objects remain; their ToString
                // supplies the text shown.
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

        // Ausgewähltes Objekt verschieben und neu rendern
        private void Verschieben(object sender, EventArgs e)
        {
            // With nothing selected, as yields null and the click does nothing.
            RaytracerObject objekt = objektListe.SelectedItem as RaytracerObject;
            if (objekt != null)
            {
                objekt.Verschieben(new Vector3D((double)xFeld.Value, (double)yFeld.Value, (double)zFeld.Value));
                Rendern();
            }
        }

        // Bild in der Größe der PictureBox berechnen
        private void Rendern()
        {
            Cursor = Cursors.WaitCursor;
            // Renders synchronously at the PictureBox's current size, so the window does not
            // respond until the image is done.
            bild.Image = Raytracer.Render(scene, bild.Width, bild.Height);
            Cursor = Cursors.Default;
        }
    }
}
