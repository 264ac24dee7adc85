// Stand-in for geometry3Sharp (namespace g3): sphere and polygon generators and mesh extrusion.
namespace g3
{
    /// <summary>
    /// A closed sphere made by pushing the grid points of a subdivided cube out to the radius.
    /// </summary>
    public class Sphere3Generator_NormalizedCube
    {
        public double Radius = 1;
        private const int N = 4;
        private DMesh3 _mesh;

        public void Generate()
        {
            _mesh = new DMesh3(true);
            // Grid points are welded by their integer lattice position on the cube surface.
            var ids = new Dictionary<(int, int, int), int>();
            int Vertex(int i, int j, int k)
            {
                if (!ids.TryGetValue((i, j, k), out int id))
                {
                    var d = new Vector3d(2.0 * i / N - 1, 2.0 * j / N - 1, 2.0 * k / N - 1).Normalized;
                    id = _mesh.AppendVertex(Radius * d, d.ToFloat());
                    ids[(i, j, k)] = id;
                }
                return id;
            }

            // Each face: a fixed axis at 0 or N, and two running axes ordered so the face looks out.
            for (int axis = 0; axis < 3; axis++)
            {
                for (int side = 0; side <= 1; side++)
                {
                    for (int u = 0; u < N; u++)
                    {
                        for (int v = 0; v < N; v++)
                        {
                            var q = new int[4];
                            (int, int)[] uv = { (u, v), (u + 1, v), (u + 1, v + 1), (u, v + 1) };
                            for (int c = 0; c < 4; c++)
                            {
                                var (a, b) = side == 1 ? uv[c] : (uv[c].Item2, uv[c].Item1);
                                int f = side * N;
                                q[c] = axis == 0 ? Vertex(f, a, b) : axis == 1 ? Vertex(b, f, a) : Vertex(a, b, f);
                            }
                            _mesh.AppendTriangle(q[0], q[1], q[2]);
                            _mesh.AppendTriangle(q[0], q[2], q[3]);
                        }
                    }
                }
            }
        }

        public DMesh3 MakeDMesh() => new DMesh3(_mesh, true, true, true);
    }

    /// <summary>
    /// Triangulates a polygon with holes at z = 0, facing +Z: each hole is joined to the outer loop
    /// by a bridge, and the single loop that results is cut into triangles by ear clipping.
    /// </summary>
    public class TriangulatedPolygonGenerator
    {
        public GeneralPolygon2d Polygon;
        private List<Vector2d> _points;
        private List<int[]> _triangles;

        public void Generate()
        {
            var outer = Polygon.Outer.Vertices.ToList();
            if (Polygon2d.SignedArea(outer) < 0)
                outer.Reverse();
            var loop = outer;
            // Holes with the largest x are bridged first, so later bridges can cross no earlier hole.
            foreach (var hole in Polygon.Holes.Select(h => h.Vertices.ToList()).OrderByDescending(h => h.Max(p => p.x)))
            {
                if (Polygon2d.SignedArea(hole) > 0)
                    hole.Reverse();
                loop = Bridge(loop, hole);
            }

            _points = loop;
            _triangles = EarClip(loop);
        }

        public void MakeMesh(DMesh3 mesh)
        {
            // The two copies of each bridge end become one vertex, so the bridge leaves no seam.
            var ids = new Dictionary<(double, double), int>();
            var map = _points.Select(p =>
            {
                if (!ids.TryGetValue((p.x, p.y), out int id))
                    ids[(p.x, p.y)] = id = mesh.AppendVertex(new Vector3d(p.x, p.y, 0), Vector3f.AxisZ);
                return id;
            }).ToList();
            foreach (var t in _triangles)
                mesh.AppendTriangle(map[t[0]], map[t[1]], map[t[2]]);
        }

        // Joins the hole's right-most vertex to the nearest loop vertex that it can see.
        private static List<Vector2d> Bridge(List<Vector2d> loop, List<Vector2d> hole)
        {
            int h = 0;
            for (int i = 1; i < hole.Count; i++)
                if (hole[i].x > hole[h].x)
                    h = i;
            var hp = hole[h];

            int best = -1;
            double bestDist = double.MaxValue;
            for (int i = 0; i < loop.Count; i++)
            {
                double d = Dist2(loop[i], hp);
                if (d < bestDist && Visible(loop, hole, hp, loop[i]))
                {
                    best = i;
                    bestDist = d;
                }
            }
            if (best < 0)
                best = Enumerable.Range(0, loop.Count).OrderBy(i => Dist2(loop[i], hp)).First();

            var result = new List<Vector2d>(loop.Count + hole.Count + 2);
            result.AddRange(loop.Take(best + 1));
            for (int k = 0; k <= hole.Count; k++)
                result.Add(hole[(h + k) % hole.Count]);
            result.AddRange(loop.Skip(best));
            return result;
        }

        private static bool Visible(List<Vector2d> loop, List<Vector2d> hole, Vector2d a, Vector2d b)
        {
            foreach (var ring in new[] { loop, hole })
            {
                for (int i = 0; i < ring.Count; i++)
                {
                    var p = ring[i];
                    var q = ring[(i + 1) % ring.Count];
                    if (Same(p, a) || Same(p, b) || Same(q, a) || Same(q, b))
                        continue;
                    if (SegmentsCross(a, b, p, q))
                        return false;
                }
            }
            return true;
        }

