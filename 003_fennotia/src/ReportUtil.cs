using System;
using Newtonsoft.Json;

namespace fennotia
{
    /// <summary>
    /// Each reader writes the message and stack trace of a parse error to the console and throws
    /// it on, so that bad input is not mistaken for an empty section.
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
                throw;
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
                throw;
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
                throw;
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
                throw;
            }
        }
    }
}
