/*
 * Reads a scene XML file by walking the root element's direct children and dispatching on their
 * names; other names are skipped. Meshes are read while the constructor still runs, with this
 * scene passed in, so only materials that appear earlier in the file are in the list at that
 * point. A repeated camera element overwrites the previous one; without one the camera vectors
 * stay null and fov stays 0.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace RaytracerGUI
{
    /// <summary>
    /// Szene aus Materialien, Objekten, Lichtern und Kamera, gelesen aus einer XML-Datei
    /// </summary>
    class Scene
    {
        private List<Material> materials = new List<Material>();
        private List<RaytracerObject> objects = new List<RaytracerObject>();
        private List<Light> lights = new List<Light>();
        private Vector3D cameraPosition;
        private Vector3D cameraLookAt;
        private double fov;

        public Scene(string dateipfad)
        {
            XmlDocument doc = new XmlDocument();
            // Missing files and malformed XML throw here; MainWindow shows the message.
            doc.Load(dateipfad);
            // OBJ-Pfade sind relativ zum Ordner der Szene
            string ordner = Path.GetDirectoryName(Path.GetFullPath(dateipfad));

            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.Name == "material")
                {
                    materials.Add(new Material(node));
                }
                else if (node.Name == "mesh")
                {
                    RaytracerTriangleMesh.ReadObjFile(ordner, node, this, objects);
                }
                else if (node.Name == "light")
                {
                    lights.Add(new Light(node));
                }
                else if (node.Name == "camera")
                {
                    cameraPosition = new Vector3D(node["position"]);
                    cameraLookAt = new Vector3D(node["lookat"]);
                    // Invariant culture makes the point the decimal separator whatever the current
                    // culture is.
                    fov = double.Parse(node.Attributes["fov"].Value, CultureInfo.InvariantCulture);
                }
            }
        }

        public Material GetMaterialByName(string name)
        {
            // First material with that name, or null.
            return materials.Find(m => m.Name == name);
        }

        /// <summary>
        /// The live list, not a copy: ReadObjFile receives it during loading and MainWindow lists
        /// these same instances.
        /// </summary>
        public List<RaytracerObject> Objects
        {
            get { return objects; }
        }

        public List<Light> Lights
        {
            get { return lights; }
        }

        public Vector3D CameraPosition
        {
            get { return cameraPosition; }
        }

        public Vector3D CameraLookAt
        {
            get { return cameraLookAt; }
        }

        // Vertikaler Öffnungswinkel in Grad
        public double Fov
        {
            get { return fov; }
        }
    }
}
