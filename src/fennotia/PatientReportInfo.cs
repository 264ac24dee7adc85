/*
 * Defines the data model behind a patient report. The top-level container joins three parts:
 * header and stage info, per-tooth sections and per-stage movement. Most sections keep separate
 * upper and lower collections. ToothMovementReportData stores its six movement components as
 * strings fixed to four decimals. Its HasMovement parses those strings back to find any nonzero
 * component, and StageMovementReportData.HasMovement applies that check across a list of teeth.
 */
using System;
using System.Collections.Generic;

namespace fennotia
{
    public class CyvanexPatientReportInfoData
    {
        public PatientReportInfoData PatientReportInfoData { get; set; }
        public ToothInfoReport ToothInfoReport { get; set; }
        public MovementReportInfoData MovementReportInfoData { get; set; }
    }

    /// <summary>
    /// Every member here starts as null, so consumers must null-check strings, StageInfo and both
    /// stage lists before use.
    /// </summary>
    public class PatientReportInfoData
    {
        public string PatientName { get; set; } = null;
        public string PatientId { get; set; } = null;
        public string UserName { get; set; } = null;
        public string UserAccount { get; set; } = null;
        public string ExportedDate { get; set; } = null;
        public string VersionString { get; set; } = null;
        public string DentalNotationType { get; set; } = null;

        public ReportStageInfo StageInfo { get; set; } = null;
        public List<int> ExportedUpperStages { get; set; } = null;
        public List<int> ExportedLowerStages { get; set; } = null;
    }

    public class ReportStageInfo
    {
        public int UpperTotalStageCount { get; set; }
        public int LowerTotalStageCount { get; set; }
        public int UpperExportedStageCount { get; set; }
        public int LowerExportedStageCount { get; set; }

        public ReportStageInfo()
        {
        }
    }

    public class ToothInfoReport
    {
        public DentalNotation DentalNotation { get; set; }
        public IPRReportInfoData IprReportInfoData { get; set; }
        public AttachmentReportInfoData AttachmentReportInfoData { get; set; }
        public PonticReportInfoData PonticReportInfoData { get; set; }
        public ExtractionReportInfoData ExtractionReportInfoData { get; set; }
        public BiteStopReportInfoData BiteStopReportInfoData { get; set; }
        public ButtonAndHookReportInfoData ButtonAndHookReportInfoData { get; set; }
    }

    public class DentalNotation
    {
        public List<string> UpperDentalNotation { get; set; }
        public List<string> LowerDentalNotation { get; set; }
    }

    public class IPRReportInfoData
    {
        public List<IPRInfo> UpperIPRInfoItems { get; set; }
        public List<IPRInfo> LowerIPRInfoItems { get; set; }
    }

    /// <summary>
    /// IPRInfo is a struct, so items read from the lists are copies; changing a property means
    /// writing a whole modified value back into the list.
    /// </summary>
    public struct IPRInfo
    {
        public int Tooth1ISO { get; set; }
        public int Tooth2ISO { get; set; }
        public double FinalIPRValue { get; set; }
        public int StageIprPlanned { get; set; }
        public bool IsReport { get; set; }
    }

    public class AttachmentReportInfoData
    {
        /// <summary>
        /// Unlike the other tooth sections, both dictionaries start empty rather than null, so
        /// lookups and adds work without a null check.
        /// </summary>
        public Dictionary<int, int> UpperAttachmentCountDictionary { get; set; } = new Dictionary<int, int>();
        public Dictionary<int, int> LowerAttachmentCountDictionary { get; set; } = new Dictionary<int, int>();
    }

    public class PonticReportInfoData
    {
        public List<PonticReportData> UpperPonticReportDataList { get; set; }
        public List<PonticReportData> LowerPonticReportDataList { get; set; }
    }

    public class PonticReportData
    {
        public int StartStageId { get; set; }
        public int EndStageId { get; set; }
        public int Tooth1ISO { get; set; }
        public int Tooth2ISO { get; set; }
    }

    public class ExtractionReportInfoData
    {
        public Dictionary<int, bool> UpperExtractionReportDataDictionary { get; set; }
        public Dictionary<int, bool> LowerExtractionReportDataDictionary { get; set; }
    }

    public class BiteStopReportInfoData
    {
        public Dictionary<int, bool> UpperBiteStopReportDataDictionary { get; set; }
        public Dictionary<int, bool> LowerBiteStopReportDataDictionary { get; set; }
    }

    public class ButtonAndHookReportInfoData
    {
        public Dictionary<int, ButtonAndHookToothReportData> UpperButtonAndHookReportDataDictionary { get; set; }
        public Dictionary<int, ButtonAndHookToothReportData> LowerButtonAndHookReportDataDictionary { get; set; }
    }

    public class ButtonAndHookToothReportData
    {
        public int ToothISO { get; set; }

