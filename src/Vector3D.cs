/*
 * Immutable 3D vector used for points, directions and normals, read from XML x/y/z attributes.
 * Between two vectors, * is the dot product and ^ the cross product; * with a double scales.
 */
using System;
using System.Globalization;
using System.Xml;

namespace RaytracerGUI
{
    /// <summary>
    /// Vektor im Raum; Operatoren liefern neue Vektoren und ändern ihre Operanden nie
    /// </summary>
    class Vector3D
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Vector3D(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        // Liest ein Element wie <position x="1" y="2" z="3"/>
        public Vector3D(XmlNode node)
            : this(double.Parse(node.Attributes["x"].Value, CultureInfo.InvariantCulture),
                   double.Parse(node.Attributes["y"].Value, CultureInfo.InvariantCulture),
                   double.Parse(node.Attributes["z"].Value, CultureInfo.InvariantCulture))
        {
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public double Z
        {
            get { return z; }
        }

        // Komponente 0 = x, 1 = y, 2 = z
        public double this[int i]
        {
            // Any index other than 0 or 1 returns z, so 5 or -1 give z.
            get { return i == 0 ? x : (i == 1 ? y : z); }
        }

        public double Length
        {
            get { return Math.Sqrt(this * this); }
        }

        public Vector3D Normalized
        {
            // A zero vector has Length 0, so 1/0 is infinity and the components become NaN.
            get { return (1.0 / Length) * this; }
        }

        public static Vector3D operator +(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3D operator -(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3D operator *(double f, Vector3D a)
        {
            return new Vector3D(f * a.x, f * a.y, f * a.z);
        }

        public static Vector3D operator *(Vector3D a, double f)
        {
            return f * a;
        }

        // Skalarprodukt
        public static double operator *(Vector3D a, Vector3D b)
        {
            // Example: (1, 2, 3) * (4, 5, 6) = 32.
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        // Kreuzprodukt
        public static Vector3D operator ^(Vector3D a, Vector3D b)
        {
            // Right-handed: (1, 0, 0) ^ (0, 1, 0) = (0, 0, 1). ^ binds more loosely than + and *,
            // so a ^ b + c means a ^ (b + c); put parentheses around cross products.
            return new Vector3D(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }
}
