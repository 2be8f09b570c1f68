// Stand-in for PROCNASA's general helpers.
using System;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static class Funciones
    {
        public static string StringLimit(string text, int limit, string suffix)
        {
            if (text == null || text.Length <= limit) return text;
            return text.Substring(0, limit) + suffix;
        }

        public static bool IsBase64String(string text)
        {
            text = (text ?? "").Trim();
            if (text.Length == 0 || text.Length % 4 != 0) return false;
            try { Convert.FromBase64String(text); return true; }
            catch (FormatException) { return false; }
        }
    }
}
