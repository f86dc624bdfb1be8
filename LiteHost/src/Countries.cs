using System;
using System.Globalization;

namespace LiteLib
{
    public static class Countries
    {
        /// <summary>
        /// The English country name for a two-letter top-level domain code, else an empty name.
        /// </summary>
        public static string GetCountry(string strCode)
        {
            try
            {
                return (strCode.Length == 2) ? new RegionInfo(strCode).EnglishName : "";
            }
            catch (ArgumentException)
            {
                return "";
            }
        }
    }
}
