/*
 * Wraps one ToothData, a mesh with a frame and a tooth number. It previews as the mesh mapped
 * through its frame with red, green and blue axes, and is stored as mesh, frame and then an
 * integer.
 */
using g3;
using System;

namespace research_util
{
    public class ToothInfoData : BaseData
    {
        private ToothData Data;

        public ToothInfoData(object data) {
            // A value that is not ToothData leaves Data null.
            Data = data as ToothData;
            Type = DataType.ToothInfoData;
        }

        public ToothInfoData() {
            Type = DataType.ToothInfoData;
        }

        public override object GetData()
        {
            // Returns the held object itself, not a copy.
            return Data;
        }

        public override DMesh3 Visualize()
        {
            //add frame
            var result = new MeshEditor(new DMesh3(true));
            result.Mesh.EnableVertexColors(Colorf.White);
            // Copied so FromFrame does not move the stored mesh.
            var mesh = new DMesh3(Data.Mesh, true, true, true);
            var frame = Data.Frame;
            MeshTransforms.FromFrame(mesh, frame);
            result.AppendMesh(mesh);
            Vector3d o = frame.Origin;
            Vector3d x = frame.X;
            Vector3d y = frame.Y;
            Vector3d z = frame.Z;

            float l = 10;
            // Doubled to give 0.2-wide lines, each axis 10 units long.
            float w = 0.1f;
            result.AppendLine(new Segment3d(o, o + x * l), w * 2, Colorf.Red);
            result.AppendLine(new Segment3d(o, o + y * l), w * 2, Colorf.Green);
            result.AppendLine(new Segment3d(o, o + z * l), w * 2, Colorf.Blue);

            return result.Mesh;
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            DMesh3 mesh = new DMesh3(true);
            Frame3f frame = Frame3f.Identity;
            gSerialization.Restore(mesh, reader);
            gSerialization.Restore(ref frame, reader);
            // The integer is read last, after mesh and frame, in the order Store wrote them.
            int toothNumber = reader.ReadInt32();
            Data = new ToothData(mesh, frame, toothNumber);
        }

        public override void Store(ref System.IO.BinaryWriter writer)
        {
            gSerialization.Store(Data.Mesh, writer);
            gSerialization.Store(Data.Frame, writer);
            writer.Write(Data.ToothNumber);
        }
    }
}
