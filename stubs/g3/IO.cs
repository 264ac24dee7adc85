// Stand-in for geometry3Sharp (namespace g3): binary serialization, Wavefront OBJ writing and
// reading, and a bounding-box tree over a mesh's triangles.
using System.Globalization;

namespace g3
{
    /// <summary>
    /// Each Restore reads exactly the bytes that the matching Store wrote, with no record lengths.
    /// </summary>
    public static class gSerialization
    {
        public static void Store(Vector3d v, BinaryWriter w)
        {
            w.Write(v.x);
            w.Write(v.y);
            w.Write(v.z);
        }

        public static void Restore(ref Vector3d v, BinaryReader r)
        {
            v = new Vector3d(r.ReadDouble(), r.ReadDouble(), r.ReadDouble());
        }

        private static void Store(Vector3f v, BinaryWriter w)
        {
            w.Write(v.x);
            w.Write(v.y);
            w.Write(v.z);
        }

        private static Vector3f RestoreVector3f(BinaryReader r) => new Vector3f(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());

        public static void Store(Frame3f f, BinaryWriter w)
        {
            Store(f.Origin, w);
            Store(f.X, w);
            Store(f.Y, w);
            Store(f.Z, w);
        }

        public static void Restore(ref Frame3f f, BinaryReader r)
        {
            f.Origin = RestoreVector3f(r);
            f.X = RestoreVector3f(r);
            f.Y = RestoreVector3f(r);
            f.Z = RestoreVector3f(r);
        }

        /// <summary>
        /// A null string is stored as a flag, so it restores as null.
        /// </summary>
        public static void Store(string s, BinaryWriter w)
        {
            w.Write(s != null);
            if (s != null)
                w.Write(s);
        }

        public static void Restore(ref string s, BinaryReader r)
        {
            s = r.ReadBoolean() ? r.ReadString() : null;
        }

        public static void Store(List<int> list, BinaryWriter w)
        {
            w.Write(list.Count);
            foreach (var v in list)
                w.Write(v);
        }

        public static void Restore(List<int> list, BinaryReader r)
        {
            int n = r.ReadInt32();
            for (int i = 0; i < n; i++)
                list.Add(r.ReadInt32());
        }

        public static void Store(List<float> list, BinaryWriter w)
        {
            w.Write(list.Count);
            foreach (var v in list)
                w.Write(v);
        }

        public static void Restore(List<float> list, BinaryReader r)
        {
            int n = r.ReadInt32();
            for (int i = 0; i < n; i++)
                list.Add(r.ReadSingle());
        }

        public static void Store(List<double> list, BinaryWriter w)
        {
            w.Write(list.Count);
            foreach (var v in list)
                w.Write(v);
        }

        public static void Restore(List<double> list, BinaryReader r)
        {
            int n = r.ReadInt32();
            for (int i = 0; i < n; i++)
                list.Add(r.ReadDouble());
        }

        /// <summary>
        /// Vertex count, positions, a normals flag and normals, a colours flag and colours, then
        /// triangle count and triangles.
        /// </summary>
        public static void Store(DMesh3 mesh, BinaryWriter w)
        {
            w.Write(mesh.VertexCount);
            foreach (var v in mesh.Vertices)
                Store(v, w);
            w.Write(mesh.HasVertexNormals);
            if (mesh.HasVertexNormals)
                foreach (var n in mesh.Normals)
                    Store(n, w);
            w.Write(mesh.HasVertexColors);
            if (mesh.HasVertexColors)
            {
                foreach (var c in mesh.Colors)
                {
                    w.Write(c.r);
                    w.Write(c.g);
                    w.Write(c.b);
                }
            }
            w.Write(mesh.TriangleCount);
            foreach (var t in mesh.Triangles)
            {
                w.Write(t[0]);
                w.Write(t[1]);
                w.Write(t[2]);
            }
        }

