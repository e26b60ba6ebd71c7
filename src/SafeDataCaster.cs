/*
 * Converts loosely typed values, such as DataRow cells that may hold DBNull, into strings,
 * numbers, booleans, colors and dates. On null, DBNull or unparsable input these helpers return a
 * default rather than throwing. Colors can be packed two ways: ARGB with red in the third byte, or
 * the reversed layout where red is the low byte. Dates can be packed as yyyyMMdd integers.
 */
using System.Data;
using System.Windows.Forms;
using System;
using System.Drawing;

namespace SYTAREX.Services
{
    public static class SafeDataCaster
    {
        /// <summary>
        /// Returns null when the row's table has no such column; otherwise returns the cell, which
        /// can be DBNull.Value.
        /// </summary>
        public static object GetColumnValue(
            DataRow dr,
            string Col)
        {
            if (dr.Table.Columns.Contains(
                    Col)
                )
            {
                return
                    dr[Col];
            }

            return
                null;
        }

        public static object
            GetColumnValue(
            DataRowView dr,
            string Col)
        {
            // Checks the column through the view's underlying table, so a missing column gives
            // null instead of an exception.
            if (dr.DataView.Table.Columns.Contains(
                    Col)
                )
            {
                return
                    dr[Col];
            }

            return
                null;
        }
        
        public static string ToString(
            object Value,
            string
                Default = "")
        {
            // Null and DBNull both map to Default; any other value is converted with ToString and
            // trimmed.
            if (Value is DBNull ==
                true || Value == null)
            {
                return
                    Default;
            }

            try
            {
                return
                    Value.ToString().Trim();
            }
            catch
            {
            }

            return
                Default;
        }

        public static float ToFloat(
            object Value)
        {
            if (Value == null || Value is DBNull == true)
            {
                return
                    0;
            }

            // Only a boxed float is unboxed directly; a boxed double or int goes through ToString
            // and float.Parse with the current culture, and a failed parse returns 0.
            if (Value is float == true)
            {
                return
                    (float)Value;
            }

            try
            {
                if (Value as string == "")
                {
                    return
                        0;
                }
                return
                    (float.Parse(Value.ToString()));
            }
            catch
            {
            }

            return
                0;
        }

        public static long ToLong(object Value)
        {
            if (Value == null || Value is DBNull == true)
            {
                return 0;
            }

            // Boxed long and short are returned directly; other types, including a boxed int, are
            // parsed from their string form, and overflow or bad text gives 0.
            if (Value is long)
            {
                return (long)Value;
            }

            if (Value is short)
            {
                return (short)Value;
            }

            try
            {
                if (Value as string == "")
                {
                    return 0;
                }
                return (long.Parse(Value.ToString()));
            }
            catch { }

            return 0;
        }

        public static int ToInt(object Value)
        {
            if (Value == null || Value is DBNull == true)
            {
                return
                    0;
            }

            if (Value is int == true)
            {
                return
                    (int)Value;
            }
            if (Value is short == true)
            {
                return
                    (short)Value;
            }
            // A long is narrowed with an explicit cast, so values outside the int range are not
            // preserved.
            if (Value is long == true)
            {
                return
                    (int)((long)Value);
            }

            // Any value whose text is empty gives 0 before parsing; int.Parse then rejects
            // decimals such as "1.5", which also end up as 0.
            if (Value.ToString().Length == 0)
            {
                return
                    0;
            }

            try
            {
                if (Value as string == "")
                {
                    return
                        0;
                }
                return
                    (int.Parse(Value.ToString()));
            }
            catch
            {
            }

            return
                0;
        }

        /// <summary>
        /// True only for boxed int, short or long; byte and unsigned types are not counted.
        /// </summary>
        public static bool IsInt(
            object Value)
        {
            return (
                Value is int == true ||
                Value is short == true ||
                Value is long == true);
        }

        public static bool IsInt(
            Type Value)
        {
            return (
                Value == typeof(int) ||
                Value == typeof(short) ||
                Value == typeof(long));
        }

        public static double ToDouble(
            object Value)
        {
            if (Value == null || Value is DBNull == true)
            {
                return 0;
            }

            if (Value is double == true)
            {
                return
                    (double)Value;
            }
            try
            {
                if (Value as string == "")
                {
                    return
                        0;
                }
                return
                    (double.Parse(Value.ToString()));
            }
            catch
            {
            }

            return
                0;
        }

