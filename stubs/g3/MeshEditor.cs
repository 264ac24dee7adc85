// Stand-in for geometry3Sharp (namespace g3): appending meshes and simple solids, and moving meshes.
namespace g3
{
    public class MeshEditor
    {
        public DMesh3 Mesh;

        public MeshEditor(DMesh3 mesh)
        {
            Mesh = mesh;
        }

        /// <summary>
        /// Copies every vertex and triangle of source into Mesh; vertices keep the source's normals
        /// and colours where it has them.
        /// </summary>
        public void AppendMesh(DMesh3 source)
        {
            int offset = Mesh.VertexCount;
            for (int i = 0; i < source.VertexCount; i++)
                Mesh.AppendVertex(source.Vertices[i], source.GetNormal(i), source.GetColor(i));
            foreach (var t in source.Triangles)
                Mesh.AppendTriangle(t[0] + offset, t[1] + offset, t[2] + offset);
        }

        public static void Append(DMesh3 appendTo, DMesh3 append)
        {
            new MeshEditor(appendTo).AppendMesh(append);
        }

        /// <summary>
        /// A closed box centred on the frame's origin, along its axes.
        /// </summary>
        public void AppendBox(Frame3f frame, Vector3f extents, Colorf color)
        {
            int start = Mesh.VertexCount;
            for (int k = 0; k < 8; k++)
            {
                var local = new Vector3d((k & 1) == 0 ? -extents.x : extents.x,
                                         (k & 2) == 0 ? -extents.y : extents.y,
                                         (k & 4) == 0 ? -extents.z : extents.z);
                Mesh.AppendVertex(frame.FromFrameP(local), frame.FromFrameV(local).Normalized.ToFloat(), color);
            }

            // Two outward-facing triangles per side, by corner bits (x = 1, y = 2, z = 4).
            int[][] quads =
            {
                new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 },
                new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 }
            };
            foreach (var q in quads)
            {
                Mesh.AppendTriangle(start + q[0], start + q[1], start + q[2]);
                Mesh.AppendTriangle(start + q[0], start + q[2], start + q[3]);
            }
        }

        /// <summary>
        /// A thin box from P0 to P1 whose square section is width across.
        /// </summary>
        public void AppendLine(Segment3d seg, float width, Colorf color)
        {
            var dir = seg.P1 - seg.P0;
            var frame = new Frame3f(0.5 * (seg.P0 + seg.P1), dir);
            AppendBox(frame, new Vector3f(width / 2, width / 2, (float)(dir.Length / 2)), color);
        }

        /// <summary>
        /// A closed tube of the given radius through the points in order: an 8-sided ring at each
        /// point, side walls between rings and flat caps at both ends.
        /// </summary>
        public void AppendPathSolid(Vector3d[] points, double radius, Colorf color)
        {
            if (points.Length < 2)
                return;

            const int sides = 8;
            int start = Mesh.VertexCount;
            for (int i = 0; i < points.Length; i++)
            {
                var tangent = points[Math.Min(i + 1, points.Length - 1)] - points[Math.Max(i - 1, 0)];
                var frame = new Frame3f(points[i], tangent);
                for (int k = 0; k < sides; k++)
                {
                    double a = 2 * Math.PI * k / sides;
                    var radial = Math.Cos(a) * (Vector3d)frame.X + Math.Sin(a) * (Vector3d)frame.Y;
                    Mesh.AppendVertex(points[i] + radius * radial, radial.ToFloat(), color);
                }
            }

            for (int i = 0; i + 1 < points.Length; i++)
            {
                for (int k = 0; k < sides; k++)
                {
                    int a = start + i * sides + k, b = start + i * sides + (k + 1) % sides;
                    Mesh.AppendTriangle(a, b, b + sides);
                    Mesh.AppendTriangle(a, b + sides, a + sides);
                }
            }

            int first = Mesh.AppendVertex(points[0], null, color);
            int last = Mesh.AppendVertex(points[^1], null, color);
            int lastRing = start + (points.Length - 1) * sides;
            for (int k = 0; k < sides; k++)
            {
                Mesh.AppendTriangle(first, start + (k + 1) % sides, start + k);
                Mesh.AppendTriangle(last, lastRing + k, lastRing + (k + 1) % sides);
            }
        }
    }

    public static class MeshTransforms
    {
        public static void Translate(DMesh3 mesh, Vector3d v)
        {
            for (int i = 0; i < mesh.VertexCount; i++)
                mesh.Vertices[i] = mesh.Vertices[i] + v;
        }

        public static void Scale(DMesh3 mesh, double s)
        {
            for (int i = 0; i < mesh.VertexCount; i++)
                mesh.Vertices[i] = s * mesh.Vertices[i];
        }

        /// <summary>
        /// Takes frame-local positions and normals to world space.
        /// </summary>
        public static void FromFrame(DMesh3 mesh, Frame3f frame)
        {
            for (int i = 0; i < mesh.VertexCount; i++)
            {
                mesh.Vertices[i] = frame.FromFrameP(mesh.Vertices[i]);
                if (mesh.Normals != null)
                    mesh.Normals[i] = frame.FromFrameV(mesh.Normals[i]).ToFloat();
            }
        }
    }
}
