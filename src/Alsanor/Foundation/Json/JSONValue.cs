/*
 * A plain JSON value: a string, a boolean or a number (kept as long when whole, else as double).
 * The As* conversions read numbers from strings and the other way round.
 */
using System;
using System.Globalization;

namespace Alsanor.Foundation.Json
{
    public class JSONValue : JSONNode
    {
        /// <summary>
        /// Holds one of string, bool, long or double, as the constructors allow; the conversions
        /// below rely on no other type appearing.
        /// </summary>
        public object Value { get; private set; }

        public JSONValue(string value)
        {
            // A null string becomes "", so IsString stays true and AsString does not return null.
            Value = value ?? string.Empty;
        }

        public JSONValue(bool value)
        {
            Value = value;
        }

        public JSONValue(long value)
        {
            Value = value;
        }

        public JSONValue(double value)
        {
            Value = value;
        }

        public JSONValue(float value)
        {
            // Through the shortest text, so 0.1f stays 0.1 and not 0.100000001490116.
            Value = double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public bool IsString
        {
            get { return Value is string; }
        }

        public bool IsNumber
        {
            get { return Value is long || Value is double; }
        }

        public bool IsBoolean
        {
            get { return Value is bool; }
        }

        /// <summary>
        /// Whole numbers go through TryLong first, so "12" or 12L convert exactly. Otherwise the
        /// double is truncated toward zero, e.g. "12.7" gives 12 and "-3.9" gives -3. A text that
        /// parses as neither, like "abc", gives the default.
        /// </summary>
        public override int AsInt(int defaultValue = 0)
        {
            long l;
            if (TryLong(out l))
                return (int)l;
            double d;
            return TryDouble(out d) ? (int)d : defaultValue;
        }

        /// <summary>
        /// Trying the long first keeps large whole values exact; for example, 9007199254740993
        /// would come back as 9007199254740992 if it passed through a double.
        /// </summary>
        public override long AsLong(long defaultValue = 0)
        {
            long l;
            if (TryLong(out l))
                return l;
            double d;
            return TryDouble(out d) ? (long)d : defaultValue;
        }

        public override double AsDouble(double defaultValue = 0d)
        {
            double d;
            return TryDouble(out d) ? d : defaultValue;
        }

        /// <summary>
        /// Text is matched case-insensitively after trimming by bool.TryParse, so " True " gives
        /// true. Other text falls through to the number test, where "0" gives false and "2.5" gives
        /// true, while "yes" gives the default.
        /// </summary>
        public override bool AsBoolean(bool defaultValue = false)
        {
            if (Value is bool)
                return (bool)Value;
            string s = Value as string;
            if (s != null)
            {
                bool b;
                if (bool.TryParse(s.Trim(), out b))
                    return b;
            }
            double d;
            return TryDouble(out d) ? d != 0 : defaultValue;
        }

        public override string AsString()
        {
            if (Value is string)
                return (string)Value;
            // Written in lower case as in JSON, whereas bool.ToString would give "True".
            if (Value is bool)
                return (bool)Value ? "true" : "false";
            // "R" with the invariant culture gives text that parses back to the same double, with
            // a dot as the decimal mark in any locale; for example, 0.1 gives "0.1".
            if (Value is double)
                return ((double)Value).ToString("R", CultureInfo.InvariantCulture);
            // Only a long is left at this point.
            return ((long)Value).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The plain text of the value (a string without quotes), as AsString.
        /// </summary>
        public override string ToString()
        {
            return AsString();
        }

        private bool TryLong(out long result)
        {
            if (Value is long)
            {
                result = (long)Value;
                return true;
            }
            string s = Value as string;
            if (s != null)
                return long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
            if (Value is bool)
            {
                result = (bool)Value ? 1 : 0;
                return true;
            }
            // A double value is not converted here; AsInt and AsLong fall back to TryDouble for
            // it.
            result = 0;
            return false;
        }

        private bool TryDouble(out double result)
        {
            if (Value is double)
            {
                result = (double)Value;
                return true;
            }
            if (Value is long)
            {
                result = (long)Value;
                return true;
            }
            if (Value is bool)
            {
                result = (bool)Value ? 1 : 0;
                return true;
            }
            // Reached only for a string, the last type Value can hold.
            return double.TryParse(((string)Value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }
    }
}
