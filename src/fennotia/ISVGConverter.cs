/*
 * Declares a two-value report enum and a converter contract mapping JSON text to strings.
 */
using System.Collections.Generic;

namespace fennotia
{
    public enum ReportType
    {
        SingleView = 1,
        MultiView = 2
    }

    public interface ISVGConverter
    {
        List<string> GenerateSVGData(string jsonString);
    }
}
