// Stand-in for PROCNASA's RFC patterns: persona moral (3 letters) and persona fisica (4 letters),
// then the yymmdd date and a 3-character homoclave.
using System.Text.RegularExpressions;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static class CLS_RegEx
    {
        public static bool IsRFCValid(string rfc)
        {
            return rfc != null && Regex.IsMatch(rfc.Trim(), @"^[A-ZÑ&]{3}[0-9]{2}(0[1-9]|1[0-2])(0[1-9]|[12][0-9]|3[01])[A-Z0-9]{3}$");
        }

        public static bool IsRFCValid2(string rfc)
        {
            return rfc != null && Regex.IsMatch(rfc.Trim(), @"^[A-ZÑ&]{4}[0-9]{2}(0[1-9]|1[0-2])(0[1-9]|[12][0-9]|3[01])[A-Z0-9]{3}$");
        }
    }
}
