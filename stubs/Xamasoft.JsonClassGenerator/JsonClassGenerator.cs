// Small working replacement of the JSON class generator that Json2CSharp drives, which no registry
// serves: only what Program.cs uses. It reads the JSON with Newtonsoft.Json into classes and fields,
// and hands them to the CodeWriter, which writes them into one file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamasoft.JsonClassGenerator
{
    public interface ICodeWriter
    {
        string FileExtension { get; }
        void WriteFile(JsonClassGenerator generator, IList<JsonClass> classes, TextWriter writer);
    }

    public class JsonClass
    {
        public string Name;
        public List<JsonField> Fields = new List<JsonField>();
    }

    /// <summary>
    /// Type is "string", "int", "long", "double", "bool", "date", "object", a class name, or "[" before
    /// the element type of a list.
    /// </summary>
    public class JsonField
    {
        public string JsonName, MemberName, Type, Summary, Example;
        public bool IsList => Type[0] == '[';
        public bool IsClass => !IsList && !"string int long double bool date object".Split().Contains(Type);
    }

    public class JsonClassGenerator
    {
        public string Example { get; set; }
        public string TargetFolder { get; set; }
        public string Namespace { get; set; }
        public string SecondaryNamespace { get; set; }
        public string MainClass { get; set; }
        public string AppPath { get; set; }
        public string DictFile { get; set; }
        public ICodeWriter CodeWriter { get; set; }
        public bool InternalVisibility { get; set; }
        public bool ExplicitDeserialization { get; set; }
        public bool NoHelperClass { get; set; }
        public bool UseProperties { get; set; }
        public bool UsePascalCase { get; set; }
        public bool UseNestedClasses { get; set; }
        public bool ApplyObfuscationAttributes { get; set; }
        /// <summary>
        /// This stub never reads SingleFile: GenerateClasses writes every class into one file named
        /// MainClass plus the writer's extension, whereas the library, with SingleFile and
        /// UseNestedClasses both off, writes each class to its own file named after that class.
        /// </summary>
        public bool SingleFile { get; set; }
        public bool SetDefaults { get; set; }
        public bool ExamplesInDocumentation { get; set; }
        public bool SummaryInDocumentation { get; set; }

        private readonly List<JsonClass> classes = new List<JsonClass>();
        private readonly Dictionary<string, string> summaries = new Dictionary<string, string>();

        public void GenerateClasses()
        {
            if (SummaryInDocumentation)
            {
                foreach (var line in File.ReadAllLines(Path.Combine(AppPath, DictFile)).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
                {
                    summaries[line[0].Trim()] = line[1].Trim();
                }
            }
            classes.Clear();
            AddClass(MainClass, Objects(JToken.Parse(Example)));
            foreach (var field in classes.SelectMany(c => c.Fields).Where(f => f.Type == null))
            {
                field.Type = "object";
            }
            Directory.CreateDirectory(TargetFolder);
            using (var writer = new StreamWriter(Path.Combine(TargetFolder, MainClass + CodeWriter.FileExtension)))
            {
                CodeWriter.WriteFile(this, classes, writer);
            }
        }

        private static IEnumerable<JObject> Objects(JToken token)
        {
            return token is JObject ? new[] { (JObject)token } : token is JArray ? token.SelectMany(Objects) : Enumerable.Empty<JObject>();
        }

        private static string Identifier(string name)
        {
            return Regex.Replace(name, @"^\d|[^\w]", "_");
        }

        private static string PascalCase(string name)
        {
            return string.Concat(Regex.Split(name, @"[^\p{L}\p{N}]+").Where(w => w != "").Select(w => char.ToUpper(w[0]) + w.Substring(1)));
        }

        private static string TypeOf(JToken value, string className)
        {
            switch (value.Type)
            {
                case JTokenType.String: return "string";
                case JTokenType.Integer: return (long)value >= int.MinValue && (long)value <= int.MaxValue ? "int" : "long";
                case JTokenType.Float: return "double";
                case JTokenType.Boolean: return "bool";
                case JTokenType.Date: return "date";
                case JTokenType.Object: return className;
                case JTokenType.Array: return "[" + (value.Any() ? TypeOf(value.First, className) ?? "object" : "object");
                default: return null;
            }
        }

        private void AddClass(string name, IEnumerable<JObject> objects)
        {
            var jsonClass = classes.FirstOrDefault(c => c.Name == name);
            if (jsonClass == null)
            {
                classes.Add(jsonClass = new JsonClass { Name = name });
            }
            foreach (var property in objects.SelectMany(o => o.Properties()))
            {
                var field = jsonClass.Fields.FirstOrDefault(f => f.JsonName == property.Name);
                if (field == null)
                {
                    string summary;
                    summaries.TryGetValue(property.Name, out summary);
                    jsonClass.Fields.Add(field = new JsonField { JsonName = property.Name, Summary = summary,
                        MemberName = Identifier(UsePascalCase ? PascalCase(property.Name) : property.Name) });
                }
                var className = Identifier(PascalCase(property.Name));
                field.Type = field.Type ?? TypeOf(property.Value, className);
                if (ExamplesInDocumentation && field.Example == null && property.Value is JValue && property.Value.Type != JTokenType.Null)
                {
                    field.Example = property.Value.ToString(Formatting.None);
                }
                var nested = Objects(property.Value).ToList();
                if (nested.Any())
                {
                    AddClass(className, nested);
                }
            }
        }
    }
}
