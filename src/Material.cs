/*
 * Builds surface materials holding ambient, diffuse, specular and reflection colors plus a Phong
 * exponent, either from defaults, from a four-entry color array, or from an XML material element.
 * Both public constructors chain to the protected parameterless one first, so any field they leave
 * untouched keeps its default. Only the XML constructor advances the shared static counter that
 * numbers unnamed materials. Colors stay mutable through setters after construction, while the
 * name and exponent are fixed.
 */
using System.Xml;
using System.Drawing;

namespace RaytracerGUI
{
    public class Material
    {
        /// <summary>
        /// Shared by all instances and incremented once per XML construction, named or not; for
        /// example, if the first XML material is named and the second is not, the second becomes
        /// "Material2".
        /// </summary>
        private static int nCount = 1;

        private RaytracerColor ambientColor;
        private RaytracerColor specularColor;
        private RaytracerColor diffuseColor;
        private RaytracerColor reflectionColor;
        private string theName;
        /// <summary>
        /// Stays 32 unless an XML specular element supplies an exponent attribute.
        /// </summary>
        private int phongSpecularExponent = 32;

        protected Material()
        {
            ambientColor = (1.0/3.0)*new RaytracerColor(System.Drawing.Color.White);
            diffuseColor = (1.0/3.0)*new RaytracerColor(System.Drawing.Color.White);
            specularColor = (1.0/3.0)*new RaytracerColor(System.Drawing.Color.White);
            reflectionColor = new RaytracerColor(System.Drawing.Color.Black);
            theName = "DefaultMaterial";
        }

        public static Material DefaultMaterial
        {
            // Each read returns a new instance, so changing colors on one result never affects
            // another.
            get { return new Material(); }
        }

        /// <summary>
        /// farben must hold at least four colors, read in order as ambient, diffuse, specular and
        /// reflection; extra entries are ignored.
        /// </summary>
        public Material(System.Drawing.Color[] farben, string name) : this()
        {
            this.theName = name;

            ambientColor = new RaytracerColor(farben[0]);
            diffuseColor = new RaytracerColor(farben[1]);
            specularColor = new RaytracerColor(farben[2]);
            reflectionColor = new RaytracerColor(farben[3]);
        }

        public Material(XmlNode matNode)
            : this()
        {
            if (matNode.Attributes["name"] == null)
                theName = "Material" + nCount.ToString();
            else
                theName = matNode.Attributes["name"].Value;

            // Replaces the defaults from the chained constructor, so a color with no matching
            // child element ends up as a parameterless RaytracerColor rather than one third of
            // white.
            ambientColor = new RaytracerColor();
            diffuseColor = new RaytracerColor();
            specularColor = new RaytracerColor();
            reflectionColor = new RaytracerColor();

            // Children are read in document order and later ones overwrite earlier ones, so a
            // "color" element and an "ambient" element both set the ambient color and whichever
            // comes last wins.
            foreach (XmlNode matCol in matNode.ChildNodes)
            {
                if (matCol.Name == "color")
                {
                    // Unlike the other branches, the color is read from this element itself, not
                    // from its first child.
                    ambientColor = new RaytracerColor(matCol);
                }
                else if (matCol.Name == "ambient")
                {
                    ambientColor = new RaytracerColor(matCol.FirstChild);
                    // The factor is parsed with the invariant culture, so "0.5" means one half
                    // regardless of locale, and the color is multiplied by it; a missing attribute
                    // leaves it unscaled.
                    if (matCol.Attributes["factor"] != null)
                        ambientColor = double.Parse(matCol.Attributes["factor"].Value, System.Globalization.CultureInfo.InvariantCulture)*ambientColor;
                }
                else if (matCol.Name == "diffuse")
                {
                    diffuseColor = new RaytracerColor(matCol.FirstChild);
                    if (matCol.Attributes["factor"] != null)
                        diffuseColor = double.Parse(matCol.Attributes["factor"].Value, System.Globalization.CultureInfo.InvariantCulture)*diffuseColor;
                }
                else if (matCol.Name == "specular")
                {
                    specularColor = new RaytracerColor(matCol.FirstChild);
                    if (matCol.Attributes["factor"] != null)
                        specularColor = double.Parse(matCol.Attributes["factor"].Value, System.Globalization.CultureInfo.InvariantCulture)*specularColor;
                    if (matCol.Attributes["exponent"] != null)
                        phongSpecularExponent = int.Parse(matCol.Attributes["exponent"].Value);
                }
                else if (matCol.Name == "reflection")
                {
                    reflectionColor = new RaytracerColor(matCol.FirstChild);
                    if (matCol.Attributes["factor"] != null)
                        reflectionColor = double.Parse(matCol.Attributes["factor"].Value, System.Globalization.CultureInfo.InvariantCulture)*reflectionColor;
                }
            }

            nCount++;
        }

        public override string ToString()
        {
            return string.Format("Material: {0}", theName);
        }

        public string Name
        {
            get { return theName; }
        }

        public RaytracerColor AmbientColor
        {
            get { return ambientColor; }
            set { ambientColor = value; }
        }

        /// <summary>
        /// Read-only alias for the ambient color.
        /// </summary>
        public RaytracerColor Color
        {
            get { return ambientColor; }
        }

        public RaytracerColor DiffuseColor
        {
            get { return diffuseColor; }
            set { diffuseColor = value; }
        }

        public RaytracerColor SpecularColor
        {
            get { return specularColor; }
            set { specularColor = value; }
        }

        public int PhongSpecularExponent
        {
            get { return phongSpecularExponent; }
        }

        public RaytracerColor ReflectionColor
        {
            get { return reflectionColor; }
            set { reflectionColor = value; }
        }
    }
}
