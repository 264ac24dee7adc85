/*
 * A command-line tool reads one OBJ mesh, translates it so its bounding-box centre is at the
 * origin, and records the old centre. Main hands the arguments to the context, which turns them
 * into a single case and builds one pipeline for it. The pipeline takes the case's "input_file"
 * and adds the load module before the centre module. That order is required, because the load
 * module publishes "input_mesh" and the centre module reads it.
 */
using g3;

using research_util;

namespace research_util_example
{
    // Reads the OBJ mesh named by the pipeline input "input_file".
    public class LoadMeshModule : ResearchModule
    {
        public LoadMeshModule() : base("load")
        {

        }

        public override int Execute()
        {
            // A failed read ends the module with 1 and sets no "input_mesh", so the centre module
            // gets nothing to work on.
            var mesh = StandardMeshReader.ReadMesh(this.GetInput("input_file") as string);
            if (mesh == null)
                return 1;

            this.SetOutput("input_mesh", mesh);
            return 0;
        }
    }

    // Moves the loaded mesh so that its bounding-box centre sits at the origin, and keeps the centre
    // it had.
    public class CenterMeshModule : ResearchModule
    {
        public CenterMeshModule() : base("center")
        {

        }

        public override int Execute()
        {
            var mesh = this.GetInput("input_mesh") as DMesh3;
            // For bounds from (0,0,0) to (2,4,6), the centre is (1,2,3); translating by (-1,-2,-3)
            // moves the bounds to (-1,-2,-3) through (1,2,3).
            var center = mesh.CachedBounds.Center;
            // The vertices are changed in place, so "mesh" is the same object that was read as
            // "input_mesh".
            MeshTransforms.Translate(mesh, -center);

            this.SetOutput("mesh", mesh);
            // Translating "mesh" by this centre puts it back where it was loaded.
            this.SetOutput("center", center);
            return 0;
        }
    }

    public class MeshExamplePipeline : ResearchPipeline
    {
        public MeshExamplePipeline(CaseInfo caseData)
        {
            this.SetPipelineFlag(caseData.CaseName);
            this.SetInput("input_file", caseData.InputData["input_file"]);

            this.AddModule(new LoadMeshModule());
            this.AddModule(new CenterMeshModule());
        }
    }

    public class MeshExampleCLIContext : ResearchCLIContext
    {
        public MeshExampleCLIContext()
        {
            // A second run loads the first module's result from <case>-CACHE instead of running it.
            SaveResultCaches = true;
            ForceExecuteAllModules = false;
            VisualizeResults = true;
            CombineAllResults = true;
        }

        public override List<CaseInfo> InitializeCaseDataList(Dictionary<string, string> arguments)
        {
            // The dictionary indexer throws if "--input_file" was not supplied.
            string input_file = arguments["--input_file"];

            CaseInfo caseInfo = new CaseInfo();
            // For example, "models/bunny.obj" gives the case name "bunny".
            caseInfo.CaseName = Path.GetFileNameWithoutExtension(input_file);
            caseInfo.InputData["input_file"] = input_file;
            // SaveResults writes the last module's "mesh" output here.
            caseInfo.OutputData["output_file"] = arguments["--output_file"];

            return new List<CaseInfo> { caseInfo };
        }

        public override ResearchPipeline InitializePipeline(CaseInfo caseData)
        {
            return new MeshExamplePipeline(caseData);
        }

        public override void DefineUserInterface(out string programName, out CommandInfo[] commands)
        {
            programName = "Research Util Mesh Example";
            ArgumentInfo[] args = {
                new ArgumentInfo("--input_file", "input .obj mesh.", "", true),
                new ArgumentInfo("--output_file", "centred .obj mesh.", "", true),
            };

            // The single "--center" command takes both required arguments.
            commands = new CommandInfo[]
            {
                new CommandInfo("--center", "moves the mesh's bounding-box centre to the origin.", args),
            };
        }
    }

    class Program
    {
        static int Main(string[] args)
        {
            return new MeshExampleCLIContext().ExecPipeline(args);
        }
    }
}
