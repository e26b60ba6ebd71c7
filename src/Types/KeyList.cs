/*
 * Holds a list of string keys that can be written to and read from a comma-separated form with a
 * leading comma, or rendered as a quoted SQL IN list.
 */
#region

using System.Collections.Generic;
using System.Text;

#endregion

namespace SYTAREX.Services.Types
{
    public class
        KeyList : List<string>
    {
        public string KeyListString
        {
            get
            {
                // ["a","b"] gives ",a,b"; an empty list gives ",".
                return string.Format(",{0}",
                    string.Join(",",
                        this));
            }
            set
            {
                Clear();

                if (value == null)
                {
                    return;
                }

                // Text without the leading comma leaves the list empty, and empty pieces are
                // skipped, so ",a,,b" gives a and b.
                if (value.StartsWith(
                        ","))
                {
                    value =
                        value.Substring(
                            1);
                    foreach (
                        string s in
                            value.Split(
                                (','
                                    )))
                    {
                        if (s.Length >
                            0)
                        {
                            Add(
                                s);
                        }
                    }
                }
            }
        }

        public string SQLIN()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string v in this)
            {
                if (sb.Length >
                    0)
                {
                    sb.Append(
                        ",");
                }
                // Apostrophes are doubled and null becomes an empty string: ["O'k","x"] gives
                // "('O''k','x')", and an empty list gives "()".
                sb.AppendFormat(
                    "'{0}'",
                    (v ?? string.Empty).Replace("'", "''"));
            }
            return string.Format("({0})", sb);
        }
    }
}
