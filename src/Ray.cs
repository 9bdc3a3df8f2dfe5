namespace RaytracerGUI
{
    /// <summary>
    /// Strahl von Start in Richtung Direction
    /// </summary>
    class Ray
    {
        // Größter Wert von t, der noch zählt
        public double maxT = double.PositiveInfinity;

        private Vector3D start;
        private Vector3D direction;

        /// <summary>
        /// The direction is stored as given; t is a distance only when the caller passes a unit
        /// vector.
        /// </summary>
        public Ray(Vector3D start, Vector3D direction)
        {
            this.start = start;
            this.direction = direction;
        }

        public Vector3D Start
        {
            get { return start; }
        }

        public Vector3D Direction
        {
            get { return direction; }
        }
    }
}
