using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using System.Threading.Tasks;
using InfoAPI;
using Xunit;

namespace BackEnd.Tests
{
    // Runs against the parts that "./start.sh test" serves on $PORT.
    public class WebTests
    {
        static readonly string Url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080");
        /// <summary>
        /// One client is shared by all tests, with a two-minute timeout for slow server answers.
        /// </summary>
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

        static Task<HttpResponseMessage> Post(string json, bool deserialize = false)
        {
            // The fields are kept as a flat list in which names and values alternate.
            var form = new[] { "json", json, "DebugLevel", "1", "DebugSections", "", "APIVersion", "2018" }.ToList();
            if (deserialize) form.AddRange(new[] { "deserialize", "1" });
            // Entry i pairs form[2i] with form[2i+1]; the eight base entries give four fields, or
            // five with deserialize. ToDictionary throws if a name repeats.
            var fields = Enumerable.Range(0, form.Count / 2).ToDictionary(i => form[2 * i], i => form[2 * i + 1]);
            return Client.PostAsync(Url + "/InfoRestAPI/InfoAPI.aspx", new FormUrlEncodedContent(fields));
        }

        [Fact]
        public void GetDataUsingDataContractAppendsSuffixOnlyWhenAsked()
        {
            // The binding must match the one the service exposes; the channel is created anew in
            // this test.
            var api = new ChannelFactory<IInfoAPI>(new BasicHttpBinding(), Url + "/InfoAPI/InfoAPI.svc").CreateChannel();
            Assert.Equal("Hello Suffix", api.GetDataUsingDataContract(new CompositeType { BoolValue = true }).StringValue);
            Assert.Equal("Hi", api.GetDataUsingDataContract(new CompositeType { BoolValue = false, StringValue = "Hi" }).StringValue);
            // ThrowsAny accepts any FaultException subtype, so the test only expects a null
            // argument to come back as a fault, not as a result.
            Assert.ThrowsAny<FaultException>(() => api.GetDataUsingDataContract(null));
        }

        [Fact]
        public async Task TestPageRendersItsForm()
        {
            Assert.Contains("id=\"form1\"", await Client.GetStringAsync(Url + "/InfoAPI/Test.aspx"));
        }

        [Fact]
        public async Task QueryIsAnsweredAsJson()
        {
            var json = "{\"result_error_state\":\"ok\",\"data\":{\"n\":1}}";
            var response = await Post(json);
            Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
            // With state "ok", the body must equal the posted JSON character for character, served
            // as JSON and open to any origin.
            Assert.Equal(json, await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task HttpResponseAnswersTheFileWithItsHeaders()
        {
            var file = Path.Combine(Path.GetTempPath(), "answer.pdf");
            // The content is compared byte for byte, so any change to the bytes on the way fails
            // the test.
            File.WriteAllBytes(file, new byte[] { 37, 80, 68, 70, 0, 255 });
            // This file has the same name plus ".txt" and holds "Name: value" lines, which the
            // test expects back as response headers.
            File.WriteAllText(file + ".txt", "Content-Type: application/pdf\nX-Note: made by test\n");
            var response = await Post("{\"result_error_state\":\"http_response\",\"result_error_data\":\"" + file + "\"}");
            Assert.Equal(File.ReadAllBytes(file), await response.Content.ReadAsByteArrayAsync());
            Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
            // X-Extension is expected to be the file's extension without the dot.
            Assert.Equal("pdf", response.Headers.GetValues("X-Extension").Single());
            Assert.Equal("made by test", response.Headers.GetValues("X-Note").Single());
            // Contains here checks the collection of Server values, so one of them must equal
            // "Abyss" exactly.
            Assert.Contains("Abyss", response.Headers.GetValues("Server"));
        }

        [Fact]
        public async Task DeserializeAnswersTheDatabaseAttachment()
        {
            // With deserialize set, the expected body is the attachment text exactly as posted,
            // with no decoding.
            var response = await Post("{\"result_error_state\":\"ok\",\"data\":{\"databaseattachment\":\"QUJD\"}}", true);
            Assert.Equal("QUJD", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task UnreadableAnswerIsReportedAndLogged()
        {
            // The path climbs five levels from the test output folder, so it depends on where the
            // tests are built.
            var log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../InfoRestAPI/src/errorLog.txt");
            // A missing log counts as length 0, so creating the log also passes the check below.
            var before = File.Exists(log) ? new FileInfo(log).Length : 0;
            // "not json" comes back unchanged and cannot be parsed, so the answer is expected to
            // start with an oicf_interface_error object.
            Assert.StartsWith("{\"oicf_interface_error\":", await (await Post("not json")).Content.ReadAsStringAsync());
            Assert.True(new FileInfo(log).Length > before);
        }
    }
}
