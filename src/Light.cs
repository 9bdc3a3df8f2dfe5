using System.Xml;

namespace RaytracerGUI
{
    /// <summary>
    /// Punktlicht mit Position und Farbe
    /// </summary>
    class Light
    {
        private Vector3D position;
        private RaytracerColor color;

        // Liest <light> <position x="" y="" z=""/> <color r="" g="" b=""/> </light>
        public Light(XmlNode lightNode)
        {
            // The indexer returns null for a missing child element, so a light without position or
            // color throws here.
            position = new Vector3D(lightNode["position"]);
            color = new RaytracerColor(lightNode["color"]);
        }

        public Vector3D Position
        {
            get { return position; }
        }

        public RaytracerColor Color
        {
            get { return color; }
        }
    }
}