        private static List<int[]> EarClip(List<Vector2d> pts)
        {
            var tris = new List<int[]>();
            var idx = Enumerable.Range(0, pts.Count).ToList();
            int guard = 0;
            while (idx.Count > 3 && guard < pts.Count * pts.Count)
            {
                guard++;
                bool clipped = false;
                for (int i = 0; i < idx.Count; i++)
                {
                    int ia = idx[(i + idx.Count - 1) % idx.Count], ib = idx[i], ic = idx[(i + 1) % idx.Count];
                    if (IsEar(pts, idx, ia, ib, ic))
                    {
                        if (Cross(pts[ia], pts[ib], pts[ic]) > 1e-12)
                            tris.Add(new[] { ia, ib, ic });
                        idx.RemoveAt(i);
                        clipped = true;
                        break;
                    }
                }
                if (!clipped)
                {
                    // Degenerate leftovers: close them with a fan so the loop still ends.
                    for (int i = 1; i + 1 < idx.Count; i++)
                        if (Math.Abs(Cross(pts[idx[0]], pts[idx[i]], pts[idx[i + 1]])) > 1e-12)
                            tris.Add(new[] { idx[0], idx[i], idx[i + 1] });
                    return tris;
                }
            }
            if (idx.Count == 3 && Cross(pts[idx[0]], pts[idx[1]], pts[idx[2]]) > 1e-12)
                tris.Add(new[] { idx[0], idx[1], idx[2] });
            return tris;
        }

        private static bool IsEar(List<Vector2d> pts, List<int> idx, int ia, int ib, int ic)
        {
            double cross = Cross(pts[ia], pts[ib], pts[ic]);
            if (cross < -1e-12)
                return false;
            if (cross <= 1e-12)
                return true; // a straight or doubled-back corner is dropped without a triangle
            foreach (int j in idx)
            {
                if (j == ia || j == ib || j == ic)
                    continue;
                var p = pts[j];
                if (Same(p, pts[ia]) || Same(p, pts[ib]) || Same(p, pts[ic]))
                    continue;
                if (Cross(pts[ia], pts[ib], p) >= 0 && Cross(pts[ib], pts[ic], p) >= 0 && Cross(pts[ic], pts[ia], p) >= 0)
                    return false;
            }
            return true;
        }

        private static double Cross(Vector2d a, Vector2d b, Vector2d c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
        private static double Dist2(Vector2d a, Vector2d b) => (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y);
        private static bool Same(Vector2d a, Vector2d b) => Dist2(a, b) < 1e-18;

        private static bool SegmentsCross(Vector2d a, Vector2d b, Vector2d p, Vector2d q)
        {
            double d1 = Cross(a, b, p), d2 = Cross(a, b, q), d3 = Cross(p, q, a), d4 = Cross(p, q, b);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }
    }

    /// <summary>
    /// Turns an open surface into a closed solid in place: the surface is kept facing the other
    /// way, a copy moved by ExtrudedPositionF closes the other side, and walls join the two along
    /// the boundary edges.
    /// </summary>
    public class MeshExtrudeMesh
    {
        internal DMesh3 Mesh;
        public Func<Vector3d, Vector3f, int, Vector3d> ExtrudedPositionF;

        public MeshExtrudeMesh(DMesh3 mesh)
        {
            Mesh = mesh;
        }

        public bool Extrude()
        {
            int n = Mesh.VertexCount;
            var normals = Mesh.Normals ?? VertexNormals(Mesh);
            var original = Mesh.Triangles.ToList();

            for (int i = 0; i < n; i++)
                Mesh.AppendVertex(ExtrudedPositionF(Mesh.Vertices[i], normals[i], i), normals[i], Mesh.GetColor(i));

            var directed = new HashSet<(int, int)>();
            foreach (var t in original)
                for (int k = 0; k < 3; k++)
                    directed.Add((t[k], t[(k + 1) % 3]));

            Mesh.Triangles.Clear();
            foreach (var t in original)
            {
                Mesh.AppendTriangle(t[0], t[2], t[1]);
                Mesh.AppendTriangle(t[0] + n, t[1] + n, t[2] + n);
            }
            foreach (var (a, b) in directed)
            {
                if (directed.Contains((b, a)))
                    continue;
                Mesh.AppendTriangle(a, b, b + n);
                Mesh.AppendTriangle(a, b + n, a + n);
            }
            return true;
        }

        private static List<Vector3f> VertexNormals(DMesh3 mesh)
        {
            var sums = Enumerable.Repeat(Vector3d.Zero, mesh.VertexCount).ToList();
            foreach (var t in mesh.Triangles)
            {
                var fn = (mesh.Vertices[t[1]] - mesh.Vertices[t[0]]).Cross(mesh.Vertices[t[2]] - mesh.Vertices[t[0]]);
                foreach (int v in t)
                    sums[v] = sums[v] + fn;
            }
            return sums.Select(s => s.Normalized.ToFloat()).ToList();
        }
    }
}
