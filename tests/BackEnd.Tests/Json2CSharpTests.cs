/*
 * Tests for Json2CSharp.exe that run it as a separate process under mono, passing a JSON file
 * path, a target folder and an optional comma-separated options string, then read back the file it
 * generated. Generate always writes the same sample JSON, which holds an integer, a hyphenated
 * name, a nested object with a null and an array of objects, so each test checks how those shapes
 * come out for one set of options. Everything goes under one temporary folder per test run, with
 * fresh Guid names inside it, so tests do not reuse each other's input or target folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace BackEnd.Tests
{
    // Runs Json2CSharp.exe with mono, as its users do, on JSON the test writes.
    public class Json2CSharpTests
    {
        /// <summary>
        /// Set once when the type is first used, so all tests in a run share this folder.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        static int Run(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Json2CSharp.exe");
            // Every argument is wrapped in double quotes and joined with spaces, so a path that
            // contains spaces still reaches the tool as one argument.
            var info = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\""))) { UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                // There is no timeout, so a tool that never exits blocks the test; ExitCode can
                // only be read after the process has ended.
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        static string Generate(string file, string options)
        {
            var json = Path.Combine(Folder, Guid.NewGuid() + ".json");
            Directory.CreateDirectory(Folder);
            // The expected output traces this JSON: 1 fits in int, so it becomes int; "first-name"
            // needs a JsonProperty and a member first_name; "address" becomes its own class; its
            // null "zip" ends up as object; and "orders", an array of objects, becomes
            // List<Orders>.
            File.WriteAllText(json, "{\"id\":1,\"first-name\":\"Ana\",\"address\":{\"zip\":null},\"orders\":[{\"no\":2}]}");
            var target = Path.Combine(Folder, Guid.NewGuid().ToString());
            // A null options string is dropped, so the default case passes exactly two arguments.
            Run(new[] { json, target, options }.Where(a => a != null).ToArray());
            // The exit code is not checked here: if the tool writes nothing, ReadAllText throws,
            // and that failure ends the test.
            return File.ReadAllText(Path.Combine(target, file));
        }

        [Fact]
        public void WritesCSharpClassesByDefault()
        {
            var code = Generate("JsonClass.cs", null);
            Assert.Contains("namespace AppNamespace", code);
            Assert.Contains("public class JsonClass", code);
            Assert.Contains("public int id { get; set; }", code);
            Assert.Contains("[JsonProperty(\"first-name\")]", code);
            Assert.Contains("public string first_name { get; set; }", code);
            Assert.Contains("public Address address { get; set; }", code);
            Assert.Contains("public object zip { get; set; }", code);
            Assert.Contains("public List<Orders> orders { get; set; }", code);
        }

        [Fact]
        public void OptionsShapeTheClasses()
        {
            // UseProperties is not given, so fields are written instead of properties, and
            // SetDefaults gives initializers only to strings, lists and classes, which is why Id
            // has none.
            var code = Generate("Root.cs", "internal=1,UsePascalCase=1,MainClass=Root,Namespace=My.Ns,SetDefaults=1");
            Assert.Contains("namespace My.Ns", code);
            Assert.Contains("internal class Root", code);
            Assert.Contains("internal class Address", code);
            Assert.Contains("public int Id;", code);
            Assert.Contains("public string FirstName = \"\";", code);
            Assert.Contains("public Address Address = new Address();", code);
            Assert.Contains("public List<Orders> Orders = new List<Orders>();", code);
        }

        [Fact]
        public void WritesJavaAndVisualFoxPro()
        {
            // Only the first class is public, and the accessor name upper-cases just the first
            // character of the member, so first_name gives getFirst_name.
            var java = Generate("JsonClass.java", "Writer=JAVA,UseProperties=1");
            Assert.Contains("package AppNamespace;", java);
            Assert.Contains("public class JsonClass {", java);
            Assert.Contains("private List<Orders> orders;", java);
            Assert.Contains("public String getFirst_name() { return first_name; }", java);
            // Types in the writer's table get their empty value, such as 0 for int; zip, typed
            // object, gets .NULL.
            var vfp = Generate("JsonClass.prg", "Writer=VFP");
            Assert.Contains("DEFINE CLASS Address AS Custom", vfp);
            Assert.Contains("\tid = 0", vfp);
            Assert.Contains("\tzip = .NULL.", vfp);
        }

        [Fact]
        public void DocumentsMembersFromDictionaryAndExamples()
        {
            var dictionary = Path.Combine(Folder, "dictionary.txt");
            Directory.CreateDirectory(Folder);
            // The key is the JSON name, not the member name; the line is split at its first '=',
            // and both sides are trimmed.
            File.WriteAllText(dictionary, "first-name=Given name\n");
            var code = Generate("JsonClass.cs", "SummaryInDocumentation=1,SummaryDefinition=" + dictionary + ",ExamplesInDocumentation=1");
            Assert.Contains("/// <summary>Given name</summary>", code);
            // The example is the value's JSON text, so the string keeps its quotes.
            Assert.Contains("/// <example>\"Ana\"</example>", code);
        }

        [Fact]
        public void FewerThanTwoArgumentsWriteNothing()
        {
            var target = Path.Combine(Folder, "only");
            // With a single argument, the tool must exit with 0 and create no target folder; the
            // folder name is fixed, so this relies on no earlier test making it.
            Assert.Equal(0, Run(target));
            Assert.False(Directory.Exists(target));
        }
    }
}
