/*
 * Holds a flat list of points, previewed as small blue spheres and stored as one float list of x,
 * y, z triples. Store narrows each coordinate from double to float, so restored points can differ
 * slightly from the originals.
 */
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace research_util
{
    public class PointArrayData : BaseData
    {
        private List<Vector3d> Data;

        public PointArrayData(object data) {
            Data = data as List<Vector3d>;
            Type = DataType.PointArrayData;
        }

        public PointArrayData() {
            Type = DataType.PointArrayData;
        }

        public override object GetData()
        {
            // Hands out a new list rather than the stored one.
            return Data.ToList();
        }

        public override DMesh3 Visualize()
        {
            DMesh3 result = new DMesh3(true);
            result.EnableVertexColors(Colorf.White);
            Colorf color = Colorf.Blue;
            foreach (var point in Data) {
                // A sphere of radius 0.1 is generated for every point and then moved onto it.
                Sphere3Generator_NormalizedCube g = new Sphere3Generator_NormalizedCube() { Radius = 0.1f };
                g.Generate();
                var mesh = g.MakeDMesh();
                mesh.EnableVertexColors(color);
                MeshTransforms.Translate(mesh, point);
                MeshEditor.Append(result, mesh);
            }
            return result;
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            List<float> data = new List<float>();
            gSerialization.Restore(data, reader);

            List<Vector3d> results = new List<Vector3d>();
            // Integer division groups the floats in threes; with 7 floats, count is 2 and the
            // seventh float is not read.
            int count = data.Count / 3;
            for (int i = 0; i < count; i++) {
                results.Add(new Vector3d(data[i * 3], data[i * 3 + 1], data[i * 3 + 2]));
            }

            Data = results;
        }

        public override void Store(ref System.IO.BinaryWriter writer)
        {
            List<Vector3d> points = Data;
            // Capacity is three floats per point.
            List <float> data = new List<float>(points.Count * 3);
            for (int i = 0; i < points.Count; i++) {
                data.AddRange(new[] { (float)points[i].x, (float)points[i].y, (float)points[i].z });
            }
            gSerialization.Store(data, writer);
        }
    }
}
