/*
 * Wraps a list of doubles as a data item with no visual form: its preview is an empty mesh, and it
 * is written and read through g3's list serialization.
 */
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace research_util
{
    public class DoubleArrayData : BaseData
    {
        private List<double> Data;

        public DoubleArrayData(object data) {
            // If data is not a List<double>, the as-cast leaves Data null.
            Data = data as List<double>;
            Type = DataType.DoubleArrayData;
        }

        public DoubleArrayData() {
            Type = DataType.DoubleArrayData;
        }

        public override object GetData()
        {
            // ToList gives callers a new list, so changing it leaves this object's list untouched.
            return Data.ToList();
        }

        public override DMesh3 Visualize()
        {
            return new DMesh3(true);
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            List<double> data = new List<double>();
            gSerialization.Restore(data, reader);
            Data = data;
        }

        public override void Store(ref System.IO.BinaryWriter writer)
        {
            gSerialization.Store(Data, writer);
        }
    }
}
