/*
 * Static helpers for the research command-line driver. They parse raw arguments into a command
 * name and a name-to-value map, print usage and the parsed context, and write, pack and open
 * meshes through the g3 library. FetchCommand and FetchArguments match by substring: an argument
 * such as "--input_file=a.stl" matches the declared name "--input_file", and GetEnvValue then
 * takes the text after the last equals sign. FetchArguments returns either one entry per declared
 * argument or an empty map, which callers treat as rejection. AutoPack moves the given meshes in
 * place while appending them into one new colored mesh.
 */
using g3;

namespace research_util
{
    internal class ResearchCLIUtil
    {

        /// <summary>
        /// Takes the text after the last '=' and strips surrounding double quotes, so "--x=a=b"
        /// gives "b". With no '=', or nothing after it, default_val is returned.
        /// </summary>
        public static string GetEnvValue(string arg_str, string default_val)
        {
            int iEquals = arg_str.LastIndexOf("=");
            if (iEquals == -1 || iEquals + 1 >= arg_str.Length)
                return default_val;

            return arg_str.Substring(iEquals + 1).Trim('\"');
        }



        public static string FetchCommand(string[] args, CommandInfo[] cmdInfo)
        {
            foreach (var arg in args)
            {
                // The first argument containing any command name wins, and among several matches
                // the first in cmdInfo order is used. For example, the names "run" and "run_all"
                // both match "run_all", and whichever is declared first is returned.
                string[] si = cmdInfo.Where(c => arg.Contains(c.CommandName)).Select(c => c.CommandName).ToArray();

                if (si.Length == 0)
                    continue;

                return si.First();
            }

            return "";
        }


        // check if the arguments are legit, and cache them
        public static Dictionary<string, string> FetchArguments(string[] args, string cmdName, CommandInfo[] cmdInfo)
        {
            Dictionary<string, string> argumentsCache = new Dictionary<string, string>();


            // An unknown or empty command name yields an empty map.
            CommandInfo ci_tobeFetched = cmdInfo.FirstOrDefault(c => c.CommandName == cmdName);
            if (ci_tobeFetched == null) return argumentsCache;

            ArgumentInfo[] argInfo = ci_tobeFetched.CommandArguments.ToArray();

            foreach (var arg in args)
            {


                // Matched by substring; when several declared names occur in one argument, the
                // first declared one is taken.
                string[] si = argInfo.Where(ar => arg.Contains(ar.ArgumentName)).Select(ar => ar.ArgumentName).ToArray();

                if (si.Length == 0)
                    continue;

                string argName = si.First();
                string argValue = GetEnvValue(arg, "");

                // Dictionary.Add throws if the same argument is given twice, or if two raw
                // arguments match the same declared name.
                argumentsCache.Add(argName, argValue);
            }

            // our arguments cache should be as the claimed argInfo pass from the client

            foreach (var arg in argInfo)
            {
                // Missing optional arguments get their default values. Missing required ones are
                // left out, which the count check below turns into an empty result.
                if (!argumentsCache.ContainsKey(arg.ArgumentName) && !arg.ArgumentRequired)
                {
                    argumentsCache.Add(arg.ArgumentName, arg.ArgumentDefaultValue);
                }
            }


            // should equal with the fetched one

            if (argumentsCache.Count != argInfo.Length)
            {
                // For example, with 3 declared arguments and one required argument missing, only 2
                // entries remain, so the map is cleared and callers see no arguments at all.
                argumentsCache.Clear();
            }

            return argumentsCache;
        }

        /// <summary>
        /// Keys are stored with their "--" prefix, so argName is passed without it. allowEmpty only
        /// covers a missing key; without it, a missing key throws KeyNotFoundException from the
        /// dictionary indexer.
        /// </summary>
        public static string GetArgumentValue(Dictionary<string, string> arguments, string argName, bool allowEmpty = false)
        {
            string key = "--" + argName;
            if (allowEmpty && !arguments.ContainsKey(key))
                return "";

            return arguments[key];
        }


        public static void PrintUsage(string programName, CommandInfo[] cmdInfo)
        {
            System.Console.WriteLine();
            System.Console.WriteLine("----------------------------------------------------------------------------------------------------");
            System.Console.WriteLine(programName);
            System.Console.WriteLine("----------------------------------------------------------------------------------------------------");
            System.Console.WriteLine("USAGE:");

            // show commands first
            foreach (var command in cmdInfo)
            {
                System.Console.WriteLine("\t" + command.CommandName + " " + (command.CommandMessage));

                // show each argument
                foreach (var arg in command.CommandArguments)
                {
                    System.Console.WriteLine("\t\t" + arg.ArgumentName + "=<>: " + arg.ArgumentMessage);
                }
                System.Console.WriteLine();
            }

            System.Console.WriteLine();
            System.Console.WriteLine();
        }
        public static void PrintCLIContext(string cmd, Dictionary<string, string> arguments)
        {
            System.Console.WriteLine();
            System.Console.WriteLine("CLI CONTEXT");
            System.Console.WriteLine("----------------------------------------------------------------------------------------------------");

            System.Console.WriteLine(cmd);
            foreach (var arg in arguments)
            {
                System.Console.WriteLine("\t" + arg.Key + " = " + arg.Value);
            }
            
            System.Console.WriteLine("----------------------------------------------------------------------------------------------------");
            System.Console.WriteLine();
        }


