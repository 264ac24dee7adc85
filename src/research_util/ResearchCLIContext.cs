/*
 * Runs a batch of research pipelines driven by command-line arguments. A subclass supplies the
 * command definitions, builds the case list from the parsed arguments, and creates one pipeline
 * per case. ExecPipeline parses and checks the arguments, resolves the data and result folders,
 * filters and caps the cases, and clears their old results. For each case it then optionally loads
 * cached module state, executes the pipeline, and writes the output mesh, cache and visualization.
 * The public flags on the context steer these steps and are read during ExecPipeline, so they must
 * be set beforehand.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using g3;
using static research_util.ResearchCLIUtil;

namespace research_util
{
    public abstract class ResearchCLIContext
    {
        public string DataDir = "";
        public string ResultDir = "";

        /// <summary>
        /// When true, an existing cache folder is never loaded, so every module runs from scratch
        /// even if SaveResultCaches is set.
        /// </summary>
        public bool ForceExecuteAllModules = true;
        /// <summary>
        /// When true, the last module is forced to run and its previous output cleared, even after
        /// a cache load.
        /// </summary>
        public bool ForceExecuteLastModule = true;
        /// <summary>
        /// Passed to ClearResult for each selected case; when true, that case's cache folder is
        /// deleted before processing.
        /// </summary>
        public bool ClearPreviousResultCaches = false;

        public bool SaveResults = true;
        public bool SaveResultCaches = false;
        public bool VisualizeResults = false;
        public bool VisualizeOnlyLastModule = false;

        /// <summary>
        /// The case list is trimmed to its first ProcessCaseN entries after the name filter.
        /// </summary>
        public int ProcessCaseN = 1000;
        /// <summary>
        /// When non-null, only cases whose CaseName exactly matches an entry here are processed.
        /// </summary>
        public string[]? OnlyProcessCaseNames; 

        public bool CombineAllResults = false;
        public bool AutoOpenAllResults = false; // only valid when CombineAll is set
        /// <summary>
        /// Copied onto each pipeline before it executes.
        /// </summary>
        public bool ElevateVisualization = false;

        /// <summary>
        /// When true, an exception from a pipeline is printed and its HResult is returned, which
        /// ends the whole batch rather than moving on to the next case.
        /// </summary>
        public bool SkipException = false;

        public abstract void DefineUserInterface(out string programName, out CommandInfo[] commands);

        public abstract List<CaseInfo> InitializeCaseDataList(Dictionary<string, string> arguments);

        public abstract ResearchPipeline? InitializePipeline(CaseInfo caseData);

        /// <summary>
        /// Accepts only when a command name is found among the arguments and FetchArguments returns
        /// a non-empty map. That map is non-empty only when every declared argument is supplied or
        /// optional, so a command with no declared arguments is never accepted.
        /// </summary>
        public bool CanAcceptArguments(string[] args)
        {
            CommandInfo[] commands;
            string programName;

            DefineUserInterface(out programName, out commands);

            var cmd = ResearchCLIUtil.FetchCommand(args, commands);
            var arguments = ResearchCLIUtil.FetchArguments(args, cmd, commands);

            return !string.IsNullOrEmpty(cmd) && arguments.Count > 0;
        }

        public int ExecPipeline(string [] args)
        {
            CommandInfo[] commands;
            string programName;

            DefineUserInterface(out programName, out commands);
            // Arguments are parsed twice, once inside CanAcceptArguments and again below, so
            // DefineUserInterface must return the same definitions on each call.
            if (!CanAcceptArguments(args))
            {
                ResearchCLIUtil.PrintUsage(programName, commands);
                return -1; // bad arguments
            }

            var cmd = ResearchCLIUtil.FetchCommand(args, commands);
            var arguments = ResearchCLIUtil.FetchArguments(args, cmd, commands);
            ResearchCLIUtil.PrintCLIContext(cmd, arguments);

            // GetArgumentValue prepends "--", so these lookups match only declared argument names
            // such as "--input_dir".
            DataDir = ResearchCLIUtil.GetArgumentValue(arguments, "input_dir", true);
            ResultDir = ResearchCLIUtil.GetArgumentValue(arguments, "output_dir", true);

            List<CaseInfo> list_cases;
            if (string.IsNullOrEmpty(DataDir)) // if data dir not directly assigned, use the directory of the first input file
            {
                // Falls back to upper_file when input_file is absent or has an empty value.
                var sample_input_file = ResearchCLIUtil.GetArgumentValue(arguments, "input_file", true);
                if (string.IsNullOrEmpty(sample_input_file))
                {
                    sample_input_file = ResearchCLIUtil.GetArgumentValue(arguments, "upper_file", true);
                }

                DataDir = Path.GetDirectoryName(sample_input_file);

                if (string.IsNullOrEmpty(ResultDir))
                {
                    // For example, a data folder /x/scans gives /x/scans-EXPORT. This default
                    // applies only when input_dir was not given; with input_dir but no output_dir,
                    // ResultDir stays empty and the case paths below become relative.
                    ResultDir = DataDir + "-EXPORT";
                }
            }

            // Called after DataDir and ResultDir are resolved, so the subclass can build case
            // paths from them.
            list_cases = InitializeCaseDataList(arguments);

            // for debugging

            if (OnlyProcessCaseNames != null)
            {
                list_cases = list_cases.Where(c => OnlyProcessCaseNames.Contains(c.CaseName)).ToList();
            }


            // cap on n cases
            if (ProcessCaseN < list_cases.Count)
                list_cases = list_cases.GetRange(0, ProcessCaseN);

            foreach (var caseData in list_cases)
            {
                // Paths are set and old results are cleared after the name filter and the cap
                // above, so previous results of cases not processed in this run are kept.
                caseData.CacheDataDir = Path.Combine(ResultDir, caseData.CaseName + "-CACHE");
                caseData.VisFile = Path.Combine(ResultDir, caseData.CaseName + "-VIS.obj");

                // ClearResult deletes what OutputData names, so InitializeCaseDataList must
                // already have filled those entries for old outputs to be removed.
                caseData.ClearResult(ClearPreviousResultCaches);
            }

            // iterating over cases
            for (int i = 0; i < list_cases.Count; i++)
            {
                CaseInfo caseData = list_cases[i];

                Console.WriteLine("PROCESSING: \n\t" + caseData.GetInputDataString());

                // A null pipeline skips the case without any message.
                ResearchPipeline? pipeline = InitializePipeline(caseData);

                if (pipeline != null)
                {
                    pipeline.VisualizeOnlyLastModule = VisualizeOnlyLastModule;
                    pipeline.ElevateVisualization = ElevateVisualization;

                    // The cache is loaded only when caching is on, forcing of all modules is off,
                    // and a cache folder from an earlier run exists.
                    if (SaveResultCaches && !ForceExecuteAllModules && Directory.Exists(caseData.CacheDataDir))
                    {
                        pipeline.Load(caseData.CacheDataDir);
                    } 
                    


                    if (ForceExecuteLastModule)
                    {

                        // Done after Load, so the last module's restored output is discarded and
                        // recomputed.
                        pipeline.GetLastResearchModule().IsForceExecute = true;
                        pipeline.GetLastResearchModule().ClearOutput();
                    }

                    int exitCode = 0;

                    if (SkipException)
                    {
                        try
                        {
                            exitCode = pipeline.Execute();
                        } catch (Exception e)
                        {
                            Console.WriteLine("ERROR: " + e.Message);
                            // Returning here ends the run: later cases are not processed and no
                            // combined output is written.
                            return e.HResult;
                        }
                    } else
                    {
                        exitCode = pipeline.Execute();
                    }
                  
                    // A non-zero pipeline code likewise stops the batch and becomes ExecPipeline's
                    // return value.
                    if (exitCode != 0)
                        return exitCode;

                    // export result data
                    if (SaveResults)
                    {
                        // The last module's "mesh" output goes to the case's output_file entry; if
                        // that entry was never set, DataList supplies an empty path.
                        var lastMesh = pipeline.GetLastResearchModule().GetOutput("mesh") as DMesh3;
                        ResearchCLIUtil.WriteMesh(caseData.OutputData["output_file"], lastMesh);
                    }

                    // export caches for later time saving
                    if (SaveResultCaches)
                    {
                        pipeline.Save(caseData.CacheDataDir);
                    }

                    // visualize if need to
                    if (VisualizeResults)
                    {
                        var res_vis = pipeline.Visualize();
                        // Null or empty visualizations are not written; since ClearResult already
                        // removed any old file, the combine step finds nothing for that case.
                        if (res_vis != null && 0 < res_vis.VertexCount )
                        {
                            ResearchUtil.WriteColorObjMesh(caseData.VisFile, res_vis);
                        }
                    }

                    if (i >= ProcessCaseN - 1)
                        break;

                }
            }

            if (CombineAllResults)
            {
                List<DMesh3> list_result_meshes = new List<DMesh3>();

                // always use visualization to combine
                for (int i = 0; i < list_cases.Count; i++)
                {
                    // The path is rebuilt exactly as VisFile was, and it is read even when
                    // VisualizeResults is off in this run.
                    DMesh3 res_mesh = StandardMeshReader.ReadMesh(Path.Combine(ResultDir, list_cases[i].CaseName + "-VIS.obj"));

                    if (res_mesh != null)
                        list_result_meshes.Add(res_mesh);
                }

                if (0 < list_result_meshes.Count)
                {
                    // Packs the meshes in one column, adding 60 units of spacing in x and 100 in y
                    // beyond the largest mesh size.
                    var packed_mesh = ResearchCLIUtil.AutoPack(list_result_meshes, new Vector2d(60, 100), 1);

                    var packed_file = Path.Combine(ResultDir, "ALL-VIS.obj");

                    ResearchCLIUtil.WriteColorMesh(packed_file, packed_mesh);

                    if (AutoOpenAllResults)
                    {
                        ResearchCLIUtil.OpenMeshViewer(packed_file);
                    }
                }
                else
                {
                    Console.WriteLine("WARNING: no results were generated.");
                }
            }

            return 0;
        }
    }

}
