namespace RaytracerGUI
{
    /// <summary>
    /// Basisklasse aller Objekte einer Szene
    /// </summary>
    abstract class RaytracerObject
    {
        protected string theName;
        protected Material theMaterial;

        protected RaytracerObject(string name, Material material)
        {
            theName = name;
            theMaterial = material;
        }

        /// <summary>
        /// The scene tests check that this is the same instance as in the scene's material list.
        /// </summary>
        public Material Material
        {
            get { return theMaterial; }
        }

        /// <summary>
        /// Verschiebt das Objekt in der angegebenen Richtung
        /// </summary>
        public abstract void Verschieben(Vector3D richtung);

        /// <summary>
        /// Liefert t des nächsten Schnittpunkts mit Punkt und Normale, +unendlich wenn keiner
        /// </summary>
        public abstract double Intersects(Ray r, out Vector3D point, out Vector3D normal);

        /// <summary>
        /// Ends in a colon and space; the list box shows this text, which for meshes reads like
        /// "Wuerfel: Triangle Mesh".
        /// </summary>
        public override string ToString()
        {
            return theName + ": ";
        }
    }
}
