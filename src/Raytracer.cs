/*
 * Renders a scene by casting one ray per pixel through a pinhole camera and shading the nearest
 * hit. Treffer finds the nearest hit for primary, shadow and reflection rays alike. Farbe adds
 * ambient light, diffuse and specular terms for each light that is not blocked, and a recursive
 * reflection weighted by the material's reflection colour. Rays that hit nothing give black.
 */
using System;
using System.Drawing;

namespace RaytracerGUI
{
    /// <summary>
    /// Berechnet das Bild einer Szene: ein Strahl je Pixel, Phong-Beleuchtung, Schatten und Spiegelung
    /// </summary>
    static class Raytracer
    {
        // Höchstens so viele Spiegelungen hintereinander
        private const int maxTiefe = 3;

        public static Bitmap Render(Scene scene, int width, int height)
        {
            // Lochkamera: Blickrichtung, rechts und oben (oben ist +y)
            Vector3D vorne = (scene.CameraLookAt - scene.CameraPosition).Normalized;
            // The camera must not look along the y axis, where this cross product is zero and
            // normalising gives NaN; vorne = (0, 0, -1) gives rechts = (1, 0, 0).
            Vector3D rechts = (vorne ^ new Vector3D(0, 1, 0)).Normalized;
            Vector3D oben = rechts ^ vorne;
            // Fov is the full vertical angle in degrees, so fov·π/360 is half of it in radians and
            // hoehe is the image plane's half-height at distance 1; fov 90 gives hoehe 1, and at
            // 160×120 breite is 1.333.
            double hoehe = Math.Tan(scene.Fov * Math.PI / 360);
            double breite = hoehe * width / height;

            Bitmap bild = new Bitmap(width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Strahl durch die Mitte des Pixels
                    double px = (2 * (x + 0.5) / width - 1) * breite;
                    // Negated because bitmap row 0 is the top. At width 160, x = 0 gives px =
                    // -0.99375·breite and x = 159 gives +0.99375·breite.
                    double py = (1 - 2 * (y + 0.5) / height) * hoehe;
                    Ray strahl = new Ray(scene.CameraPosition, (vorne + px * rechts + py * oben).Normalized);
                    bild.SetPixel(x, y, Farbe(scene, strahl, 0).ToColor());
                }
            }
            return bild;
        }

        // Nächster Treffer mit t > 0, +unendlich wenn keiner
        private static double Treffer(Scene scene, Ray strahl, out Vector3D punkt, out Vector3D normale, out RaytracerObject objekt)
        {
            double tMin = double.PositiveInfinity;
            punkt = null;
            normale = null;
            objekt = null;
            foreach (RaytracerObject o in scene.Objects)
            {
                Vector3D p, n;
                double t = o.Intersects(strahl, out p, out n);
                if (t > 0 && t < tMin)
                {
                    tMin = t;
                    punkt = p;
                    normale = n;
                    objekt = o;
                }
            }
            return tMin;
        }

        private static RaytracerColor Farbe(Scene scene, Ray strahl, int tiefe)
        {
            Vector3D punkt, normale;
            RaytracerObject objekt;
            if (double.IsInfinity(Treffer(scene, strahl, out punkt, out normale, out objekt)))
            {
                return new RaytracerColor();
            }

            Material m = objekt.Material;
            // Normale zum Start des Strahls drehen
            if (normale * strahl.Direction > 0)
            {
                // Turns the normal toward the incoming ray so surfaces shade from either side: a
                // ray going (0, -1, 0) onto normal (0, -1, 0) gets (0, 1, 0).
                normale = -1 * normale;
            }
            Vector3D zumBetrachter = -1 * strahl.Direction;

            RaytracerColor farbe = m.AmbientColor;
            foreach (Light licht in scene.Lights)
            {
                Vector3D zumLicht = licht.Position - punkt;
                double abstand = zumLicht.Length;
                Ray schattenStrahl = new Ray(punkt, zumLicht.Normalized);
                schattenStrahl.maxT = abstand;
                Vector3D p, n;
                RaytracerObject o;
                // Only a hit closer than the light shadows it; an object beyond the light does
                // not.
                if (Treffer(scene, schattenStrahl, out p, out n, out o) < abstand)
                {
                    continue; // Im Schatten
                }

                double nl = normale * schattenStrahl.Direction;
                Vector3D gespiegelt = 2 * nl * normale - schattenStrahl.Direction;
                double rv = gespiegelt * zumBetrachter;
                // Both terms are clamped at 0, but the sum is not limited here; ToColor clamps at
                // the end.
                farbe = farbe + Math.Max(0, nl) * (m.DiffuseColor * licht.Color)
                              + Math.Pow(Math.Max(0, rv), m.PhongSpecularExponent) * (m.SpecularColor * licht.Color);
            }

            // Spiegelung
            if (!m.ReflectionColor.IsBlack && tiefe < maxTiefe)
            {
                // Mirror direction d − 2(d·n)n; n appears twice, so the earlier flip does not
                // change it.
                Vector3D richtung = strahl.Direction - 2 * (strahl.Direction * normale) * normale;
                // At tiefe 3 no further reflection is traced, so a pixel sees at most three mirror
                // bounces.
                farbe = farbe + m.ReflectionColor * Farbe(scene, new Ray(punkt, richtung), tiefe + 1);
            }
            return farbe;
        }
    }
}
