/*
 * Entry point hands the raw arguments to the report CLI context and returns its exit code.
 */
using research_util;


using report_pipeline;
using fennotia;

namespace report_pipeline_test
{
    class Program
    {
        static int Main(string[] args)
        {
            return new ReportPipelineCLIContext().ExecPipeline(args);
        }
    }
}