        /// <summary>
        /// Creates the target folder when the path names one and deletes any existing file, then
        /// writes the single mesh with binary output enabled.
        /// </summary>
        public static void WriteMesh(string data_file, DMesh3 mesh)
        {
            // write out as binary file
            var dir_name = Path.GetDirectoryName(data_file);

            if (!String.IsNullOrEmpty(dir_name))
                Directory.CreateDirectory(dir_name);

            List<WriteMesh> write_meshes = new List<WriteMesh>();
            write_meshes.Add(new WriteMesh(mesh));

            WriteOptions woptions = WriteOptions.Defaults;
            woptions.bWriteBinary = true;

            if (File.Exists(data_file))
                File.Delete(data_file);

            StandardMeshWriter.WriteFile(data_file, write_meshes, woptions);


        }

        /// <summary>
        /// Lays the meshes on a grid of col_N columns. Each cell is as wide as the widest mesh plus
        /// spacings.x and as tall as the tallest mesh plus spacings.y; for example, widths 10 and
        /// 20 with spacings.x = 60 place columns 80 apart. Each input mesh is translated in place
        /// before it is appended, so the caller's meshes are moved.
        /// </summary>
        public static DMesh3 AutoPack(List<DMesh3> list_meshes, Vector2d spacings, int col_N)
        {
            if (list_meshes.Count == 0)
                return new DMesh3(true);

            double spacing_x = list_meshes.Select(m => m.CachedBounds.Width).Max();
            double spacing_y = list_meshes.Select(m => m.CachedBounds.Height).Max();


            spacing_x += spacings.x;
            spacing_y += spacings.y;

            DMesh3 pack_mesh = new DMesh3(true);
            pack_mesh.EnableVertexColors(Colorf.White);

            MeshEditor editor = new MeshEditor(pack_mesh);
            // The row count is ceil(count / col_N); for example, 5 meshes with col_N = 2 give 3
            // rows, and the last row holds one mesh.
            for (int n = 0; n < (int)Math.Ceiling(list_meshes.Count * 1.0 / col_N); n++)
            {
                for (int col = 0; col < col_N; col++)
                {
                    int i = n * col_N + col;
                    if (i >= list_meshes.Count) break;

                    var m = list_meshes[i];
                    // Centers each mesh on its cell, with the column index scaling x and the row
                    // index scaling y.
                    var m_target = Vector3d.Zero + col * spacing_x * Vector3d.AxisX + n * spacing_y * Vector3d.AxisY;
                    MeshTransforms.Translate(m, m_target - m.CachedBounds.Center);

                    editor.AppendMesh(m);
                }

            }

            // place 0 at origin, and sit on table (i.e. place at z=0 plane)
            MeshTransforms.Translate(editor.Mesh, -editor.Mesh.CachedBounds.Center);
            // g3's vector product here is componentwise, so only the z of the minimum corner
            // survives. The mesh shifts by -min.z, putting its lowest point at z = 0 while it
            // stays centered in x and y.
            MeshTransforms.Translate(editor.Mesh, -Vector3d.AxisZ * editor.Mesh.CachedBounds.Min);

            return editor.Mesh;
        }

        /// <summary>
        /// Follows the same flow as WriteMesh, with per-vertex colors included in the output.
        /// </summary>
        public static void WriteColorMesh(string str_obj_file, DMesh3 mesh)
        {
            // visualize the colored mesh
            var dir_name = Path.GetDirectoryName(str_obj_file);
            if (!String.IsNullOrEmpty(dir_name))
                Directory.CreateDirectory(dir_name);


            var write_meshes = new List<WriteMesh> { new WriteMesh(mesh) };
            var options = WriteOptions.Defaults;
            options.bWriteBinary = true;
            options.bPerVertexColors = true;
            // File.Delete does nothing when the file is absent, so no existence check is needed
            // here.
            File.Delete(str_obj_file);
            StandardMeshWriter.WriteFile(str_obj_file, write_meshes, options);
        }

        /// <summary>
        /// Checks two fixed install paths, the macOS one first, and returns without doing anything
        /// if neither exists.
        /// </summary>
        public static void OpenMeshViewer(string str_file)
        {
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.UseShellExecute = true; 
            proc.StartInfo.CreateNoWindow = true;
            string exePath = "";

            string exePath_win = @"C:\Program Files\Autodesk\Meshmixer\meshmixer.exe";
            string exePath_mac = @"/Applications/Meshmixer.app/Contents/MacOS/meshmixer";

            if (File.Exists(exePath_mac))
                exePath = exePath_mac;
            else if (File.Exists(exePath_win))
                exePath = exePath_win;
            else
                return;

            proc.StartInfo.FileName = exePath;

            proc.StartInfo.ArgumentList.Add(str_file);

            proc.Start();
            // Blocks until the viewer closes, so ExecPipeline does not return before then.
            proc.WaitForExit();
        }

    }
}
