/*
 * Holds a list of MeshInfo items, each a mesh with a frame, and can preview them or write them to
 * a binary stream. Each item is previewed as its mesh mapped through its frame, plus that frame's
 * colored axes. The stream layout is a count, then for each item its mesh followed by its frame,
 * and Restore reads them back in that order.
 */
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace research_util
{
    public class MeshInfoArrayData : BaseData
    {
        private List<MeshInfo> Data;

        public MeshInfoArrayData(object data) {
            Data = data as List<MeshInfo>;
            Type = DataType.MeshInfoArrayData;
        }

        public MeshInfoArrayData() {
            Type = DataType.MeshInfoArrayData;
        }

        // copy
        public override object GetData()
        {
            // Makes new MeshInfo objects from each item's mesh and frame.
            return Data.Select(m => new MeshInfo(m.Mesh, m.Frame)).ToList();
        }

        public override DMesh3 Visualize()
        {
            //add frame
            var result = new MeshEditor(new DMesh3(true));
            result.Mesh.EnableVertexColors(Colorf.White);
            foreach (var meshInfo in Data) {
                // The mesh is copied first because FromFrame changes the mesh it is given, and the
                // stored mesh must keep its coordinates.
                var mesh = new DMesh3(meshInfo.Mesh, true, true, true);
                var frame = meshInfo.Frame;
                MeshTransforms.FromFrame(mesh, frame);
                result.AppendMesh(mesh);
                Vector3d o = frame.Origin;
                Vector3d x = frame.X;
                Vector3d y = frame.Y;
                Vector3d z = frame.Z;

                float l = 10;
                // Lines end up 0.2 wide because w is doubled; each axis is 10 units long.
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
            List<MeshInfo> results = new List<MeshInfo>();
            for (int i = 0; i < count; i++) {
                DMesh3 mesh = new DMesh3(true);
                Frame3f frame = Frame3f.Identity;
                gSerialization.Restore(mesh, reader);
                // The frame must be read after the mesh to match Store.
                gSerialization.Restore(ref frame, reader);
                results.Add(new MeshInfo(mesh, frame));
            }
            Data = results;
        }

        public override void Store(ref System.IO.BinaryWriter writer)
        {
            writer.Write(Data.Count);
            for (int i = 0; i < Data.Count; i++) {
                gSerialization.Store(Data[i].Mesh, writer);
                gSerialization.Store(Data[i].Frame, writer);
            }
        }
    }
}