        /// <summary>
        /// Replaces the given mesh's contents with the stored mesh.
        /// </summary>
        public static void Restore(DMesh3 mesh, BinaryReader r)
        {
            int nv = r.ReadInt32();
            var vertices = new List<Vector3d>(nv);
            for (int i = 0; i < nv; i++)
            {
                var v = Vector3d.Zero;
                Restore(ref v, r);
                vertices.Add(v);
            }
            bool hasNormals = r.ReadBoolean();
            var normals = hasNormals ? Enumerable.Range(0, nv).Select(_ => RestoreVector3f(r)).ToList() : null;
            bool hasColors = r.ReadBoolean();
            var colors = hasColors ? Enumerable.Range(0, nv).Select(_ => new Colorf(r.ReadSingle(), r.ReadSingle(), r.ReadSingle())).ToList() : null;

            mesh.Vertices = vertices;
            mesh.Normals = normals;
            mesh.Colors = colors;
            mesh.Triangles = new List<int[]>();
            int nt = r.ReadInt32();
            for (int i = 0; i < nt; i++)
                mesh.AppendTriangle(r.ReadInt32(), r.ReadInt32(), r.ReadInt32());
        }
    }

    public class WriteMesh
    {
        internal DMesh3 Mesh;

        public WriteMesh(DMesh3 mesh)
        {
            Mesh = mesh;
        }
    }

    public struct WriteOptions
    {
        // OBJ is always text here; binary output only matters to formats this stand-in lacks.
        public bool bWriteBinary;
        public bool bPerVertexColors;

        public static WriteOptions Defaults => new WriteOptions();
    }

    public enum IOCode
    {
        Ok,
        UnknownFormatError
    }

    public struct IOWriteResult
    {
        public IOCode code;
        public string message;
    }

    public static class StandardMeshWriter
    {
        /// <summary>
        /// Writes Wavefront OBJ for a ".obj" path, all meshes into one file. Any other extension
        /// writes nothing and returns UnknownFormatError.
        /// </summary>
        public static IOWriteResult WriteFile(string filename, List<WriteMesh> meshes, WriteOptions options)
        {
            // Only a ".obj" path is written in this stub; geometry3Sharp's writer also handles
            // other formats such as STL and OFF, picked by extension.
            if (!string.Equals(Path.GetExtension(filename), ".obj", StringComparison.OrdinalIgnoreCase))
                return new IOWriteResult { code = IOCode.UnknownFormatError, message = "format of \"" + filename + "\" is not supported" };

            var inv = CultureInfo.InvariantCulture;
            using var w = new StreamWriter(filename);
            int offset = 1;
            foreach (var m in meshes.Select(x => x.Mesh))
            {
                bool colors = options.bPerVertexColors && m.HasVertexColors;
                for (int i = 0; i < m.VertexCount; i++)
                {
                    var v = m.Vertices[i];
                    // Normals are never written here, even for a mesh that keeps them, unlike
                    // geometry3Sharp's OBJ writer, which can write them as vn lines.
                    w.Write(string.Format(inv, "v {0} {1} {2}", v.x, v.y, v.z));
                    if (colors)
                        w.Write(string.Format(inv, " {0} {1} {2}", m.Colors[i].r, m.Colors[i].g, m.Colors[i].b));
                    w.WriteLine();
                }
                foreach (var t in m.Triangles)
                    w.WriteLine("f " + (t[0] + offset) + " " + (t[1] + offset) + " " + (t[2] + offset));
                offset += m.VertexCount;
            }
            return new IOWriteResult { code = IOCode.Ok, message = "" };
        }
    }

