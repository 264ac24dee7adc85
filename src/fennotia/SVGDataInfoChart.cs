using System.Collections.Generic;
using System.Numerics;

namespace fennotia
{
    /// <summary>
    /// The tooth chart layout: every tooth is a simple computed shape. Coordinates are before the
    /// PreProcessingOffset shift: upper teeth are centred at y 1100 and lower teeth at y 1400, 100
    /// apart from x 300 to 1800 in list order. The mirrored (Reverse) view maps x to 2100 - x.
    /// </summary>
    public partial class SVGDataInfo
    {
        private const float FirstToothX = 300;
        private const float ToothPitch = 100;
        private const float UpperToothY = 1100;
        private const float LowerToothY = 1400;
        private const float MirrorWidth = 2100;

        public SVGDataInfo()
        {
            UpToothNumberList = new List<int> { 18, 17, 16, 15, 14, 13, 12, 11, 21, 22, 23, 24, 25, 26, 27, 28 };
            LowerToothNumberList = new List<int> { 48, 47, 46, 45, 44, 43, 42, 41, 31, 32, 33, 34, 35, 36, 37, 38 };

            ToothPointOutlineToToothIndex = new List<int>();
            ToothPointInlineToToothIndex = new List<int>();
            ToothPointDetailToothIndex = new List<int>();
            ToothPointOutlineToToothIndexReverse = new List<int>();
            ToothPointInlineToToothIndexReverse = new List<int>();
            ToothSVGBackgroundPathWayPoints = new List<List<double>>();
            ToothSVGForeImagePathWayPoints = new List<List<double>>();
            ToothDetailPathWayPoints = new List<List<double>>();
            PonticFlags = new Dictionary<int, bool>();
            PonticFlagsReverse = new Dictionary<int, bool>();
            MissingToothFlags = new Dictionary<int, bool>();
            MissingToothFlagsReverse = new Dictionary<int, bool>();
            ToothGapLinePoints = new Dictionary<int, Vector2>();
            ToothGapLinePointsReverse = new Dictionary<int, Vector2>();
            ToothImageCenterPoints = new Dictionary<int, Vector2>();
            ToothImageCenterPointsReverse = new Dictionary<int, Vector2>();
            ToothImageUpperCenterPoints = new Dictionary<int, Vector2>();
            ToothImageUpperCenterPointsReverse = new Dictionary<int, Vector2>();
            ToothImageUpperCenterOffset = new Dictionary<int, Vector2>();
            ToothImageUpperCenterOffsetReverse = new Dictionary<int, Vector2>();
            ToothImageLowerCenterPoints = new Dictionary<int, Vector2>();
            ToothImageLowerCenterPointsReverse = new Dictionary<int, Vector2>();
            ToothImageLowerCenterOffset = new Dictionary<int, Vector2>();
            ToothImageLowerCenterOffsetReverse = new Dictionary<int, Vector2>();

            // IPR leaders lean away from the midline; their values start left of the leader's end.
            LineHorizontalTiltExtent = new List<int>();
            IprLineHorizontalTextTiltExtent = new List<int>();
            for (int i = 0; i < UpToothNumberList.Count; i++)
            {
                LineHorizontalTiltExtent.Add(i < 8 ? -10 : 10);
                IprLineHorizontalTextTiltExtent.Add(i < 8 ? -30 : -10);
            }

            AddArch(UpToothNumberList, UpperToothY);
            AddArch(LowerToothNumberList, LowerToothY);
        }

        private void AddArch(List<int> teeth, float y)
        {
            for (int i = 0; i < teeth.Count; i++)
            {
                int tooth = teeth[i];
                float x = FirstToothX + ToothPitch * i;

                ToothImageCenterPoints[tooth] = new Vector2(x, y);
                ToothImageCenterPointsReverse[tooth] = new Vector2(MirrorWidth - x, y);
                // A gap point lies between a tooth and the one before it in its list; in the
                // mirrored view the tooth before it is the next one of the normal list.
                ToothGapLinePoints[tooth] = new Vector2(x - ToothPitch / 2, y);
                ToothGapLinePointsReverse[tooth] = new Vector2(MirrorWidth - x - ToothPitch / 2, y);

                // Buttons sit on the upper half of the tooth image, hooks on the lower half; the
                // offsets put inside and outside markers on either side of the tooth's axis.
                ToothImageUpperCenterPoints[tooth] = new Vector2(x, y - 30);
                ToothImageUpperCenterPointsReverse[tooth] = new Vector2(MirrorWidth - x, y - 30);
                ToothImageLowerCenterPoints[tooth] = new Vector2(x, y + 30);
                ToothImageLowerCenterPointsReverse[tooth] = new Vector2(MirrorWidth - x, y + 30);
                ToothImageUpperCenterOffset[tooth] = new Vector2(15, 0);
                ToothImageUpperCenterOffsetReverse[tooth] = new Vector2(-15, 0);
                ToothImageLowerCenterOffset[tooth] = new Vector2(15, 0);
                ToothImageLowerCenterOffsetReverse[tooth] = new Vector2(-15, 0);

                PonticFlags[tooth] = false;
                PonticFlagsReverse[tooth] = false;
                MissingToothFlags[tooth] = false;
                MissingToothFlagsReverse[tooth] = false;

                // Outline, inner fill and detail are ellipses of four cubic curves each.
                ToothSVGBackgroundPathWayPoints.Add(EllipsePath(x, y, 40, 65));
                ToothSVGForeImagePathWayPoints.Add(EllipsePath(x, y, 33, 58));
                ToothDetailPathWayPoints.Add(EllipsePath(x, y, 12, 45));
                ToothPointOutlineToToothIndex.Add(tooth);
                ToothPointInlineToToothIndex.Add(tooth);
                ToothPointDetailToothIndex.Add(tooth);
                // In the mirrored view this place shows the tooth at the other end of the arch.
                ToothPointOutlineToToothIndexReverse.Add(teeth[teeth.Count - 1 - i]);
                ToothPointInlineToToothIndexReverse.Add(teeth[teeth.Count - 1 - i]);
            }
        }

        /// <summary>
        /// A flat x,y list: the start point, then four cubic segments of six numbers each.
        /// </summary>
        private static List<double> EllipsePath(float cx, float cy, float rx, float ry)
        {
            const double k = 0.5523;
            return new List<double>
            {
                cx, cy - ry,
                cx + k * rx, cy - ry, cx + rx, cy - k * ry, cx + rx, cy,
                cx + rx, cy + k * ry, cx + k * rx, cy + ry, cx, cy + ry,
                cx - k * rx, cy + ry, cx - rx, cy + k * ry, cx - rx, cy,
                cx - rx, cy - k * ry, cx - k * rx, cy - ry, cx, cy - ry
            };
        }
    }
}
