/*
 * Describes the commands and arguments a command-line front end accepts, and the per-case records
 * that carry input values and output paths through a run. CommandInfo groups ArgumentInfo entries
 * under a command name. CaseInfo keeps two DataList key-value stores, one for inputs and one for
 * outputs, along with its cache and visualization paths. DataList returns an empty string for a
 * missing key instead of throwing, so callers can read optional entries without checking first.
 * ClearResult deletes whatever files or folders the output values name, so OutputData values are
 * treated as paths.
 */
using System.Reflection;

namespace research_util
{
    public class CommandInfo
    {
        public string CommandName;
        public string CommandMessage;
        public ArgumentInfo[] CommandArguments;

        public CommandInfo(string cmdName,
                            string cmdMessage,
                            ArgumentInfo[] cmdArguments)
        {
            CommandName = cmdName;
            CommandMessage = cmdMessage;
            // The array is copied, so later edits to the caller's array do not change this
            // command's argument list.
            CommandArguments = cmdArguments.ToArray();
        }
    }

    public class ArgumentInfo
    {
        public string ArgumentName;
        public string ArgumentMessage;
        /// <summary>
        /// Used only for arguments marked not required. A missing required argument instead makes
        /// FetchArguments reject the whole set.
        /// </summary>
        public string ArgumentDefaultValue;
        public bool ArgumentRequired;

        public ArgumentInfo(string argName, 
                            string argMessage, 
                            string argDefaultValue = "",
                            bool argRequired = true)
        {
            ArgumentName = argName;
            ArgumentMessage = argMessage;
            ArgumentDefaultValue = argDefaultValue;
            ArgumentRequired = argRequired;
        }
    }

    public class DataList
    {
        private Dictionary<string, string> _dataItems = new Dictionary<string, string>();

        public DataList() { }

        public DataList(Dictionary<string, string> args)
        {
            // Copies the caller's dictionary, so later changes to it do not reach this list.
            _dataItems = args.ToDictionary(i => i.Key, i => i.Value);
        }

        public string this[string key]
        {
            get
            {
                // A missing key yields an empty string rather than throwing; for example,
                // OutputData["output_file"] is "" when never set.
                if (!_dataItems.ContainsKey(key))
                    return "";

                return _dataItems[key];
            }
            set
            {
                // Acts as add-or-overwrite, so assigning the same key twice keeps only the last
                // value.
                if (_dataItems.ContainsKey(key))
                    _dataItems[key] = value;
                else
                    _dataItems.Add(key, value);
            }
        }

        /// <summary>
        /// Returns only the values, in dictionary enumeration order; the keys are dropped.
        /// </summary>
        public string[] GetData()
        {
            return _dataItems.Select(i => i.Value).ToArray();
        }
    }

    public class CaseInfo
    {
        public DataList InputData = new DataList();
        public DataList OutputData = new DataList();
        public string CaseName = "";
        public string CacheDataDir = "";
        public string VisFile = "";

        public CaseInfo() {  }

        public CaseInfo(string casename, Dictionary<string, string> args)
        {
            CaseName = casename;
            InputData = new DataList(args);
        }

        public CaseInfo(string casename, (string, string)[] args)
        {
            CaseName = casename;
            // ToDictionary throws on duplicate first items, so each name in the tuple array must
            // be unique.
            InputData = new DataList(args.ToDictionary(i => i.Item1, i => i.Item2));
        }

        public CaseInfo(string casename, object args)
        {
            CaseName = casename;

            Dictionary<string, string> param_dict = new Dictionary<string, string>();

            // Each public property of the object becomes an input entry keyed by the property's
            // name, so an anonymous object such as new { input_file = path } can be passed.
            foreach (var pi in args.GetType().GetProperties())
            {
                string key = pi.Name;
                // The as cast turns a non-string property value into null instead of converting it
                // to text.
                string val = pi.GetValue(args) as string;

                param_dict.Add(key, val);
            }
            
            InputData = new DataList(param_dict);
        }

        public string GetInputDataString()
        {
            // An empty input list only prints an error; the method still returns, giving an empty
            // string.
            if (InputData.GetData().Length == 0)
                System.Console.WriteLine("ERROR: input data list not set for pipeline.");

            return string.Join(", ", InputData.GetData());
        }

        public void ClearResult(bool clearCache = false)
        {
            // Each output value is checked both as a file and as a directory, so an entry may name
            // either. Directories are removed recursively.
            foreach (string dir in OutputData.GetData())
            {
                if (File.Exists(dir))
                    File.Delete(dir);
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
            
            if (File.Exists(VisFile))
                File.Delete(VisFile);

            // The cache folder is kept unless clearCache is set, which lets a later run reload
            // saved module state.
            if (clearCache && Directory.Exists(CacheDataDir))
                Directory.Delete(CacheDataDir, true);
        }
    }

}
