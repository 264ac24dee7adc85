/*
 * Wraps a single optional point, previewed as a small blue box and stored as one Vector3d.
 */
using g3;
using System;

namespace research_util
{
    public class PointData : BaseData
    {
        private Vector3d? Point;

        public PointData(object data) {
            // The as-cast yields null unless data is a boxed Vector3d.
            Point = data as Vector3d?;
            Type = DataType.PointData;
        }

        public PointData() {
            Type = DataType.PointData;
        }

        public override object GetData()
        {
            return Point;
        }

        public override DMesh3 Visualize()
        {
            var result = new MeshEditor(new DMesh3(true));
            result.Mesh.EnableVertexColors(Colorf.White);
            if (Point.HasValue) {
                // With no point the preview is an empty mesh; the box uses extents of 0.5 on each
                // axis.
                result.AppendBox(new Frame3f(Point.Value, Vector3f.AxisZ), new Vector3f(0.5f), Colorf.Blue);
            }
            return result.Mesh;
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            Vector3d temp = Vector3d.Zero;
            gSerialization.Restore(ref temp, reader);
            Point = temp;
        }

        public override void Store(ref System.IO.BinaryWriter writer)
        {
            // Store needs a point to be set, since Point.Value throws when Point has none.
            gSerialization.Store(Point.Value, writer);
        }
    }
}
