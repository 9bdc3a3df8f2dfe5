using System;
using System.IO;
using Xunit;

namespace RaytracerGUI.Tests
{
    public class SzeneTests
    {
        internal static readonly string Beispiel = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "beispiel");

        private static Scene Laden(string xml)
        {
            string pfad = Path.Combine(Beispiel, "test-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(pfad, xml);
            try
            {
                return new Scene(pfad);
            }
            finally
            {
                File.Delete(pfad);
            }
        }

        [Fact]
        public void SzeneLiestMaterialienUndNetze()
        {
            Scene scene = new Scene(Path.Combine(Beispiel, "szene.xml"));

            Assert.Equal("rot", scene.GetMaterialByName("rot").Name);
            Assert.Null(scene.GetMaterialByName("gibtsnicht"));
            Assert.Equal(new[] { "Wuerfel: Triangle Mesh", "Boden: Triangle Mesh", "Oktaeder: Triangle Mesh" },
                         scene.Objects.ConvertAll(o => o.ToString()));
            Assert.Same(scene.GetMaterialByName("spiegel"), scene.Objects[1].Material);
            Assert.Same(scene.GetMaterialByName("rot"), scene.Objects[2].Material);
        }

        [Fact]
        public void UnbekanntesMaterialUndFehlenderPfad()
        {
            Scene scene = Laden("<scene><mesh path=\"oktaeder.obj\" material=\"gibtsnicht\"/></scene>");
            Assert.Equal("DefaultMaterial", scene.Objects[0].Material.Name);

            Exception ex = Assert.Throws<Exception>(() => Laden("<scene><mesh material=\"rot\"/></scene>"));
            Assert.Equal("Error in ReadObjFile(): No filename defined", ex.Message);
        }

        [Fact]
        public void StrahlTrifftNetz()
        {
            Scene scene = new Scene(Path.Combine(Beispiel, "szene.xml"));
            RaytracerObject wuerfel = scene.Objects[0];
            Vector3D punkt, normale;

            // Von oben auf den Würfel (12 Dreiecke, der Boxbaum teilt sich)
            double t = wuerfel.Intersects(new Ray(new Vector3D(0.5, 5, 0.3), new Vector3D(0, -1, 0)), out punkt, out normale);
            Assert.Equal(3, t, 9);
            Assert.Equal(2.01, punkt.Y, 9);
            Assert.Equal(1, normale.Y, 9);

            // Daneben
            t = wuerfel.Intersects(new Ray(new Vector3D(1.5, 5, 0.3), new Vector3D(0, -1, 0)), out punkt, out normale);
            Assert.Equal(double.PositiveInfinity, t);

            // Bodendreieck, dessen Kante von Ecke 0 nach Ecke 2 entlang z läuft, Strahl ohne x-Anteil
            t = scene.Objects[1].Intersects(new Ray(new Vector3D(-4, 1, 4), new Vector3D(0, -1, 0)), out punkt, out normale);
            Assert.Equal(1, t, 9);
        }
    }
}
