/*
 * Makes text safe inside a single-quoted SQL literal: "it's" becomes "it''s".
 */
using System;

namespace STUtils
{	
    public class STCommon
    {
        public static string SqlString(string str)
        {
            return str.Replace("'", "''");
        }
    }
}
