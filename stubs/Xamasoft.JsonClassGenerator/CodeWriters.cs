// The writers of the replacement JSON class generator (see JsonClassGenerator.cs): C#, Java and
// Visual FoxPro classes from the classes and fields that the generator read.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamasoft.JsonClassGenerator.CodeWriters
{
    public class CSharpCodeWriterExtend : ICodeWriter
    {
        public string FileExtension => ".cs";

        private static string TypeName(string type)
        {
            return type[0] == '[' ? "List<" + TypeName(type.Substring(1)) + ">" : type == "date" ? "DateTime" : type;
        }

        public void WriteFile(JsonClassGenerator generator, IList<JsonClass> classes, TextWriter writer)
        {
            writer.WriteLine("using System;");
            writer.WriteLine("using System.Collections.Generic;");
            writer.WriteLine("using Newtonsoft.Json;");
            writer.WriteLine();
            writer.WriteLine("namespace " + generator.Namespace);
            writer.WriteLine("{");
            foreach (var jsonClass in classes)
            {
                writer.WriteLine("    {0} class {1}", generator.InternalVisibility ? "internal" : "public", jsonClass.Name);
                writer.WriteLine("    {");
                foreach (var field in jsonClass.Fields)
                {
                    if (field.Summary != null) writer.WriteLine("        /// <summary>{0}</summary>", field.Summary);
                    if (field.Example != null) writer.WriteLine("        /// <example>{0}</example>", field.Example);
                    if (field.MemberName != field.JsonName) writer.WriteLine("        [JsonProperty(\"{0}\")]", field.JsonName);
                    var type = TypeName(field.Type);
                    var init = !generator.SetDefaults ? "" : field.Type == "string" ? " = \"\"" : field.IsList || field.IsClass ? " = new " + type + "()" : "";
                    if (generator.UseProperties)
                        writer.WriteLine("        public {0} {1} {{ get; set; }}{2}", type, field.MemberName, init == "" ? "" : init + ";");
                    else
                        writer.WriteLine("        public {0} {1}{2};", type, field.MemberName, init);
                }
                writer.WriteLine("    }");
            }
            writer.WriteLine("}");
        }
    }

    public class JavaCodeWriter : ICodeWriter
    {
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string> { { "string", "String" }, { "bool", "boolean" }, { "date", "Date" }, { "object", "Object" } };
        private static readonly Dictionary<string, string> Boxed = new Dictionary<string, string> { { "int", "Integer" }, { "long", "Long" }, { "double", "Double" }, { "bool", "Boolean" } };

        public string FileExtension => ".java";

        private static string TypeName(string type, bool boxed)
        {
            string name;
            return type[0] == '[' ? "List<" + TypeName(type.Substring(1), true) + ">"
                : (boxed && Boxed.TryGetValue(type, out name)) || Types.TryGetValue(type, out name) ? name : type;
        }

        public void WriteFile(JsonClassGenerator generator, IList<JsonClass> classes, TextWriter writer)
        {
            writer.WriteLine("package {0};", generator.Namespace);
            writer.WriteLine();
            writer.WriteLine("import java.util.*;");
            foreach (var jsonClass in classes)
            {
                writer.WriteLine();
                writer.WriteLine("{0}class {1} {{", jsonClass == classes[0] && !generator.InternalVisibility ? "public " : "", jsonClass.Name);
                foreach (var field in jsonClass.Fields)
                {
                    if (field.Summary != null || field.Example != null)
                        writer.WriteLine("    /** {0} */", (field.Summary + (field.Example == null ? "" : " Example: " + field.Example)).Trim());
                    var type = TypeName(field.Type, false);
                    var init = !generator.SetDefaults ? "" : field.Type == "string" ? " = \"\"" : field.IsList ? " = new ArrayList<>()" : field.IsClass ? " = new " + type + "()" : "";
                    writer.WriteLine("    {0} {1} {2}{3};", generator.UseProperties ? "private" : "public", type, field.MemberName, init);
                    if (!generator.UseProperties) continue;
                    var name = char.ToUpper(field.MemberName[0]) + field.MemberName.Substring(1);
                    writer.WriteLine("    public {0} get{1}() {{ return {2}; }}", type, name, field.MemberName);
                    writer.WriteLine("    public void set{1}({0} value) {{ {2} = value; }}", type, name, field.MemberName);
                }
                writer.WriteLine("}");
            }
        }
    }

    public class VFPWriter : ICodeWriter
    {
        private static readonly Dictionary<string, string> Empty = new Dictionary<string, string> { { "string", "\"\"" }, { "int", "0" }, { "long", "0" }, { "double", "0.0" }, { "bool", ".F." }, { "date", "{}" } };

        public string FileExtension => ".prg";

        public void WriteFile(JsonClassGenerator generator, IList<JsonClass> classes, TextWriter writer)
        {
            foreach (var jsonClass in classes)
            {
                writer.WriteLine("DEFINE CLASS {0} AS Custom", jsonClass.Name);
                foreach (var field in jsonClass.Fields)
                {
                    if (field.Summary != null) writer.WriteLine("\t* {0}", field.Summary);
                    if (field.Example != null) writer.WriteLine("\t* Example: {0}", field.Example);
                    string value;
                    writer.WriteLine("\t{0} = {1}", field.MemberName, Empty.TryGetValue(field.Type, out value) ? value : ".NULL.");
                }
                if (generator.SetDefaults)
                {
                    writer.WriteLine("\tPROCEDURE Init");
                    foreach (var field in jsonClass.Fields.Where(f => f.IsList || f.IsClass))
                        writer.WriteLine("\t\tTHIS.{0} = CREATEOBJECT(\"{1}\")", field.MemberName, field.IsList ? "Collection" : field.Type);
                    writer.WriteLine("\tENDPROC");
                }
                writer.WriteLine("ENDDEFINE");
                writer.WriteLine();
            }
        }
    }
}
