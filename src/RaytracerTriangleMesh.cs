/*
 * Loads triangle meshes from an OBJ-style text file and intersects rays with them through a lazily
 * built bounding-box tree. ReadObjFile takes the material and file path from an XML node, collects
 * "v" and "vn" lines into lists shared by the whole file, starts a new mesh at every "g" line and
 * adds each three-vertex face as a flat or normal-interpolated triangle. Intersects builds a
 * BoundingBox tree from the triangle list on first use, and Verschieben moves every corner and
 * discards that tree so the next query rebuilds it. The tree splits triangles at the midpoint of
 * one axis per level, cycling x, y, z, and answers a query by testing box faces first and then the
 * nearest triangle or child hit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
namespace RaytracerGUI {
    /// <summary >
    /// Repräsentiert ein Dreiecksnetz
    /// </summary >
    class RaytracerTriangleMesh : RaytracerObject {
        /// <summary>
        /// Root of the hierarchy; null until the first Intersects call and reset to null by
        /// Verschieben, because its extents and splits describe the triangle positions at build
        /// time.
        /// </summary>
        private BoundingBox box;

        /// <summary>
        /// Filled by ReadObjFile, which writes straight into the list of the mesh it is building.
        /// </summary>
        private List<Triangle> _triangles;
        
        /// <summary >
        /// Verschiebt das Dreiecksnetz in der angegebenen Richtung
        /// </summary >
        /// <param name="richtung">Verschiebungsvektor</param >
        public override void Verschieben(Vector3D richtung) {
            // Corners returns the triangle's own array, so these assignments change the triangle
            // in place.
            foreach (Triangle dreieck in _triangles) {
                dreieck.Corners[0] = dreieck.Corners[0] + richtung;
                dreieck.Corners[1] = dreieck.Corners[1] + richtung;
                dreieck.Corners[2] = dreieck.Corners[2] + richtung;
            }
            // Without this reset, the old box would still bound the old positions and rays would
            // miss the moved mesh.
            box = null;
        }

        /// <summary>
        /// Holds the path as resolved by ReadObjFile: absolute, or base path plus separator plus
        /// relative path.
        /// </summary>
        public string pfad = "";

        /// <summary >
        /// Konstruktor, der einen Namen und den Dateipfad setzt
        /// </summary >
        /// <param name="strName">Ein string</param >
        /// <param name="dateipfad">Pfad der Objektdatei</param >
        public RaytracerTriangleMesh(string strName, string dateipfad) : base(null, null) {
            theName = strName;
            pfad = dateipfad;
            _triangles = new List<Triangle>();
        }

        /// <summary >
        /// Reicht das Einlesen an die statische Methode ReadObjFile weiter.
        /// </summary >
        /// <param name="strBasePath">Basispfad</param >
        /// <param name="node">XmlNode</param >
        /// <param name="s">Scene</param >
        /// <param name="obj">List von RaytracerObject</param >
        public void Lesen(string strBasePath, XmlNode node, Scene s, List<RaytracerObject> obj) {
            // Forwards all arguments unchanged; the meshes read are appended to obj, not stored in
            // this instance.
            ReadObjFile( strBasePath, node, s, obj);
        }

        /// <summary >
        /// Statische Methode zum Einlesen eine Objektdatei.
        /// </summary >
        /// <param name="strBasePath">Ein string</param >
        /// <param name="node">ein XmlNode</param >
        /// <param name="s">Scene</param >
        /// <param name="objectList">List von RaytracerObject</param >
        public static void ReadObjFile(string strBasePath, XmlNode node, Scene s, List<RaytracerObject> objectList) {
            // Material
            Material mat = null;
            // The lookup result is used only if the scene knows the name; otherwise the check
            // below falls back to the default material.
            if (node.Attributes["material"] != null) {
                mat = s.GetMaterialByName(node.Attributes["material"].Value);
            }
            if (mat == null) {
                mat = Material.DefaultMaterial;
            }

            // Dateiname
            if (node.Attributes["path"] == null) {
                // A node without a "path" attribute stops loading before any file is opened.
                throw new Exception("Error in ReadObjFile(): No filename defined");
            }
            string strPath = node.Attributes["path"].Value;

            TextReader fileReader = null;
            // Datei ist absolut
            if (strPath.IndexOf(':') != -1) {
                // A path containing ':' counts as absolute, for example a drive path like
                // "C:\m.obj"; otherwise "m.obj" with base "scenes" becomes "scenes" + separator +
                // "m.obj".
                fileReader = new StreamReader(strPath);
            } else {
                // Datei ist relativ
                fileReader = new StreamReader(strBasePath + System.IO.Path.DirectorySeparatorChar + strPath);
            }

            string strLine;
            RaytracerTriangleMesh mesh = null;

            // Vertex and normal lists span all groups, so face indices refer to the file-wide,
            // 1-based order of "v" and "vn" lines.
            List<Vector3D> points = new List<Vector3D>();
            List<Vector3D> normals = new List<Vector3D>();

            while ((strLine = fileReader.ReadLine()) != null) {
                // Ecke
                if (strLine.StartsWith("v ")) {
                    // Strips "v ", drops repeated spaces and reads only the first three numbers;
                    // invariant culture keeps "1.5" parsing as one and a half under any locale.
                    // Fewer than three numbers throws.
                    string[] words = strLine.Substring(2).Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    Vector3D corner = new Vector3D(double.Parse(words[0], System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                                                   double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                                                   double.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                    points.Add(corner);
                } else if (strLine.StartsWith("vn ")) {
                    string[] words = strLine.Substring(3).Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Normals are normalized on reading, so vertex normals of any length can be
                    // interpolated later.
                    Vector3D normal = new Vector3D(double.Parse(words[0], NumberFormatInfo.InvariantInfo),
                                                   double.Parse(words[1], NumberFormatInfo.InvariantInfo),
                                                   double.Parse(words[2], NumberFormatInfo.InvariantInfo)).Normalized;
                    normals.Add(normal);
                }
                    // Gruppenname
                else if (strLine.StartsWith("g ")) {
                    // Vorheriges Netz übernehmen und neues RaytracerTriangleMesh-Objekt erstellen
                    if (mesh != null) {
                        // The previous group is finished when the next one starts; a group without
                        // faces still yields a mesh with no triangles.
                        objectList.Add(mesh);
                    }
                    if (strPath.IndexOf(':') != -1) {
                        // The group name is the rest of the line after "g ", trimmed; the stored
                        // path is resolved the same way as the file itself.
                        mesh = new RaytracerTriangleMesh(strLine.Substring(2).Trim(), strPath);
                    } else {
                        mesh = new RaytracerTriangleMesh(strLine.Substring(2).Trim(), strBasePath + System.IO.Path.DirectorySeparatorChar + strPath);
                    }
                    mesh.theMaterial = mat;
                }
                    // Dreiecksfläche eingelesen
                else if (strLine.StartsWith("f ")) {
                    // One optional normal per corner; entries stay null for corners whose token
                    // has no normal index.
                    Vector3D[] Normalen = new Vector3D[3];
                    // Tokens may have the forms "v", "v/vt", "v//vn" or "v/vt/vn".
                    string[] words = strLine.Substring(2).Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    //Ein Viereck oder höherdimensionales Polygon überspringen
                    if (words.Length == 3) {
                        int[] coordinateIndices = new int[3];
                        bool mit_Phong = false;
                        for (int i = 0; i < 3; i++) {
                            // For "5//2" the first slash is at 1 and the last at 2, so the vertex
                            // is "5" and the normal index "2" selects normals[1]. For "5/3" both
                            // slashes coincide, so no normal is read.
                            int index1 = words[i].IndexOf('/');
                            string strIndex1 = "";
                            if (index1 < 0) {
                                strIndex1 = words[i];
                            } else {
                                strIndex1 = words[i].Substring(0, index1);
                                int index2 = words[i].LastIndexOf('/');
                                if (index2 > index1) { //Normalenindex nur bei v//vn oder v/vt/vn
                                    string strIndex2 = words[i].Substring(index2 + 1);
                                    Normalen[i] = normals[int.Parse(strIndex2) - 1];
                                    // A single corner with a normal index is enough to make the
                                    // whole face Phong-shaded.
                                    mit_Phong = true;
                                }
                            }
                            // Converts the 1-based OBJ index to a list index.
                            int koordinatenindex = int.Parse(strIndex1) - 1;
                            coordinateIndices[i] = koordinatenindex;
                        }
                        // Degenerierte Dreiecke überspringen
                        if (coordinateIndices[0] != coordinateIndices[1] &&
                            coordinateIndices[0] != coordinateIndices[2] &&
                            coordinateIndices[1] != coordinateIndices[2]) {
                            // Faces like "5 5 7" are dropped because of equal indices; distinct
                            // indices with identical coordinates still pass.
                            Vector3D[] Ecken = new Vector3D[3];
                            for (int i = 0; i < 3; i++) {
                                Ecken[i] = points[coordinateIndices[i]];
                            }
                            Triangle t;
                            if (mit_Phong) {
                                t = new PhongShadedTriangle(Ecken, Normalen);
                            } else {
                                t = new Triangle(Ecken);
                            }
                            if (mesh == null) { //Flächen vor der ersten Gruppe: Netz nach der Datei benennen
                                // Faces before any "g" line go into a mesh named after the file
                                // without extension, for example "cube" for "models/cube.obj".
                                mesh = new RaytracerTriangleMesh(System.IO.Path.GetFileNameWithoutExtension(strPath), strPath.IndexOf(':') != -1 ? strPath : strBasePath + System.IO.Path.DirectorySeparatorChar + strPath);
                                mesh.theMaterial = mat;
                            }
                            mesh._triangles.Add(t);
                        }
                    }
                }
            }
            
            
        //Übernehmen
            if (mesh != null) {
                // The last open mesh has no following "g" line to finish it, so it is added here.
                objectList.Add(mesh);
            }
            fileReader.Close();
    }

        /// <summary >
        /// Überschreibung der Intersects Methode. Berechnet den Schnittpunkt/Normale und übergibt sie den Variabeln point, normal.
        /// </summary >
        /// <param name="r">Ein Ray</param >
        /// <param name="point">Vector3D punkt</param >
        /// <param name="normal">Vector3D normale</param >
        /// <returns name="t">T-Wert</returns >
        public override double Intersects(Ray r, out Vector3D point, out Vector3D normal) {
            point = null;
            normal = null;
            if (box == null) {
                // The tree is built from the current triangles, splitting along x first.
                box = new BoundingBox(_triangles, 0);
            }
            // Returns the nearest hit distance, or positive infinity with null point and normal
            // when nothing is hit.
            return box.Intersects(r, out point, out normal); //Bounding Box Intersection
        }

        /// <summary >
        /// Überschreibung der toString Methode
        /// </summary >
        /// <returns >Ein string</returns >
        public override string ToString() {
            // Appends "Triangle Mesh" to whatever the base class returns.
            return base.ToString() + "Triangle Mesh";
        }



        /// <summary>
        /// Node of a binary tree: a leaf has dreiecke set and no children, an inner node has left
        /// and right and no triangle list.
        /// </summary>
        private class BoundingBox {
            //Kinder
            private BoundingBox left;
            private BoundingBox right;
            //Parameter
            private List<Triangle> dreiecke;

            /// <summary>
            /// Indices 0 to 2 hold the minimum x, y, z; indices 3 to 5 the maximum x, y, z.
            /// </summary>
            private double[] max_min = new double[6];
            //Konstruktor
            public BoundingBox(List<Triangle> obj, int dim) {
                for (int i = 0; i < 3; i++)
                {
                    // Starting at +infinity for minima and -infinity for maxima lets the first
                    // corner set both bounds.
                    max_min[i] = double.PositiveInfinity;
                }
                for (int i = 3; i < 6; i++) {
                    max_min[i] = double.NegativeInfinity;
                }
                int count = obj.Count();
                //Bestimmung der Minima/Maxima für jede Raumrichtung(x,y,z)
                for (int i = 0; i < count; i++) {
                    for (int j = 0; j < 3; j++) {
                        for (int k = 0; k < 3; k++) {
                            // obj[i][j][k] is component k of corner j of triangle i.
                            if (obj[i][j][k] > max_min[k + 3]) {
                                max_min[k + 3] = obj[i][j][k];
                            }
                        }
                        for (int k = 0; k < 3; k++) {
                            if (obj[i][j][k]<max_min[k]) {
                                max_min[k] = obj[i][j][k];
                            }
                        }
                    }                   
                }
                //Verschachtelung wird fortgeführt wenn mehr als 10 Dreiecke in der Box enthalten sind
                if (count > 10) {
                    // Midpoint of the extent along the current axis; x from 2 to 6 gives 4.
                    double oberflaeche = (Max_Min[dim + 3]+ Max_Min[dim]) / 2;

                    List<Triangle> Kind_Links = new List<Triangle>();
                    List<Triangle> Kind_Rechts = new List<Triangle>();

                    foreach (var dreieck in obj) {
                        bool links = true;
                        foreach (Vector3D corner in dreieck.Corners) {
                            // A triangle goes left only if all corners lie strictly below the
                            // midpoint; corners at x 3 and 5 with midpoint 4 send it right, so
                            // straddling triangles always end up on the right.
                            if (corner[dim] >= oberflaeche) { //Kind=rechts, falls eine Ecke >= Fläche
                                links = false;
                            }
                        }
                        if (links == true) {
                            Kind_Links.Add(dreieck);
                        } else {
                            Kind_Rechts.Add(dreieck);
                        }
                    }
                    // If every triangle falls on one side, the node becomes a leaf with all of
                    // them instead of recursing; this stops the recursion even when more than 10
                    // triangles overlap the midpoint.
                    if (Kind_Links.Count() == 0) { //Dreiecke in "Dreiecke" übernehmen falls eine der Zwei Listen leer ist
                        dreiecke = Kind_Rechts;
                    } else if (Kind_Rechts.Count() == 0) {
                        dreiecke = Kind_Links;
                    } else { //Boxen generieren und fortführen
                        // The axis advances x to y to z and back to x on each level.
                        left = new BoundingBox(Kind_Links, (dim + 1) % 3);
                        right = new BoundingBox(Kind_Rechts, (dim + 1) % 3);
                    }
                } else { //Dreiecke in "Dreiecke" Übernehmen falls die Liste höchstens 10 Dreiecke enthält. Rekursionsende
                    left = null;
                    right = null;
                    // Ten or fewer triangles end the recursion; the leaf keeps the given list
                    // itself.
                    dreiecke = obj;
                }
            }

            //Berechnung einer Schnittpunktes/Normalen der BoundingBox
            public double Intersects(Ray strahl, out Vector3D point, out Vector3D normal) {
                // Set if the ray meets any of the six box faces at a distance above 0 and below
                // strahl.maxT.
                bool hit = false;
                //Überprüfung auf Schnittfläche 3x x-betrachtung, , 3x y-betrachtung, 3x z-betrachtung
                for (int dim = 0; dim < 3; dim++) { 
                    // i and j are the two axes other than dim, used to check that the plane hit
                    // lies inside the face rectangle.
                    int i = 0;
                    int j = 0;
                    if (dim == 0) {
                        i = 1; j = 2;
                    }
                    if (dim == 1) {
                        i = 0; j = 2;
                    }
                    if (dim == 2) {
                        i = 0; j = 1;
                    }
                    for (int d = 0; d <= 3; d += 3) { //0 = Minimum-Ebene, 3 = Maximum-Ebene
                        // A ray parallel to this pair of planes cannot meet them, which also
                        // avoids dividing by zero.
                        if (strahl.Direction[dim] != 0) {
                            // Distance to the plane; box x from 0 to 1 with start x -1 and
                            // direction x 1 gives t = 1 for the minimum plane and 2 for the
                            // maximum plane.
                            double t = (max_min[dim + d] - strahl.Start[dim]) / strahl.Direction[dim];
                            // Only hits in front of the start count; a start inside the box still
                            // meets a face ahead, so such rays are not rejected.
                            if (t > 0) {
                                double z = strahl.Start[i] + t * strahl.Direction[i];
                                if (z >= max_min[i] && z <= max_min[i + 3]) {
                                    double w = strahl.Start[j] + t * strahl.Direction[j];
                                    if (w >= max_min[j] && w <= max_min[j + 3] && t < strahl.maxT) {
                                        hit = true;//Schnittfläche erkannt
                                    }
                                }                              
                            }
                        }
                    }
                }
                //Schnitt mit den Dreiecken bzw. den Kind-Boxen prüfen
                double tneu = double.PositiveInfinity;
                point = null;
                normal = null;
                // In a leaf every triangle is tested and the smallest t wins; if none is hit,
                // positive infinity is returned with null point and normal.
                if (hit && dreiecke != null) { //Schnittpunkt zu Dreieck finden
                    Vector3D normalneu = null;
                    Vector3D pointneu = null;
                    foreach (var dreieck in dreiecke) {
                        double[] schnittpunkt = dreieck.Intersects(strahl, out pointneu, out normalneu);
                        double tmine = double.PositiveInfinity;
                        if (schnittpunkt != null) {
                            // Index 2 of the triangle result is the distance t.
                            tmine = schnittpunkt[2];
                        }
                        if (tmine < tneu) {
                            tneu = tmine;
                            point = pointneu;
                            normal = normalneu;
                        }
                    }
                    return tneu;
                }
                else if (hit && dreiecke == null) { //Schnittpunkt im Kind-Bereich finden
                    Vector3D normalLeft;
                    Vector3D pointLeft;
                    Vector3D normalRight;
                    Vector3D pointRight;

                    // Both children are queried because the right box can reach into the left one;
                    // a miss returns positive infinity.
                    double left_value = left.Intersects(strahl, out pointLeft, out normalLeft);
                    double right_value = right.Intersects(strahl, out pointRight, out normalRight);
                    double wert = double.PositiveInfinity;

                    //Nächsten Treffer der Kinder wählen
                    if (left_value>right_value) {
                        wert = right_value;
                        point = pointRight;
                        normal = normalRight;
                    } else {
                        wert = left_value;
                        point = pointLeft;
                        normal = normalLeft;
                    }
                    
                    return wert;
                }
                // Reached when the box itself is missed, so no child or triangle is tested.
                return double.PositiveInfinity;
            }

            //Getter für die Minima (Index 0-2) und Maxima (Index 3-5) der Box
            public double[] Max_Min {
                get {
                    return max_min;
                }
            }
        }

        private class Triangle {
            protected Vector3D[] _corners;//Ecken des Dreiecks

            public Triangle(Vector3D[] corners) {
                _corners = new Vector3D[3];
                // Copies the first three entries into a new array, so later writes to the passed
                // array do not change this triangle.
                Array.Copy(corners, _corners, 3);
            }
            public Vector3D[] Corners {
                get {
                    return _corners;
                }
            }
            //Indiziert die Ecke
            public Vector3D this[int i] {
                get {
                    // Only corners 0 to 2 exist; other indices throw instead of reaching the
                    // array.
                    if (i < 0 || i > 2) {
                        throw new IndexOutOfRangeException("Fehler: Index der Ecke muss 0, 1 oder 2 sein");
                    }
                    return _corners[i];
                }
            }

            //Schnittberechnung für ein Dreieck
            public virtual double[] Intersects(Ray r, out Vector3D point, out Vector3D normal) {
                Vector3D e1 = _corners[1] - _corners[0];
                Vector3D e2 = _corners[2] - _corners[0];
                Vector3D o = r.Start - _corners[0];
                
                Vector3D p = r.Direction ^ e2;
                Vector3D q = o ^ e1;
                double det = e1 * p;

                point = null;
                normal = null;
                
                double v = (o * p) / det;
                if (v < 0 || v > 1) { //Erste baryzentrische Koordinate außerhalb
                    return null;
                }
                
                double w = (r.Direction * q) / det;
                if (w < 0 || (v + w) > 1) { //Zweite baryzentrische Koordinate außerhalb
                    return null;
                }
                
                double t = (e2 * q) / det;
                // Hits behind the ray start are rejected; t of exactly 0 is still accepted.
                if (t < 0) { //Kein Schnittpunkt
                    return null;
                }

                // The face normal follows the corner order, so reversed winding flips it.
                normal = (e1 ^ e2).Normalized;//Normale der Dreiecksfläche
                // The point is moved 0.01 along the normal toward the side the ray came from, so a
                // ray started there does not immediately hit this triangle again.
                point = r.Start + t * r.Direction + normal * (normal * r.Direction > 0 ? -0.01 : 0.01);//Schnittpunkt mit einem "Zuwachswert" zur Seite des Strahls
                return new double[] { v, w, t };
            }
        }
        
        /// <summary>
        /// Triangle whose shading normal is blended from per-corner normals instead of taken from
        /// the flat face.
        /// </summary>
        private class PhongShadedTriangle : Triangle {
            private Vector3D[] _normals;//Normalen an den Ecken

            public PhongShadedTriangle(Vector3D[] corners, Vector3D[] normals) : base(corners) {
                _normals = new Vector3D[3];
                // Copies the three normal references into its own array, like the base class does
                // for the corners.
                Array.Copy(normals, _normals, 3);
            }

            //Schnittpunkt- und Normalenberechnung
            public override double[] Intersects(Ray r, out Vector3D point, out Vector3D normal) {
                point = null;
                normal = null;
                Vector3D neupoint;
                Vector3D neunormal;
                
                // Reuses the base intersection; the returned point keeps the offset along the flat
                // face normal.
                double[] schnitt = base.Intersects(r, out neupoint, out neunormal);
                
                if (schnitt != null) {
                    // u weights corner 0; for v = 0.2 and w = 0.3 this gives u = 0.5.
                    double u = (1 - schnitt[0] - schnitt[1]);
                    point = neupoint;
                    // The blend of unit normals is generally shorter than 1, so it is normalized
                    // again.
                    normal = (u*_normals[0] + schnitt[0] * _normals[1] + schnitt[1] * _normals[2]).Normalized;//Interpolierte Normale
                    return schnitt;
                }
                return null;
            }
        }
    }
}
