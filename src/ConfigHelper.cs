/*
 * Reads appSettings values by key and derives an integer timeout from one of them.
 */
using System.Configuration;

namespace VelviNix
{
    internal static class ConfigHelper
    {
        public static int LORRATECTimeOut
        {
            get
            {
                // The default of 10 applies when the setting is missing, empty or not an integer:
                // "30" gives 30, and "abc" gives 10.
                var timeOut = 10;
                var variableTime = GetConfig("LORRATECTimeOut");
                if (string.IsNullOrEmpty(variableTime))
                {
                    return timeOut;
                }
                else
                {
                    int result;
                    if (int.TryParse(variableTime, out result))
                    {
                        return result;
                    }
                    return timeOut;
                }
            }
        }

        public static string GetConfig(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
