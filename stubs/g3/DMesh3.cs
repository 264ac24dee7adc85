// Stand-in for geometry3Sharp (namespace g3): a triangle mesh with optional per-vertex normals and
// colours. Vertices are never removed, so every mesh is compact and vertex ids run 0..n-1.
namespace g3
{
    public struct AxisAlignedBox3d
    {
        public Vector3d Min;
        public Vector3d Max;

        /// <summary>
        /// An empty box has Min above Max, so its centre is 0 and its extents are 0.
        /// </summary>
        public Vector3d Center => 0.5 * (Min + Max);
        public double Width => Math.Max(Max.x - Min.x, 0);
        public double Height => Math.Max(Max.y - Min.y, 0);
    }

    public class DMesh3
    {
        internal List<Vector3d> Vertices = new();
        internal List<Vector3f> Normals;
        internal List<Colorf> Colors;
        internal List<int[]> Triangles = new();

        public DMesh3(bool bWantNormals = true)
        {
            if (bWantNormals)
                Normals = new List<Vector3f>();
        }

        public DMesh3(DMesh3 copy, bool bCompact, bool bNormals, bool bColors)
        {
            // Meshes here are always compact, so bCompact changes nothing.
            Vertices = new List<Vector3d>(copy.Vertices);
            if (bNormals && copy.Normals != null)
                Normals = new List<Vector3f>(copy.Normals);
            if (bColors && copy.Colors != null)
                Colors = new List<Colorf>(copy.Colors);
            Triangles = copy.Triangles.Select(t => (int[])t.Clone()).ToList();
        }

        // No member of this stand-in makes UVs, so there are none to copy.
        public DMesh3(DMesh3 copy, bool bCompact, bool bNormals, bool bColors, bool bUVs)
            : this(copy, bCompact, bNormals, bColors) { }

        public int VertexCount => Vertices.Count;
        internal int TriangleCount => Triangles.Count;
        public bool HasVertexColors => Colors != null;
        internal bool HasVertexNormals => Normals != null;

        public IEnumerable<int> VertexIndices() => Enumerable.Range(0, Vertices.Count);

        public void EnableVertexColors(Colorf initial)
        {
            if (Colors != null)
                return;
            Colors = Enumerable.Repeat(initial, Vertices.Count).ToList();
        }

        public void SetVertexColor(int vid, Colorf c)
        {
            if (Colors != null)
                Colors[vid] = c;
        }

        public AxisAlignedBox3d CachedBounds
        {
            get
            {
                var box = new AxisAlignedBox3d
                {
                    Min = new Vector3d(double.MaxValue, double.MaxValue, double.MaxValue),
                    Max = new Vector3d(double.MinValue, double.MinValue, double.MinValue)
                };
                foreach (var v in Vertices)
                {
                    box.Min = new Vector3d(Math.Min(box.Min.x, v.x), Math.Min(box.Min.y, v.y), Math.Min(box.Min.z, v.z));
                    box.Max = new Vector3d(Math.Max(box.Max.x, v.x), Math.Max(box.Max.y, v.y), Math.Max(box.Max.z, v.z));
                }
                return box;
            }
        }

        /// <summary>
        /// Adds a vertex; a missing normal is +Z and a missing colour white, where the mesh keeps them.
        /// </summary>
        internal int AppendVertex(Vector3d v, Vector3f? n = null, Colorf? c = null)
        {
            Vertices.Add(v);
            Normals?.Add(n ?? Vector3f.AxisZ);
            Colors?.Add(c ?? Colorf.White);
            return Vertices.Count - 1;
        }

        internal void AppendTriangle(int a, int b, int c)
        {
            Triangles.Add(new[] { a, b, c });
        }

        internal Vector3f? GetNormal(int vid) => Normals != null ? Normals[vid] : null;
        internal Colorf? GetColor(int vid) => Colors != null ? Colors[vid] : null;
    }
}
