/*
 * Holds a list of ToothData items, each a mesh, a frame and a tooth number, and can preview them
 * or write them to a binary stream. The preview shows every mesh mapped through its frame, along
 * with that frame's colored axis lines. The stream layout is a count, then for each item its mesh,
 * its frame and an integer tooth number, and Restore reads the same sequence back.
 */
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace research_util
{
    public class ToothInfoArrayData : BaseData
    {
        private List<ToothData> Data;

        public ToothInfoArrayData(object data) {
            Data = data as List<ToothData>;
            Type = DataType.ToothInfoArrayData;
        }

        public ToothInfoArrayData() {
            Type = DataType.ToothInfoArrayData;
        }

        // copy
        public override object GetData()
        {
            // Builds new ToothData objects from each item's mesh, frame and tooth number.
            return Data.Select(m => new ToothData(m.Mesh, m.Frame, m.ToothNumber)).ToList();
        }

        public override DMesh3 Visualize()
        {
            //add frame
            var result = new MeshEditor(new DMesh3(true));
            result.Mesh.EnableVertexColors(Colorf.White);
            foreach (var toothInfo in Data) {
                // Copied because FromFrame alters the mesh passed to it, and the stored mesh must
                // keep its coordinates.
                var mesh = new DMesh3(toothInfo.Mesh, true, true, true);
                var frame = toothInfo.Frame;
                MeshTransforms.FromFrame(mesh, frame);
                result.AppendMesh(mesh);
                Vector3d o = frame.Origin;
                Vector3d x = frame.X;
                Vector3d y = frame.Y;
                Vector3d z = frame.Z;

                float l = 10;
                // Lines are drawn 0.2 wide after doubling, and 10 units long.
                float w = 0.1f;
                result.AppendLine(new Segment3d(o, o + x * l), w * 2, Colorf.Red);
                result.AppendLine(new Segment3d(o, o + y * l), w * 2, Colorf.Green);
                result.AppendLine(new Segment3d(o, o + z * l), w * 2, Colorf.Blue);
            }
            return result.Mesh;
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            int count = reader.ReadInt32();
            List<ToothData> results = new List<ToothData>();
            for (int i = 0; i < count; i++) {
                DMesh3 mesh = new DMesh3(true);
                Frame3f frame = Frame3f.Identity;
                gSerialization.Restore(mesh, reader);
                gSerialization.Restore(ref frame, reader);
                // The tooth number follows the frame, matching the order Store writes.
                int toothNumber = reader.ReadInt32();
                results.Add(new ToothData(mesh, frame, toothNumber));
            }
            Data = results;
        }

        public override void Store(ref System.IO.BinaryWriter writer)
        {
            writer.Write(Data.Count);
            for (int i = 0; i < Data.Count; i++) {
                gSerialization.Store(Data[i].Mesh, writer);
                gSerialization.Store(Data[i].Frame, writer);
                writer.Write(Data[i].ToothNumber);
            }
        }
    }
}