    public static class StandardMeshReader
    {
        /// <summary>
        /// Reads an OBJ file's vertices (with colours when a "v" line has six numbers) and faces,
        /// cutting polygons into fans. Returns null when the file does not exist.
        /// </summary>
        public static DMesh3 ReadMesh(string filename)
        {
            if (!File.Exists(filename))
                return null;

            var inv = CultureInfo.InvariantCulture;
            var mesh = new DMesh3(false);
            var colors = new List<Colorf>();
            // Every existing file is parsed as OBJ whatever its extension, unlike geometry3Sharp's
            // reader, which picks the format by extension and also reads STL and OFF.
            foreach (var line in File.ReadLines(filename))
            {
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                if (parts[0] == "v" && parts.Length >= 4)
                {
                    var n = parts.Skip(1).Select(p => double.Parse(p, inv)).ToArray();
                    mesh.AppendVertex(new Vector3d(n[0], n[1], n[2]));
                    colors.Add(n.Length >= 6 ? new Colorf((float)n[3], (float)n[4], (float)n[5]) : Colorf.White);
                    if (n.Length >= 6)
                        mesh.EnableVertexColors(Colorf.White);
                }
                else if (parts[0] == "f" && parts.Length >= 4)
                {
                    var ids = parts.Skip(1).Select(p => int.Parse(p.Split('/')[0], inv)).Select(i => i < 0 ? mesh.VertexCount + i : i - 1).ToArray();
                    for (int k = 1; k + 1 < ids.Length; k++)
                        mesh.AppendTriangle(ids[0], ids[k], ids[k + 1]);
                }
            }
            if (mesh.HasVertexColors)
                for (int i = 0; i < mesh.VertexCount; i++)
                    mesh.SetVertexColor(i, colors[i]);
            return mesh;
        }
    }

    /// <summary>
    /// A bounding-box tree: each node holds the box of its triangles and splits them at the
    /// midpoint of the box's longest axis, down to a few triangles per leaf.
    /// </summary>
    public class DMeshAABBTree3
    {
        public enum BuildStrategy { TopDownMidpoint }
        public enum ClusterPolicy { Default }

        private class Node
        {
            public Vector3d Min, Max;
            public Node Left, Right;
            public List<int> Triangles;
        }

        private readonly DMesh3 _mesh;
        private Node _root;

        public DMeshAABBTree3(DMesh3 mesh)
        {
            _mesh = mesh;
        }

        public void Build(BuildStrategy strategy = BuildStrategy.TopDownMidpoint, ClusterPolicy policy = ClusterPolicy.Default)
        {
            // Both arguments are ignored in this stub, so every build splits at the midpoint,
            // unlike geometry3Sharp, whose tree offers other build strategies.
            _root = BuildNode(Enumerable.Range(0, _mesh.TriangleCount).ToList());
        }

        private Vector3d Centroid(int t)
        {
            var tri = _mesh.Triangles[t];
            return (1.0 / 3) * (_mesh.Vertices[tri[0]] + _mesh.Vertices[tri[1]] + _mesh.Vertices[tri[2]]);
        }

        private Node BuildNode(List<int> tris)
        {
            var node = new Node
            {
                Min = new Vector3d(double.MaxValue, double.MaxValue, double.MaxValue),
                Max = new Vector3d(double.MinValue, double.MinValue, double.MinValue)
            };
            foreach (int t in tris)
            {
                foreach (int v in _mesh.Triangles[t])
                {
                    var p = _mesh.Vertices[v];
                    node.Min = new Vector3d(Math.Min(node.Min.x, p.x), Math.Min(node.Min.y, p.y), Math.Min(node.Min.z, p.z));
                    node.Max = new Vector3d(Math.Max(node.Max.x, p.x), Math.Max(node.Max.y, p.y), Math.Max(node.Max.z, p.z));
                }
            }
            if (tris.Count <= 4)
            {
                node.Triangles = tris;
                return node;
            }

            var size = node.Max - node.Min;
            int axis = size.x >= size.y && size.x >= size.z ? 0 : size.y >= size.z ? 1 : 2;
            double Coord(Vector3d p) => axis == 0 ? p.x : axis == 1 ? p.y : p.z;
            double mid = Coord(0.5 * (node.Min + node.Max));
            var left = tris.Where(t => Coord(Centroid(t)) < mid).ToList();
            var right = tris.Where(t => Coord(Centroid(t)) >= mid).ToList();
            if (left.Count == 0 || right.Count == 0)
            {
                // All centroids on one side: split the list in half instead.
                var sorted = tris.OrderBy(t => Coord(Centroid(t))).ToList();
                left = sorted.Take(sorted.Count / 2).ToList();
                right = sorted.Skip(sorted.Count / 2).ToList();
            }
            node.Left = BuildNode(left);
            node.Right = BuildNode(right);
            return node;
        }
    }
}
