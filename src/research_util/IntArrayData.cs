/*
 * Wraps a list of integers with an empty preview mesh and stores it through g3's list
 * serialization, in the same way as the double-list type.
 */
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace research_util
{
    public class IntArrayData : BaseData
    {
        private List<int> Data;

        public IntArrayData(object data) {
            // Data is null when the object passed in is not a List<int>.
            Data = data as List<int>;
            Type = DataType.IntArrayData;
        }

        public IntArrayData() {
            Type = DataType.IntArrayData;
        }

        public override object GetData()
        {
            // ToList hands out a new list rather than the stored one.
            return Data.ToList();
        }

        public override DMesh3 Visualize()
        {
            return new DMesh3(true);
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            List<int> data = new List<int>();
            gSerialization.Restore(data, reader);
            Data = data;
        }

        public override void Store(ref System.IO.BinaryWriter writer)
        {
            gSerialization.Store(Data, writer);
        }
    }
}