        public bool HasButtonInside { get; set; }
        public bool HasButtonOutside { get; set; }

        public bool HasHookInside { get; set; }
        public bool HasHookOutside { get; set; }

        public bool HasSlitsInside { get; set; }
        public bool HasSlitsOutside { get; set; }
    }

    public class MovementReportInfoData
    {
        public string Version { get; set; }
        public string Date { get; set; }
        public List<StageMovementReportData> StageDataList { get; set; }
    }

    public struct StageMovementReportData
    {
        /// <summary>
        /// Returns true at the first tooth whose HasMovement is true. An empty list returns false,
        /// and a null list throws when foreach starts enumerating.
        /// </summary>
        public static bool HasMovement(List<ToothMovementReportData> data)
        {
            foreach (var item in data)
            {
                if (item.HasMovement())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// These are fields of a struct and default to null, so a default StageMovementReportData
        /// has no lists to pass to HasMovement.
        /// </summary>
        public List<ToothMovementReportData> UpperData;
        public List<ToothMovementReportData> LowerData;

        public string StageTitle { get; set; }
        public int StageID { get; set; }
        public bool UpperIsGoal { get; set; }
        public bool LowerIsGoal { get; set; }

        private string _GetSeparationLine(int columnN)
        {
            string ret = "";

            for (int i = 0; i < columnN; ++i)
            {
                ret += "-,";
            }

            return ret;
        }
    }

    public struct ToothMovementReportData
    {
        public int ToothISO;
        public string BucLing;
        public string MesDist;
        public string IntExt;
        public string Tip;
        public string Torque;
        public string Rotation;

        /// <summary>
        /// The order of the array is fixed: bucco-lingual, mesio-distal, intrusion-extrusion, tip,
        /// torque, rotation, matching the constructor arguments.
        /// </summary>
        public string [] GetMovementDataArray() {
            return new string [] { BucLing, MesDist, IntExt, Tip, Torque, Rotation };
        }

        public ToothMovementReportData(int toothISO, float inOut, float leftRight, float upDown, float rootTip, float torque, float rotation)
        {
            ToothISO = toothISO;
            // strFloat is "{0:F4}", so each value is rounded to four decimals, for example
            // 1.23456f becomes "1.2346". string.Format uses the current culture here, the same
            // culture float.Parse later uses in HasMovement.
            string strFloat     = MakeFloatFormatString(0, 4);

            BucLing     = string.Format(strFloat, inOut);
            MesDist     = string.Format(strFloat, leftRight);
            IntExt      = string.Format(strFloat, upDown);
            Tip         = string.Format(strFloat, rootTip);
            Torque      = string.Format(strFloat, torque);
            Rotation    = string.Format(strFloat, rotation);
        }

        // 치아 존재하지만 이동거리 정보가 없는 경우
        public ToothMovementReportData(int toothISO)
        {
            // All six strings are null, so HasMovement returns false at its first check without
            // parsing anything.
            ToothISO    = toothISO;
            BucLing     = null;
            MesDist     = null;
            IntExt      = null;
            Tip         = null;
            Torque      = null;
            Rotation    = null;
        }

        public bool HasMovement()
        {
            // These checks run before any parsing, so float.Parse never receives null or empty
            // input. If any one component is missing, the result is false even when the other
            // components are nonzero.
            if (string.IsNullOrEmpty(BucLing)) { return false; }
            if (string.IsNullOrEmpty(MesDist)) { return false; }
            if (string.IsNullOrEmpty(IntExt)) { return false; }
            if (string.IsNullOrEmpty(Tip)) { return false; }
            if (string.IsNullOrEmpty(Torque)) { return false; }
            if (string.IsNullOrEmpty(Rotation)) { return false; }

            // The values were rounded to four decimals, so the 1e-05 threshold only separates zero
            // from nonzero text. For example, 0.00004 becomes "0.0000" and gives false, while
            // 0.0001 becomes "0.0001" and gives true.
            if (Math.Abs(float.Parse(BucLing)) > 1e-05) { return true; }
            if (Math.Abs(float.Parse(MesDist)) > 1e-05) { return true; }
            if (Math.Abs(float.Parse(IntExt)) > 1e-05) { return true; }
            if (Math.Abs(float.Parse(Tip)) > 1e-05) { return true; }
            if (Math.Abs(float.Parse(Torque)) > 1e-05) { return true; }
            if (Math.Abs(float.Parse(Rotation)) > 1e-05) { return true; }

            return false;
        }

        public static string MakeFloatFormatString(int i, int nPrecision)
        {
            // "{{" and "}}" are escaped braces, so i=0 and nPrecision=4 produce the composite
            // format "{0:F4}".
            return $"{{{i}:F{nPrecision}}}";
        }
    }
}
