/*
 * Four static readers each turn a JSON string into one report data type with Newtonsoft.Json
 * default settings; they share no state, so they can be called in any order.
 */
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
        public static MovementReportInfoData ReadMovementDataJson(string jsonString)
        {
            try
            {
                // A JSON literal null comes back as a null result rather than an exception, so
                // callers must check the result before use.
                return JsonConvert.DeserializeObject<MovementReportInfoData>(jsonString);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                // A bare throw rethrows the same exception and keeps its original stack trace.
                throw;
            }
        }

        public static IPRReportInfoData ReadIprDataJson(string jsonString)
        {
            try
            {
                return JsonConvert.DeserializeObject<IPRReportInfoData>(jsonString);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                throw;
            }
        }

        public static PatientReportInfoData ReadPatientReportInfoDataJson(string jsonString)
        {
            try
            {
                return JsonConvert.DeserializeObject<PatientReportInfoData>(jsonString);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// This reader is not the same as ReadPatientReportInfoDataJson, despite the similar name;
        /// each deserializes to a different type.
        /// </summary>
        public static CyvanexPatientReportInfoData ReadPatientReportDataJson(string jsonString)
        {
            try
            {
                return JsonConvert.DeserializeObject<CyvanexPatientReportInfoData>(jsonString);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                throw;
            }
        }
    }
}
