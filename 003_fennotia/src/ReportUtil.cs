using System;
using Newtonsoft.Json;

namespace fennotia
{
    /// <summary>
    /// Each reader catches every exception, writes message and stack trace to the console and
    /// returns a new empty object. Callers therefore cannot tell bad input from an empty section.
    /// </summary>
    public class ReportUtil
    {
        public static MovementReportInfoData ReadMovementDataJson(string jsonPath)
        {
            try
            {
                // The argument is parsed directly as JSON text; no file is opened despite the
                // parameter name.
                return JsonConvert.DeserializeObject<MovementReportInfoData>(jsonPath);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                return new MovementReportInfoData();
            }
        }

        public static IPRReportInfoData ReadIprDataJson(string jsonPath)
        {
            try
            {
                return JsonConvert.DeserializeObject<IPRReportInfoData>(jsonPath);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                return new IPRReportInfoData();
            }
        }

        public static PatientReportInfoData ReadPatientReportInfoDataJson(string jsonPath)
        {
            try
            {
                return JsonConvert.DeserializeObject<PatientReportInfoData>(jsonPath);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                return new PatientReportInfoData();
            }
        }

        public static CyvanexPatientReportInfoData ReadPatientReportDataJson(string jsonPath)
        {
            try
            {
                return JsonConvert.DeserializeObject<CyvanexPatientReportInfoData>(jsonPath);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                return new CyvanexPatientReportInfoData();
            }
        }
    }
}
