/*
 * Reads a JSON sample from the file named by the first argument and generates class code from it
 * into the folder named by the second, with the target language and options set by an optional
 * third argument. Options start from fixed defaults and may be overridden, then are copied onto a
 * JsonClassGenerator before GenerateClasses runs. Only exceptions thrown during generation are
 * caught.
 */
using System;
using System.Linq;
using Xamasoft.JsonClassGenerator;

namespace Json2CSharp
{
    class Program
    {
        static void Main(string[] args)
        {
            // With fewer than two arguments the tool returns at once, prints nothing and leaves
            // the exit code at 0.
            if (args.Count() < 2)
            {
                return;
            }
            string jsonFile = args[0];
            string targetPath = args[1];
            bool useProperties = true;
            bool internalVisibility = false;
            bool usePascalCase = false;
            bool examplesInDocumentation = false;
            bool checkSummary = false;
            string mainClass = "JsonClass";
            string namespac = "AppNamespace";
            string dict = string.Empty;
            bool setDefault = false;
            string writer = "C#";

            if (args.Count() > 2)
            {
                // The third argument is a comma-separated list of key=value pairs, e.g.
                // "UsePascalCase=1,MainClass=Root" yields two entries. A pair without '=' throws
                // when x[1] is read, and a key repeated with the same casing makes ToDictionary
                // throw, both outside the try.
                var d = args[2].Split(',').Select(x => x.Split('=')).ToDictionary(x => x[0], x => x[1]);
                // When a key is absent, SingleOrDefault returns a default pair whose Value is
                // null, so a boolean compared to "1" becomes false. UseProperties therefore turns
                // false whenever a third argument omits it. Two keys differing only in case make
                // SingleOrDefault throw.
                var use = d.Where(p => p.Key.Equals("UseProperties", StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
                useProperties = use.Value == "1";

                use = d.Where(p => p.Key.Equals("Internal", StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
                internalVisibility = use.Value == "1";

                use = d.Where(p => p.Key.Equals("UsePascalCase", StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
                usePascalCase = use.Value == "1";

                use = d.Where(p => p.Key.Equals("ExamplesInDocumentation", StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
                examplesInDocumentation = use.Value == "1";

                use = d.Where(p => p.Key.Equals("SummaryInDocumentation", StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
                checkSummary = use.Value == "1";

                use = d.Where(p => p.Key.Equals("MainClass", StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
                // A missing or empty value keeps the default set above, unlike the boolean flags.
                mainClass = string.IsNullOrEmpty(use.Value) ? mainClass: use.Value;

                use = d.Where(p => p.Key.Equals("Namespace", StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
                namespac = string.IsNullOrEmpty(use.Value)? namespac: use.Value;

                use = d.Where(p => p.Key.Equals("SetDefaults", StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
                setDefault = use.Value == "1";

                use = d.Where(p => p.Key.Equals("SummaryDefinition", StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
                dict = string.IsNullOrEmpty(use.Value) ? dict : use.Value;

                use = d.Where(p => p.Key.Equals("Writer", StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
                writer = string.IsNullOrEmpty(use.Value) ? writer : use.Value;
            }


            // The read happens before the try block, so a missing or unreadable file ends the
            // process with an unhandled exception.
            string json = System.IO.File.ReadAllText(jsonFile);

            var generator = new JsonClassGenerator();
            generator.Example = json;
            generator.InternalVisibility = internalVisibility;
            // The comparison is exact and case-sensitive: "VFP" and "JAVA" select their writers,
            // and any other value, including "C#" or "java", selects the C# writer.
            if (writer.Equals("VFP"))
            {
                generator.CodeWriter = new Xamasoft.JsonClassGenerator.CodeWriters.VFPWriter();
            }
            else if (writer.Equals("JAVA"))
            {
                generator.CodeWriter = new Xamasoft.JsonClassGenerator.CodeWriters.JavaCodeWriter();
            }
            else
            {
                generator.CodeWriter = new Xamasoft.JsonClassGenerator.CodeWriters.CSharpCodeWriterExtend();
            }
            generator.ExplicitDeserialization = false;
            generator.Namespace = namespac;
            generator.NoHelperClass = true;
            generator.SecondaryNamespace = null;
            generator.TargetFolder = targetPath;
            generator.UseProperties = useProperties;
            generator.MainClass = mainClass;
            generator.UsePascalCase = usePascalCase;
            generator.UseNestedClasses = false;
            generator.ApplyObfuscationAttributes = false;
            generator.SingleFile = true;
            generator.SetDefaults = setDefault;
            generator.ExamplesInDocumentation = examplesInDocumentation;
            // AppPath is the directory holding the running assembly, not the current working
            // directory.
            generator.AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            generator.DictFile = dict;
            generator.SummaryInDocumentation = checkSummary;
            // A failure during generation is printed and the tool exits with code 1.
            try
            {
                generator.GenerateClasses();
            }
            catch (Exception exception)
            {
                // Only the exception message is written, without the stack trace.
                Console.Error.WriteLine(exception.Message);
                Environment.ExitCode = 1;
            }
        }
    }
}
