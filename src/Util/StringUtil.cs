/*
 * String checks for blank and integer input, plus a conversion from a JSON array to a list of
 * strings.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace AlroNex.Util
{
    public class StringUtil
    {
        public static bool IsBlank(string str)
        {
            if (str != "" && str != null && str.Trim().Length != 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// "12" passes; "0", "012", "+5" and " 5" fail. A null argument makes IsMatch throw.
        /// </summary>
        public static bool IsIntPositive(string str)
        {
            Regex regex = new Regex("^[1-9]{1}\\d*$");
            return regex.IsMatch(str);
        }
        public static bool IsInt(string str)
        {
            // Accepts an optional minus sign followed by a number with no leading zeros, or "0"
            // alone. "-0" and "007" fail.
            Regex regex = new Regex("^[-]?[1-9]{1}\\d*$|^[0]{1}$");
            return regex.IsMatch(str);
        }

        /// <summary>
        /// Returns null for blank input. Otherwise each array element is converted to a string;
        /// malformed JSON or a non-array value throws to the caller.
        /// </summary>
        public static List<String> stringToArray(String str)
        {
            if(IsBlank(str))
            {
                return null;
            }
            var array = JArray.Parse(str);
            List<String> list = new List<string>();
            foreach(string instr in array)
            {
                list.Add(instr);
            }
            return list;
        }
    }
}
