/*
 * Holds per-tooth drawing data for an SVG view: index lists, waypoint lists, pontic and
 * missing-tooth flags and center points or offsets keyed by integer, most paired with a Reverse
 * variant. The two methods return the upper or lower tooth numbers either as stored or in reverse
 * order.
 */
using System.Collections.Generic;

namespace fennotia
{
    public partial class SVGDataInfo
    {
        /// <summary>
        /// None of these fields has an initializer, so each is null until something assigns it.
        /// </summary>
        public List<int> ToothPointOutlineToToothIndex;
        public List<int> ToothPointInlineToToothIndex;
        public List<int> ToothPointOutlineToToothIndexReverse;
        public List<int> ToothPointInlineToToothIndexReverse;
        public List<int> ToothPointDetailToothIndex;
        public List<List<double>> ToothSVGForeImagePathWayPoints;
        public List<List<double>> ToothSVGBackgroundPathWayPoints;
        public List<List<double>> ToothDetailPathWayPoints;
        public Dictionary<int, bool> PonticFlags;
        public Dictionary<int, bool> PonticFlagsReverse;
        public Dictionary<int, bool> MissingToothFlags;
        public Dictionary<int, bool> MissingToothFlagsReverse;
        public List<int> LineHorizontalTiltExtent;
        public List<int> IprLineHorizontalTextTiltExtent;
        public List<int> UpToothNumberList;
        public List<int> LowerToothNumberList;
        public Dictionary<int, System.Numerics.Vector2> ToothGapLinePoints;
        public Dictionary<int, System.Numerics.Vector2> ToothGapLinePointsReverse;
        public Dictionary<int, System.Numerics.Vector2> ToothImageCenterPoints;
        public Dictionary<int, System.Numerics.Vector2> ToothImageCenterPointsReverse;
        public Dictionary<int, System.Numerics.Vector2> ToothImageUpperCenterPoints;
        public Dictionary<int, System.Numerics.Vector2> ToothImageUpperCenterPointsReverse;
        public Dictionary<int, System.Numerics.Vector2> ToothImageUpperCenterOffset;
        public Dictionary<int, System.Numerics.Vector2> ToothImageUpperCenterOffsetReverse;
        public Dictionary<int, System.Numerics.Vector2> ToothImageLowerCenterPoints;
        public Dictionary<int, System.Numerics.Vector2> ToothImageLowerCenterPointsReverse;
        public Dictionary<int, System.Numerics.Vector2> ToothImageLowerCenterOffset;
        public Dictionary<int, System.Numerics.Vector2> ToothImageLowerCenterOffsetReverse;

        /// <summary>
        /// With isReverse false this returns the stored list itself, so changes by the caller alter
        /// UpToothNumberList; with true it returns a new list.
        /// </summary>
        public List<int> GetUpperToothNumberList(bool isReverse = false)
        {
            if (!isReverse)
            {
                return UpToothNumberList;
            }
            List<int> list = new List<int>();
            // Walks from the last index down to 0, so [11, 12, 13] yields [13, 12, 11] and an
            // empty list yields a new empty list.
            for (int i = UpToothNumberList.Count - 1; i >= 0; i--)
            {
                list.Add(UpToothNumberList[i]);
            }
            return list;
        }

        /// <summary>
        /// Works the same way as GetUpperToothNumberList, using LowerToothNumberList: without
        /// reversal the caller gets the stored instance, not a copy.
        /// </summary>
        public List<int> GetLowerToothNumberList(bool isReverse = false)
        {
            if (!isReverse)
            {
                return LowerToothNumberList;
            }
            List<int> list = new List<int>();
            for (int i = LowerToothNumberList.Count - 1; i >= 0; i--)
            {
                list.Add(LowerToothNumberList[i]);
            }
            return list;
        }
    }
}
