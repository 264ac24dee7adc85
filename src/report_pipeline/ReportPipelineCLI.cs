/*
 * Runs one report job from the command line. The CLI context reads three arguments into a single
 * CaseInfo and turns it into a ReportPipelineInput. It then builds a pipeline that stores that
 * input as global data and holds one ReportModule. When the module runs, it fetches that same
 * input object back by type, reads the input file as text and deserializes the config JSON. It
 * then passes both, with the output path, to ReportGeneratorV2.GeneratePDFReport.
 */
using Newtonsoft.Json;

using research_util;

using fennotia;

namespace report_pipeline
{
    public class ReportModule : ResearchModule
    {
        public ReportModule() : base("report")
        {

        }

        //内部处理.
        public override int Execute()
        {
            //取得输入信息.
            ReportPipelineInput input = this.GetGlobalDataObject<ReportPipelineInput>();

            // The whole input file is read into memory as one string and passed on unparsed; a
            // missing file throws here, before any output path is worked out.
            string reportJson = File.ReadAllText(input.InputFile);
            // Replaces a trailing ".svg" extension, case-sensitively, and no other part of the
            // path: "out.svg" becomes "out.pdf", while "out.pdf" passes through unchanged.
            string fileName = Path.GetExtension(input.OutputFile) == ".svg" ? Path.ChangeExtension(input.OutputFile, ".pdf") : input.OutputFile;

            //将report config从json格式恢复成ReportConfig对象.
            ReportConfig? reportConfig = JsonConvert.DeserializeObject<ReportConfig>(input.ConfigJson);

            ReportGeneratorV2.GeneratePDFReport(fileName, reportJson, reportConfig);

            // Always returns 0 when this line is reached; errors from reading, deserializing or
            // generating leave as exceptions instead.
            return 0;
        }
    }

    public class ReportPipelineInput //用于从控制台接受输入的信息.
    {
        public string CaseName;
        public string InputFile;
        public string OutputFile;
        public string ConfigJson;
    }


    public class ReportPipeline : ResearchPipeline
    {
        public ReportPipeline(ReportPipelineInput input)
        {
            // Path.GetFileNameWithoutExtension strips the directory and the last extension, and
            // CaseName has already been stripped once, so "dir/a.b.html" becomes "a.b" and then
            // "a".
            this.SetPipelineFlag(Path.GetFileNameWithoutExtension(input.CaseName));//设置流程名为case名去除后缀名.

            this.SetGlobalDataObject(input);

            // This is the only module added, so the pipeline's work is one Execute call on it.
            ReportModule r = new ReportModule();
            this.AddModule(r);
        }
    }

    public class ReportPipelineCLIContext : ResearchCLIContext
    {
        public override List<CaseInfo> InitializeCaseDataList(Dictionary<string, string> arguments)
        {
            // The dictionary indexer throws KeyNotFoundException if any of these three keys is
            // absent.
            string? input_file = arguments["--input_file"];
            string? output_file = arguments["--output_file"];
            string? config_json = arguments["--config"];

            List<CaseInfo> caseList = new List<CaseInfo>();
            CaseInfo caseInfo = new CaseInfo();
            caseInfo.CaseName = Path.GetFileNameWithoutExtension(input_file);//这个只是示例.

            // These keys must match the ones InitializePipeline reads back.
            caseInfo.InputData["input_file"] = input_file;
            caseInfo.InputData["output_file"] = output_file;
            caseInfo.InputData["config"] = config_json;

            caseList.Add(caseInfo);
            return caseList;
        }

        public override ResearchPipeline InitializePipeline(CaseInfo caseData)
        {
            ReportPipelineInput input = new ReportPipelineInput();
            input.CaseName = caseData.CaseName;
            input.InputFile = caseData.InputData["input_file"];
            input.OutputFile = caseData.InputData["output_file"];
            input.ConfigJson = caseData.InputData["config"];
            return new ReportPipeline(input);
        }

        public override void DefineUserInterface(out string programName, out CommandInfo[] commands)
        {
            programName = "CyvaNex Report CLI";
            ArgumentInfo[] args = {
                new ArgumentInfo("--input_file", "input .html file.", "", true),
                new ArgumentInfo("--output_file", "result .pdf file.", "", true),
                new ArgumentInfo("--config", "config (json format).", "", true),
            };

            // One command, "--generate", takes all three arguments.
            commands = new CommandInfo[]
            {
                 new CommandInfo("--generate", "", args),
            };
        }
    }
}
