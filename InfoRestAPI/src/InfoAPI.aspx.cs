/*
 * Forwards a posted request to a COM object's Execute2018 method and returns its answer. Page_Load
 * first copies the server variables and the form fields into instance fields. It then creates the
 * object, either late-bound through its ProgID or directly, depending on an app setting, and makes
 * the call. Without a "deserialize" form field, the JSON answer is written as-is, unless it
 * signals "http_response"; in that case a file named in the answer is streamed, with headers read
 * from a sibling .txt file. With the field present, only data.databaseattachment is written.
 * Failures go through HandleError, which answers with a short JSON error and appends the full
 * details to errorLog.txt.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace InfoRestAPI
{
    public class InfoAPI : System.Web.UI.Page
    {
        #region Polja
        /// <summary>
        /// Typed dynamic so that Execute2018 is bound at run time, whichever way the object was
        /// created.
        /// </summary>
        private dynamic _toicf = null;
        private string _apiVersion = string.Empty;
        private string _debuglevel = string.Empty;
        private string _debugsections = string.Empty;
        private string _json = string.Empty;
        private string _serverVars = string.Empty;
        /// <summary>
        /// These ten readonly fields are never assigned, so Execute2018 receives empty strings for
        /// its sixth through fifteenth arguments.
        /// </summary>
        private readonly string _p6 = string.Empty;
        private readonly string _p7 = string.Empty;
        private readonly string _p8 = string.Empty;
        private readonly string _p9 = string.Empty;
        private readonly string _p10 = string.Empty;
        private readonly string _p11 = string.Empty;
        private readonly string _p12 = string.Empty;
        private readonly string _p13 = string.Empty;
        private readonly string _p14 = string.Empty;
        private readonly string _p15 = string.Empty;
        #endregion

        #region EventHandlers
        protected void Page_Load(object sender, System.EventArgs e)
        {
            Response.AppendHeader("Access-Control-Allow-Origin", "*");

            // bool.Parse throws on a missing or non-boolean setting, and this line runs outside
            // the try block, so that error bypasses HandleError.
            var dinamicko = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["DinamickoUcitavanjeOicf"]);

            // Both fields must be filled before Execute2018 is called, because it reads them.
            SetServerVariables();
            SetParams();

            try
            {
                try
                {
                    _toicf = dinamicko
                        ? System.Activator.CreateInstance(System.Type.GetTypeFromProgID("oicf.TOICF"))
                        : new oicf.TOICF();
                }
                catch (System.Exception exception)
                {
                    HandleError(exception,"Greska prilikom instanciranja OICF-a.");
                    return;
                }

                var debugLevel = 0;
                // A missing or non-numeric DebugLevel such as "abc" leaves debugLevel at 0.
                int.TryParse(_debuglevel, out debugLevel);

                var odgovor = string.Empty;
                try
                {
                    odgovor = _toicf.Execute2018(
                        _json,
                        debugLevel,
                        _debugsections,
                        _serverVars,
                        _apiVersion,
                        _p6, _p7, _p8, _p9, _p10, _p11, _p12, _p13, _p14, _p15);
                }
                catch (System.Exception exception)
                {
                    HandleError(exception, "Greska prilikom izvrsavanja OICF upita.");
                    return;
                }

                if (Request.Form["deserialize"] == null)
                {
                    var responseJsonObject = JObject.Parse(odgovor);
                    // If result_error_state is absent, the indexer yields null, ToString throws,
                    // and the outer catch reports the message.
                    if (responseJsonObject["result_error_state"].ToString() != "http_response")
                    {
                        Response.ContentType = "application/json";
                        Response.Write(odgovor);
                        return;
                    }

                    var fileName = responseJsonObject["result_error_data"].ToString();

                    // For example, a result_error_data of "C:\out\report.pdf" takes its headers
                    // from "C:\out\report.pdf.txt".
                    var headersFileName = $"{fileName}.txt";

                    var file = System.IO.File.ReadAllBytes(fileName);
                    Response.BinaryWrite(file);
                    // Clearing after BinaryWrite keeps the body but drops headers appended
                    // earlier, including Access-Control-Allow-Origin, so only the headers added
                    // below are sent.
                    Response.ClearHeaders();

                    Response.AppendHeader("Server", "Abyss");
                    // For "report.pdf", GetExtension gives ".pdf" and the trim leaves "pdf".
                    Response.AppendHeader("X-Extension", System.IO.Path.GetExtension(fileName).Trim(new[] { ' ', '.' }));

                    string linija;
                    using (var sr = new System.IO.StreamReader(headersFileName))
                    {
                        while ((linija = sr.ReadLine()) != null)
                        {
                            // Limiting the split to two parts keeps any later colons in the value:
                            // "X-Time: 10:30" gives "X-Time" and " 10:30". Lines without a colon
                            // are skipped.
                            var keyValue = linija.Split(new[] { ':' }, 2);
                            if (keyValue.Length < 2)
                                continue;
                            Response.AppendHeader(keyValue[0].Trim(), keyValue[1].Trim());
                            if (keyValue[0].Trim() == "Content-Type")
                            {
                                // ContentType is set from the untrimmed value, so it keeps the
                                // leading space.
                                Response.ContentType = keyValue[1];
                            }
                        }
                        sr.Close();
                    }
                    return;
                }
                // Both outcomes end the method here, so the returned flag has no visible effect.
                if (HandleDeserializeParam(odgovor))
                    return;
            }
            catch (System.Exception exception)
            {
                HandleError(exception, exception.Message);
            }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Returns true, writing nothing, when "data" is absent. Otherwise the "data" value is
        /// re-parsed as a JSON object, and its databaseattachment is written as text.
        /// </summary>
        private bool HandleDeserializeParam(string odgovor)
        {
            var odgovorJsonObject = JObject.Parse(odgovor);
            if (odgovorJsonObject["data"] == null)
            {
                return true;
            }

            var dataJsonObject = JObject.Parse(odgovorJsonObject["data"].ToString());
            Response.Write(dataJsonObject["databaseattachment"].ToString());
            return false;
        }

        private void SetParams()
        {
            System.Func<string, string> getFormParam = key => Request.Form[key];

            if (getFormParam("DebugLevel") != null)
                _debuglevel = getFormParam("DebugLevel");

            if (getFormParam("DebugSections") != null)
                _debugsections = getFormParam("DebugSections");

            if (getFormParam("APIVersion") != null)
                _apiVersion = getFormParam("APIVersion");

            if (getFormParam("json") != null)
                _json = getFormParam("json");
        }

        private void SetServerVariables()
        {
            _serverVars = string.Empty;
            // Builds one "NAME=value" line per variable, each ended by CRLF, for example
            // "REQUEST_METHOD=POST\r\n".
            foreach (string serverVar in Request.ServerVariables)
            {
                var serverVarValue = Request.ServerVariables[serverVar];
                _serverVars += serverVar + "=" + serverVarValue + "\r\n";
            }
        }

        private void HandleError(System.Exception exception, string customMessage)
        {
            // The client sees only the custom message; the exception itself is serialized only
            // into the log.
            var errorMessage = JsonConvert.SerializeObject(new
            {
                oicf_interface_error = customMessage
            });
            Response.Write(errorMessage);

            WriteErrorLogToFile(JsonConvert.SerializeObject(new
            {
                oicf_interface_error = customMessage,
                error = exception
            }));
        }

        private void WriteErrorLogToFile(string errorReport)
        {
            var path = Server.MapPath("~/errorLog.txt");
            // Opens the file in append mode, and no separator is written, so consecutive reports
            // run together.
            using (var fileStream = new System.IO.StreamWriter(path, true))
            {
                fileStream.Write(errorReport);
            }
        }
        #endregion
    }
}