        public static bool
            ToBool(
            object Value,
            bool Default = false)
        {
            // Integer checks come before the null check, so a long or int is true only when
            // greater than zero, and -1 is false.
            if (
                Value is bool ==
                true)
            {
                return
                    (bool)Value;
            }

            if (
                Value is long ==
                true)
            {
                return
                    ((long)Value >
                        0);
            }

            if (
                Value is int ==
                true)
            {
                return
                    ((int)Value >
                        0);
            }

            if (Value == null || Value is DBNull == true)
            {
                return Default;
            }

            var ValueString =
                Value.ToString().Trim();

            if (ValueString.Length ==
                0)
            {
                return Default;
            }

            try
            {
                // Only the first character decides for text starting with a digit: "10" is true
                // and "0x" is false. Other text goes to bool.Parse, and a failure returns false,
                // not Default.
                if (ValueString[0] == '0')
                {
                    return false;
                }

                if (ValueString[0] == '1')
                {
                    return true;
                }

                return
                    bool.Parse(Value.ToString
                        ());
            }
            catch
            {
            }

            return false;
        }

        public static Color
            ToColor(
            object Value)
        {
            if (Value is Color ==
                true)
            {
                return
                    (Color)Value;
            }

            if (IsInt(Value)
               )
            {
                // ToInt gives an int, so the int overload of UIntToColor is used: the top byte is
                // ignored and the color is opaque, e.g. 0xFF8000 gives R 255, G 128, B 0.
                return UIntToColor(ToInt(Value));
            }

            return
                Color.Empty;
        }

        public static Color
            ToColorVB(
            object Value)
        {
            // Values that are not integers, including a Color, give Color.Empty.
            if (IsInt(Value)
               )
            {
                var color =
                    ToInt(Value);

                // Reversed byte order: 255 (0x0000FF) gives pure red and 0xFF0000 gives pure blue.
                var r = (byte)color;
                var g = (byte)(color >> 8);
                var b = (byte)(color >> 16);

                return
                    Color.FromArgb(r, g, b);
            }

            return
                Color.Empty;
        }

        public static Date ToDate(object Value)
        {
            return ToDateTime(Value);
        }

        public static DateTime ToDateTime(
            object Value)
        {
            // Strings are not parsed; only a DateTime or an integer in yyyyMMdd form gives a date,
            // and everything else gives DateTime.MinValue.
            if (Value is DateTime ==
                true)
            {
                return
                    (DateTime)Value;
            }
            if (IsInt(Value)
                ==
                true)
            {
                try
                {
                    // DateFromValue throws on values that do not form a valid date, such as 0, and
                    // the catch turns that into DateTime.MinValue.
                    return DateFromValue(ToInt(Value));
                }
                catch
                {
                }
            }
            return
                DateTime.MinValue;
        }

        public static int DateToValue(
            DateTime value)
        {
            // Produces the integer read back by DateFromValue: four year digits, then two month
            // digits and two day digits. Eight digits always fit in an int.
            return int.Parse(
                value.ToString(
                    "yyyyMMdd"));
        }

        public static DateTime DateFromValue(
            int
                value)
        {
            // The padding makes Substring safe for short numbers, but it does not make them valid
            // dates: 5 becomes "500000000", giving year 5000 and month 0, so the DateTime
            // constructor throws.
            string v =
                value +
                "00000000";

            int year =
                int.Parse(v.Substring(0,4));
            int month =
                int.Parse(v.Substring(4,2));
            int day =
                int.Parse(v.Substring(6,2));

            return
                new DateTime(
                    year,
                    month,
                    day);
        }

        public static uint
            ColorToUInt(
            Color color)
        {
            // Packs alpha into the top byte, so opaque red is 0xFFFF0000; UIntToColor(uint)
            // reverses this.
            return
                ((uint)color.A
                    <<
                    24) |
                ((uint)color.R
                    <<
                    16) |
                ((uint)color.G <<
                    8) |
                ((uint)color.B <<
                    0);
        }

        public static int
            ColorToVBInt(
            Color color)
        {
            // Leaves out alpha and puts red in the low byte, matching ToColorVB: opaque red gives
            // 255.
            return
                ((color.R <<
                    0) |
                    (color.G <<
                        8) |
                    (color.B <<
                        16));
        }

        public static Color
            UIntToColor(
            uint
                color)
        {
            byte a = (byte)(color >> 24);
            byte r = (byte)(color >> 16);
            byte g = (byte)(color >> 8);
            byte b = (byte)(color >> 0);
            return
                Color.FromArgb(a, r, g, b);
        }

        public static Color
            UIntToColor(
            int
                color)
        {
            // Takes only the low three bytes; Color.FromArgb with three arguments makes the result
            // fully opaque.
            byte r = (byte)(color >> 16);
            byte g = (byte)(color >> 8);
            byte b = (byte)(color >> 0);
            return
                Color.FromArgb(r, g, b);
        }

    }
}
