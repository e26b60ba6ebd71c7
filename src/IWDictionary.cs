/*
 * Holds string variables built from alternating name and value arguments. It renders them as a
 * brace-delimited Set command, and writes them to debug output with aligned columns.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SYTAREX.Services
{
    public class IWDictionary : Dictionary<string, string>
    {
        public IWDictionary(params string[] Variables)
        {
            // An odd count would leave a name without a value.
            if (Variables.Length % 2 != 0)
                throw new Exception("Variable pairing mismatch.");

            for (int i = 0; i < Variables.Length / 2; i++)
            {
                // Add throws on a repeated name.
                this.Add(Variables[i * 2], Variables[i * 2 + 1]);
            }
        }

        public string SetCommand(bool Response = false)
        {
            StringBuilder sb = new StringBuilder();

            foreach (string key in this.Keys)
            {
                sb.Append(string.Format(", {0} = {1}", key, this[key]));
            }

            string response = "";
            if (!Response)
                response = "/nr";

            // Example: pairs A=1 and B=2 give "{Set /nr, A = 1, B = 2}"; the doubled braces are
            // literal braces.
            return string.Format("{{Set {1}{0}}}", sb, response);
        }

        public void Debug()
        {
            int length = 0;
            foreach (string key in this.Keys)
                if (key.Length > length) length = key.Length;

            foreach (string key in this.Keys)
                System.Diagnostics.Debug.WriteLine(key.PadRight(length) + " = " + this[key]);
        }
    }
}
