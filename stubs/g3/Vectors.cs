// Stand-in for geometry3Sharp (namespace g3): vectors, colours, frames and segments.
// Only the members that the project calls; no registry here serves the real library.
namespace g3
{
    public struct Vector2d
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3f
    {
        public float x;
        public float y;
        public float z;

        public Vector3f(float f)
        {
            x = y = z = f;
        }

        internal Vector3f(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static readonly Vector3f AxisZ = new Vector3f(0, 0, 1);

        public static Vector3f operator *(float f, Vector3f v) => new Vector3f(f * v.x, f * v.y, f * v.z);
    }

    public struct Vector3d
    {
        public double x;
        public double y;
        public double z;

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3d(Vector3f v) : this(v.x, v.y, v.z) { }

        public static readonly Vector3d Zero = new Vector3d(0, 0, 0);
        public static readonly Vector3d AxisX = new Vector3d(1, 0, 0);
        public static readonly Vector3d AxisY = new Vector3d(0, 1, 0);
        public static readonly Vector3d AxisZ = new Vector3d(0, 0, 1);

        public static implicit operator Vector3d(Vector3f v) => new Vector3d(v);

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.x, -a.y, -a.z);
        public static Vector3d operator *(double s, Vector3d a) => new Vector3d(s * a.x, s * a.y, s * a.z);
        public static Vector3d operator *(Vector3d a, double s) => s * a;
        // Component-wise product.
        public static Vector3d operator *(Vector3d a, Vector3d b) => new Vector3d(a.x * b.x, a.y * b.y, a.z * b.z);

        internal double Dot(Vector3d b) => x * b.x + y * b.y + z * b.z;
        internal Vector3d Cross(Vector3d b) => new Vector3d(y * b.z - z * b.y, z * b.x - x * b.z, x * b.y - y * b.x);
        internal double Length => Math.Sqrt(Dot(this));

        internal Vector3d Normalized
        {
            get
            {
                double len = Length;
                return len > 1e-12 ? this * (1.0 / len) : Zero;
            }
        }

        internal Vector3f ToFloat() => new Vector3f((float)x, (float)y, (float)z);
    }

    /// <summary>
    /// This stub has no alpha channel, while geometry3Sharp's Colorf also carries an a component,
    /// which its three-component constructor sets to 1.
    /// </summary>
    public struct Colorf
    {
        public float r;
        public float g;
        public float b;

        internal Colorf(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public static readonly Colorf White = new Colorf(1, 1, 1);
        public static readonly Colorf Red = new Colorf(1, 0, 0);
        public static readonly Colorf Green = new Colorf(0, 1, 0);
        public static readonly Colorf Blue = new Colorf(0, 0, 1);
        public static readonly Colorf Gold = new Colorf(1, 0.84f, 0);
    }

    /// <summary>
    /// An origin with three orthonormal axes.
    /// </summary>
    public struct Frame3f
    {
        /// <summary>
        /// Origin and the axes are plain fields in this stub, while geometry3Sharp keeps the origin
        /// and a rotation quaternion and derives X, Y and Z from that rotation.
        /// </summary>
        public Vector3f Origin;
        public Vector3f X;
        public Vector3f Y;
        public Vector3f Z;

        public static readonly Frame3f Identity = new Frame3f(Vector3d.Zero, Vector3d.AxisZ);

        /// <summary>
        /// A frame at origin whose Z axis is setZ; X and Y are the world axes turned by the
        /// smallest rotation that takes world Z onto setZ.
        /// </summary>
        public Frame3f(Vector3d origin, Vector3d setZ)
        {
            Vector3d z = setZ.Normalized;
            Vector3d x = Vector3d.AxisX;
            Vector3d y = Vector3d.AxisY;
            Vector3d axis = Vector3d.AxisZ.Cross(z);
            double sin = axis.Length;
            double cos = Vector3d.AxisZ.Dot(z);
            if (sin > 1e-9)
            {
                axis = axis * (1.0 / sin);
                x = Rotate(x, axis, cos, sin);
                y = Rotate(y, axis, cos, sin);
            }
            else if (cos < 0)
            {
                // Half turn about X.
                y = -y;
            }

            Origin = origin.ToFloat();
            X = x.ToFloat();
            Y = y.ToFloat();
            Z = z.ToFloat();
        }

        // Rodrigues' rotation about a unit axis.
        private static Vector3d Rotate(Vector3d v, Vector3d axis, double cos, double sin)
        {
            return v * cos + axis.Cross(v) * sin + axis * (axis.Dot(v) * (1 - cos));
        }

        internal Vector3d FromFrameP(Vector3d p)
        {
            return (Vector3d)Origin + p.x * (Vector3d)X + p.y * (Vector3d)Y + p.z * (Vector3d)Z;
        }

        internal Vector3d FromFrameV(Vector3d v)
        {
            return v.x * (Vector3d)X + v.y * (Vector3d)Y + v.z * (Vector3d)Z;
        }
    }

    public struct Segment3d
    {
        public Vector3d P0;
        public Vector3d P1;

        public Segment3d(Vector3d p0, Vector3d p1)
        {
            P0 = p0;
            P1 = p1;
        }
    }
}
