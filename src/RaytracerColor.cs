/*
 * RGB colour held as unbounded doubles. Operators return new colours, and values are clamped to
 * 0..1 only when converted to System.Drawing.Color.
 */
using System;
using System.Globalization;
using System.Xml;

namespace RaytracerGUI
{
    /// <summary>
    /// Farbe mit den Anteilen Rot, Grün und Blau, jeweils von 0 bis 1
    /// </summary>
    public class RaytracerColor
    {
        private double r;
        private double g;
        private double b;

        // Schwarz
        public RaytracerColor()
        {
        }

        /// <summary>
        /// Outside code creates colours only from a System.Drawing.Color, an XML element, the black
        /// default or the operators.
        /// </summary>
        private RaytracerColor(double r, double g, double b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public RaytracerColor(System.Drawing.Color farbe)
            : this(farbe.R / 255.0, farbe.G / 255.0, farbe.B / 255.0)
        {
        }

        // Liest ein Element wie <color r="1" g="0.5" b="0"/>
        public RaytracerColor(XmlNode node)
            : this(double.Parse(node.Attributes["r"].Value, CultureInfo.InvariantCulture),
                   double.Parse(node.Attributes["g"].Value, CultureInfo.InvariantCulture),
                   double.Parse(node.Attributes["b"].Value, CultureInfo.InvariantCulture))
        {
        }

        /// <summary>
        /// Only the scalar-on-the-left form exists, so write 0.5 * c, not c * 0.5.
        /// </summary>
        public static RaytracerColor operator *(double f, RaytracerColor c)
        {
            return new RaytracerColor(f * c.r, f * c.g, f * c.b);
        }

        public static RaytracerColor operator +(RaytracerColor a, RaytracerColor c)
        {
            return new RaytracerColor(a.r + c.r, a.g + c.g, a.b + c.b);
        }

        // Komponentenweises Produkt
        public static RaytracerColor operator *(RaytracerColor a, RaytracerColor c)
        {
            return new RaytracerColor(a.r * c.r, a.g * c.g, a.b * c.b);
        }

        public bool IsBlack
        {
            // Exact zero test; Raytracer skips reflection when the reflection colour is black.
            get { return r == 0 && g == 0 && b == 0; }
        }

        // Jede Komponente auf 0..1 begrenzt
        public System.Drawing.Color ToColor()
        {
            // FromArgb with three channels gives full alpha.
            return System.Drawing.Color.FromArgb(Kanal(r), Kanal(g), Kanal(b));
        }

        private static int Kanal(double wert)
        {
            // Rounds half to even: 0.5 gives 127.5 and then 128, 1.7 gives 255, -0.2 gives 0.
            return (int)Math.Round(255 * Math.Min(1, Math.Max(0, wert)));
        }
    }
}
