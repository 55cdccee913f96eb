// Stand-in for the business system's OICF COM object, a host program that can't be had here.
// Each call answers the request JSON as it came, so the caller's JSON decides the answer.
namespace oicf
{
    [System.Runtime.InteropServices.Guid("59EF52D9-9F2E-40E4-8CB4-C31C620F5B38")]
    public class TOICF
    {
        public string Execute(string json)
        {
            return json;
        }

        public string Execute2018(string json, int debugLevel, string debugSections, string serverVars, string apiVersion,
            string p6, string p7, string p8, string p9, string p10, string p11, string p12, string p13, string p14, string p15)
        {
            return json;
        }
    }
}
