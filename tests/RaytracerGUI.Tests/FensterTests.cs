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
    }
}
