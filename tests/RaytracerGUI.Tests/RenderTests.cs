using System.Drawing;
using System.IO;
using Xunit;

namespace RaytracerGUI.Tests
{
    public class RenderTests
    {
        [Fact]
        public void BildZeigtLichtSchattenUndSpiegelung()
        {
            Scene scene = new Scene(Path.Combine(SzeneTests.Beispiel, "szene.xml"));
            // The pixel coordinates below assume this 160×120 size and the example scene.
            Bitmap bild = Raytracer.Render(scene, 160, 120);

            // Hintergrund
            Assert.Equal(Color.Black.ToArgb(), bild.GetPixel(0, 0).ToArgb());

            // Beleuchtetes rotes Oktaeder: Farbton rot, heller als ambient allein
            Color rot = bild.GetPixel(128, 66);
            Assert.True(rot.G < rot.R / 4 && rot.B < rot.R / 4);
            // The lit red must exceed three times the ambient red alone.
            Assert.True(rot.R > 3 * scene.GetMaterialByName("rot").AmbientColor.ToColor().R);

            // Schatten des Würfels auf dem Boden: nur ambient (die Spiegelung sieht dort schwarz)
            Assert.Equal(scene.GetMaterialByName("spiegel").AmbientColor.ToColor().ToArgb(), bild.GetPixel(50, 68).ToArgb());

            // Der Boden spiegelt das rote Oktaeder
            Color spiegelung = bild.GetPixel(120, 100);
            Color boden = bild.GetPixel(108, 100);
            // Red minus blue isolates the reflected red from the floor's own shade, with a margin
            // of 5.
            Assert.True(spiegelung.R - spiegelung.B > boden.R - boden.B + 5);
        }
    }
}
