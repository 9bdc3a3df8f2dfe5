/*
 * Checks the main window end to end, with the example scene given as a command-line argument. The
 * constructor already fills the list and image, and the move button shifts only a selected object.
 */
using System.IO;
using Xunit;

namespace RaytracerGUI.Tests
{
    // Läuft unter Xvfb (xvfb-run -a dotnet test)
    public class FensterTests
    {
        [Fact]
        public void FensterZeigtObjekteUndBildDerSzene()
        {
            using (MainWindow fenster = new MainWindow(new[] { Path.Combine(SzeneTests.Beispiel, "szene.xml") }))
            {
                Assert.Equal(3, fenster.objektListe.Items.Count);
                Assert.Equal("Wuerfel: Triangle Mesh", fenster.objektListe.Items[0].ToString());
                Assert.NotNull(fenster.bild.Image);
            }
        }

        [Fact]
        public void KnopfVerschiebtAusgewaehltesObjekt()
        {
            using (MainWindow fenster = new MainWindow(new[] { Path.Combine(SzeneTests.Beispiel, "szene.xml") }))
            {
                fenster.Show();
                RaytracerObject wuerfel = (RaytracerObject)fenster.objektListe.Items[0];
                // Two downward rays 1.5 apart in x, matching the x offset set below.
                Ray vorher = new Ray(new Vector3D(-0.7, 5, 0.3), new Vector3D(0, -1, 0));
                Ray nachher = new Ray(new Vector3D(0.8, 5, 0.3), new Vector3D(0, -1, 0));
                Vector3D punkt, normale;
                fenster.xFeld.Value = 1.5m;

                // Ohne Auswahl bewegt sich nichts
                fenster.verschiebenKnopf.PerformClick();
                // Still t = 3 to nine digits: with no selection, the click moved nothing.
                Assert.Equal(3, wuerfel.Intersects(vorher, out punkt, out normale), 9);

                object altesBild = fenster.bild.Image;
                fenster.objektListe.SelectedIndex = 0;
                fenster.verschiebenKnopf.PerformClick();
                // After the move, the old ray misses and the shifted one hits at the same t, so
                // the cube moved exactly 1.5 in x; NotSame shows that a new image was set.
                Assert.Equal(double.PositiveInfinity, wuerfel.Intersects(vorher, out punkt, out normale));
                Assert.Equal(3, wuerfel.Intersects(nachher, out punkt, out normale), 9);
                Assert.NotSame(altesBild, fenster.bild.Image);
            }
        }
    }
}
