// Stand-in for geometry3Sharp (namespace g3): 2D polygons and a polygon font read from TrueType
// outlines through SkiaSharp.
using SkiaSharp;

namespace g3
{
    public class Polygon2d
    {
        private readonly List<Vector2d> _vertices = new();

        public IReadOnlyList<Vector2d> Vertices => _vertices;

        public void AppendVertex(Vector2d v)
        {
            _vertices.Add(v);
        }

        internal void RemoveLastVertex()
        {
            _vertices.RemoveAt(_vertices.Count - 1);
        }

        internal Polygon2d Duplicate()
        {
            var p = new Polygon2d();
            p._vertices.AddRange(_vertices);
            return p;
        }

        // Positive for counter-clockwise loops (y up).
        internal static double SignedArea(IReadOnlyList<Vector2d> v)
        {
            double a = 0;
            for (int i = 0; i < v.Count; i++)
            {
                var p = v[i];
                var q = v[(i + 1) % v.Count];
                a += p.x * q.y - q.x * p.y;
            }
            return a / 2;
        }

        internal bool Contains(Vector2d pt)
        {
            bool inside = false;
            for (int i = 0, j = _vertices.Count - 1; i < _vertices.Count; j = i++)
            {
                var a = _vertices[i];
                var b = _vertices[j];
                if ((a.y > pt.y) != (b.y > pt.y) && pt.x < (b.x - a.x) * (pt.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }
    }

    public class GeneralPolygon2d
    {
        public Polygon2d Outer { get; set; } = new Polygon2d();
        public List<Polygon2d> Holes { get; } = new();

        /// <summary>
        /// With bCheckContainment a hole outside Outer throws; with bCheckOrientation a hole that
        /// winds the same way as Outer throws.
        /// </summary>
        public void AddHole(Polygon2d hole, bool bCheckContainment = true, bool bCheckOrientation = true)
        {
            // This stub tests only that each hole vertex lies inside Outer; geometry3Sharp's
            // AddHole also rejects a hole whose edges cross Outer or that intersects a hole
            // already added.
            if (bCheckContainment && hole.Vertices.Any(v => !Outer.Contains(v)))
                throw new Exception("GeneralPolygon2d.AddHole: hole is not contained in outer polygon");
            if (bCheckOrientation && Math.Sign(Polygon2d.SignedArea(hole.Vertices)) == Math.Sign(Polygon2d.SignedArea(Outer.Vertices)))
                throw new Exception("GeneralPolygon2d.AddHole: hole has same orientation as outer polygon");
            Holes.Add(hole);
        }

        public GeneralPolygon2d Duplicate()
        {
            var g = new GeneralPolygon2d { Outer = Outer.Duplicate() };
            g.Holes.AddRange(Holes.Select(h => h.Duplicate()));
            return g;
        }
    }

    public class PolygonFont2d
    {
        public class CharacterInfo
        {
            public GeneralPolygon2d[] Polygons;
        }

        public Dictionary<string, CharacterInfo> Characters = new();

        public void AddCharacter(string s, GeneralPolygon2d[] polygons)
        {
            Characters[s] = new CharacterInfo { Polygons = polygons };
        }

        public bool HasCharacter(char c) => Characters.ContainsKey(c.ToString());

        public GeneralPolygon2d[] GetCharacter(char c) => Characters[c.ToString()].Polygons;

        /// <summary>
        /// Reads the printable ASCII glyphs of a TrueType font at 64 units per em, y up. Curves are
        /// flattened into a few straight pieces; each outer contour, with the contours it holds,
        /// becomes one polygon, largest first. Outer loops wind counter-clockwise, holes clockwise.
        /// </summary>
        public static PolygonFont2d ReadFont(string fontFile)
        {
            using var typeface = SKTypeface.FromFile(fontFile) ?? throw new FileNotFoundException(fontFile);
            using var font = new SKFont(typeface, 64);
            var result = new PolygonFont2d();
            for (char c = '!'; c <= '~'; c++)
            {
                ushort glyph = font.GetGlyph(c);
                if (glyph == 0)
                    continue;
                using var path = font.GetGlyphPath(glyph);
                var contours = Contours(path).Where(p => p.Vertices.Count >= 3 && Math.Abs(Polygon2d.SignedArea(p.Vertices)) > 1e-6).ToList();
                if (contours.Count == 0)
                    continue;
                result.AddCharacter(c.ToString(), Group(contours));
            }
            return result;
        }

        // A contour inside an odd number of others is a hole of the smallest outer contour around it.
        private static GeneralPolygon2d[] Group(List<Polygon2d> contours)
        {
            double Area(Polygon2d p) => Math.Abs(Polygon2d.SignedArea(p.Vertices));
            bool Inside(Polygon2d inner, Polygon2d outer) => outer != inner && Area(outer) > Area(inner) && inner.Vertices.All(outer.Contains);
            var depth = contours.Select(c => contours.Count(o => Inside(c, o))).ToList();

            var polygons = new List<GeneralPolygon2d>();
            var outers = new List<Polygon2d>();
            for (int i = 0; i < contours.Count; i++)
            {
                if (depth[i] % 2 != 0)
                    continue;
                var outer = Oriented(contours[i], true);
                outers.Add(contours[i]);
                polygons.Add(new GeneralPolygon2d { Outer = outer });
            }
            for (int i = 0; i < contours.Count; i++)
            {
                if (depth[i] % 2 == 0)
                    continue;
                int owner = Enumerable.Range(0, outers.Count).Where(k => Inside(contours[i], outers[k])).OrderBy(k => Area(outers[k])).First();
                polygons[owner].AddHole(Oriented(contours[i], false), false, true);
            }
            return polygons.OrderByDescending(p => Area(p.Outer)).ToArray();
        }

        private static Polygon2d Oriented(Polygon2d p, bool ccw)
        {
            if (Polygon2d.SignedArea(p.Vertices) > 0 == ccw)
                return p;
            var r = new Polygon2d();
            for (int i = p.Vertices.Count - 1; i >= 0; i--)
                r.AppendVertex(p.Vertices[i]);
            return r;
        }

        private static List<Polygon2d> Contours(SKPath path)
        {
            const int steps = 2;
            var list = new List<Polygon2d>();
            Polygon2d current = null;
            void Add(SKPoint p)
            {
                // Skia's glyph space is y down; polygons here are y up.
                current.AppendVertex(new Vector2d(p.X, -p.Y));
            }

            using var it = path.CreateRawIterator();
            var pts = new SKPoint[4];
            SKPathVerb verb;
            while ((verb = it.Next(pts)) != SKPathVerb.Done)
            {
                switch (verb)
                {
                    case SKPathVerb.Move:
                        current = new Polygon2d();
                        list.Add(current);
                        Add(pts[0]);
                        break;
                    case SKPathVerb.Line:
                        Add(pts[1]);
                        break;
                    case SKPathVerb.Quad:
                    case SKPathVerb.Conic:
                        for (int s = 1; s <= steps; s++)
                        {
                            float t = (float)s / steps, u = 1 - t;
                            Add(new SKPoint(u * u * pts[0].X + 2 * u * t * pts[1].X + t * t * pts[2].X,
                                            u * u * pts[0].Y + 2 * u * t * pts[1].Y + t * t * pts[2].Y));
                        }
                        break;
                    case SKPathVerb.Cubic:
                        for (int s = 1; s <= steps; s++)
                        {
                            float t = (float)s / steps, u = 1 - t;
                            Add(new SKPoint(u * u * u * pts[0].X + 3 * u * u * t * pts[1].X + 3 * u * t * t * pts[2].X + t * t * t * pts[3].X,
                                            u * u * u * pts[0].Y + 3 * u * u * t * pts[1].Y + 3 * u * t * t * pts[2].Y + t * t * t * pts[3].Y));
                        }
                        break;
                }
            }

            // A closed contour ends where it began; drop the repeated point.
            foreach (var p in list)
                RemoveClosingDuplicate(p);
            return list;
        }

        private static void RemoveClosingDuplicate(Polygon2d p)
        {
            var v = p.Vertices;
            if (v.Count > 1 && Math.Abs(v[0].x - v[^1].x) < 1e-6 && Math.Abs(v[0].y - v[^1].y) < 1e-6)
                p.RemoveLastVertex();
        }
    }
}
