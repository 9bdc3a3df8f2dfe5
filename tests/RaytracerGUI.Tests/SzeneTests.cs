/*
 * Tests scene loading, material lookup and mesh intersection against the files in the beispiel
 * folder next to the test binaries. Laden writes a throwaway scene file into that folder so
 * relative mesh paths resolve there, loads it and deletes it. FensterTests and RenderTests reuse
 * Beispiel.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace RaytracerGUI.Tests
{
    public class SzeneTests
    {
        internal static readonly string Beispiel = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "beispiel");

        private static Scene Laden(string xml)
        {
            // A GUID keeps the name unique. The file goes into Beispiel because Scene resolves
            // mesh paths against the scene file's folder.
            string pfad = Path.Combine(Beispiel, "test-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(pfad, xml);
            try
            {
                return new Scene(pfad);
            }
            finally
            {
                // Runs even when the constructor throws; the exception still reaches the caller,
                // which UnbekanntesMaterialUndFehlenderPfad relies on.
                File.Delete(pfad);
            }
        }

        [Fact]
        public void SzeneLiestMaterialienUndNetze()
        {
            // Mit Komma als Dezimaltrennzeichen
            CultureInfo kultur = CultureInfo.CurrentCulture;
            // de-DE uses a comma as decimal separator, so this checks that parsing ignores the
            // current culture; finally restores it.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Scene scene;
            try
            {
                scene = new Scene(Path.Combine(Beispiel, "szene.xml"));
            }
            finally
            {
                CultureInfo.CurrentCulture = kultur;
            }
            Assert.Equal(26, scene.GetMaterialByName("rot").AmbientColor.ToColor().R);

            Assert.Equal("rot", scene.GetMaterialByName("rot").Name);
            Assert.Null(scene.GetMaterialByName("gibtsnicht"));
            Assert.Equal(new[] { "Wuerfel: Triangle Mesh", "Boden: Triangle Mesh", "Oktaeder: Triangle Mesh" },
                         scene.Objects.ConvertAll(o => o.ToString()));
            // Same instance, not an equal copy.
            Assert.Same(scene.GetMaterialByName("spiegel"), scene.Objects[1].Material);
            Assert.Same(scene.GetMaterialByName("rot"), scene.Objects[2].Material);
        }

        [Fact]
        public void UnbekanntesMaterialUndFehlenderPfad()
        {
            // The test expects an unknown material name to fall back to a material named
            // DefaultMaterial.
            Scene scene = Laden("<scene><mesh path=\"oktaeder.obj\" material=\"gibtsnicht\"/></scene>");
            Assert.Equal("DefaultMaterial", scene.Objects[0].Material.Name);

            // Assert.Throws matches the exact type, so a subclass of Exception would fail.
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
            // t is measured to the surface at y = 2, while punkt is expected 0.01 above it, on the
            // side the ray comes from.
            Assert.Equal(2.01, punkt.Y, 9);
            Assert.Equal(1, normale.Y, 9);

            // Auf die Kante, an der sich die Dreiecke beider Kind-Boxen treffen
            t = wuerfel.Intersects(new Ray(new Vector3D(-2, 3, 0.3), new Vector3D(1, -1, 0).Normalized), out punkt, out normale);
            // t = √2 puts the hit at (-1, 2, 0.3).
            Assert.Equal(Math.Sqrt(2), t, 9);

            // Daneben
            t = wuerfel.Intersects(new Ray(new Vector3D(1.5, 5, 0.3), new Vector3D(0, -1, 0)), out punkt, out normale);
            Assert.Equal(double.PositiveInfinity, t);

            // Bodendreieck, dessen Kante von Ecke 0 nach Ecke 2 entlang z läuft, Strahl ohne x-Anteil
            t = scene.Objects[1].Intersects(new Ray(new Vector3D(-4, 1, 4), new Vector3D(0, -1, 0)), out punkt, out normale);
            // Starting at y = 1, t = 1 puts the floor at y = 0.
            Assert.Equal(1, t, 9);

            // Von unten: der Punkt bleibt auf der Seite des Strahls
            scene.Objects[1].Intersects(new Ray(new Vector3D(-4, -1, 4), new Vector3D(0, 1, 0)), out punkt, out normale);
            // From below, punkt sits 0.01 under the floor, again on the ray's side.
            Assert.Equal(-0.01, punkt.Y, 9);
        }

        [Fact]
        public void ObjOhneGruppeMitTexturindexUndLeerzeichen()
        {
            string name = "ohnegruppe-" + Guid.NewGuid();
            string obj = Path.Combine(Beispiel, name + ".obj");
            // Double spaces, a vt line and v/vt face indices; the triangle lies in the plane y =
            // 0.
            File.WriteAllText(obj, "v  -1 0 -1\nv 1 0 -1\nv 0  0 1\nvt 0 0\nf 1/1  2/1 3/1\n");
            try
            {
                Scene scene = Laden("<scene><mesh path=\"" + name + ".obj\"/></scene>");
                // Without a group, the object is named after the file without its extension.
                Assert.Equal(name + ": Triangle Mesh", scene.Objects[0].ToString());
                Vector3D punkt, normale;
                Assert.Equal(1, scene.Objects[0].Intersects(new Ray(new Vector3D(0, 1, 0), new Vector3D(0, -1, 0)), out punkt, out normale), 9);
            }
            finally
            {
                File.Delete(obj);
            }
        }
    }
}
