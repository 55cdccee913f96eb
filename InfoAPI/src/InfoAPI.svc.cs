/*
 * Serves the WCF contract: Execute sends a fixed JSON request to a COM component and writes its
 * reply to a file, returning that file's name.
 */
using System;
using oicf;
using System.Collections.Generic;
using System.IO;

namespace InfoAPI
{
    public class InfoAPI : IInfoAPI
    {
        /// <summary>
        /// With two type arguments this resolves to System.Collections.Generic's Dictionary, not
        /// the one-parameter InfoAPI class.
        /// </summary>
        public static Dictionary<string, string> listaID = new Dictionary<string, string>();

       
        public string Execute(string streamdata)
        {
            string path = @"C:\pj_handy_stock";
            // Creates the COM object registered under this CLSID and uses it as TOICF.
            Type oicfType = Type.GetTypeFromCLSID(new Guid("59EF52D9-9F2E-40E4-8CB4-C31C620F5B38"));
            TOICF toicf = (TOICF)Activator.CreateInstance(oicfType);
            string requestoutputformat = "{\"api_version\": \"\",\"app_option\": \"GETKDSQLITE\",\"checksum\": \"\",\"class\": \"Tapiqueryenvelope\",\"client_version\": \"\",\"data\": {\"class\": \"Tapigetkdsqliteparams\",\"ref_prod\": \"\"},\"encoding\": \"\",\"job\": \"\",\"password\": \"<PASSWORD>\",\"poslovna_godina\": \"\",\"pozicija\": \"\",\"req_id\": \"\",\"session_id\": \"\",\"username\": \"info\"}";
            string response = toicf.Execute(requestoutputformat);
            // Overwrites any earlier Podaci.data, and the directory must already exist.
            using (StreamWriter outputFile = new StreamWriter(path + @"\Podaci.data"))
            {
                outputFile.Write(response);
            }
            return "Podaci.data";

        }


        /// <summary>
        /// Changes and returns the same instance, so "Hello " with BoolValue true becomes "Hello
        /// Suffix".
        /// </summary>
        public CompositeType GetDataUsingDataContract(CompositeType composite)
        {
            if (composite == null)
            {
                throw new ArgumentNullException("composite");
            }

            if (composite.BoolValue)
            {
                composite.StringValue += "Suffix";
            }

            return composite;
        }

    }
}
