/*
 * Carries an arbitrary object under the raw-object tag; it has an empty preview mesh and cannot be
 * written or read.
 */
using g3;
using System;

namespace research_util
{
    public class RawObjData : BaseData
    {
        /// <summary>
        /// Public and untyped, so any value may be held and replaced directly.
        /// </summary>
        public object Data;

        public RawObjData(object data){
            Data = data;
            Type = DataType.RawObjData;
        }

        public RawObjData() {
            Type = DataType.RawObjData;
        }

        public override object GetData()
        {
            return Data;
        }

        public override DMesh3 Visualize()
        {
            DMesh3 result = new DMesh3(true);
            if (!result.HasVertexColors) {
                result.EnableVertexColors(Colorf.White);
            }
            return result;
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            throw new NotSupportedException(); // please do not use this method.
        }

        public override void Store(ref System.IO.BinaryWriter writer)
        {
            // Writing throws NotSupportedException as well, so this type cannot go through binary
            // storage.
            throw new NotSupportedException();
        }
    }
}
