/*
 * Converts an HTTP-style date string into a local DateTime. It first strips a trailing
 * parenthesized comment and a three-letter weekday prefix. A numeric or named US zone is turned
 * into an hour and minute correction, and the zone text is rewritten as GMT. The day is padded and
 * a two-digit year widened, then the fixed pattern is parsed and the result converted to local
 * time.
 */
using System;
using System.Collections;
using System.Globalization;
using ni.utils.math;

namespace App
{
    public static class HttpDateParser
    {
        private static readonly Hashtable _timeZones;
        private static readonly CultureInfo _cultureInfo;

        static HttpDateParser()
        {
            _timeZones = new Hashtable();
            _cultureInfo = new CultureInfo("en-us");
            // Values are hours from UTC; ParseHttpDate negates them, so EST yields +5 hours to
            // bring the time to UTC.
            _timeZones["EST"] = -5;
            _timeZones["EDT"] = -4;
            _timeZones["CST"] = -6;
            _timeZones["CDT"] = -5;
            _timeZones["MST"] = -7;
            _timeZones["MDT"] = -6;
            _timeZones["PST"] = -8;
            _timeZones["PDT"] = -7;
        }

        public static DateTime ParseHttpDate(string date)
        {
            if (date.EndsWith(")"))
            {
                int i = date.LastIndexOf("(");
                if (i >= 0)
                {
                    date = date.Substring(0, i).Trim();
                }
            }

            if (date.IndexOf(",") == 3
                && char.IsLetter(date, 0) && char.IsLetter(date, 1) && char.IsLetter(date, 2))
            {
                date = date.Substring(4).Trim();
            }

            int hourOffset = 0, minutesOffset = 0;
            int index = date.LastIndexOf(' ');
            if (index >= 0)
            {
                string timeZone = date.Substring(index + 1);
                // The sign is inverted to move the stated time back to UTC: "+0130" gives
                // hourOffset -1 and minutesOffset -30, while "-0500" gives +5 hours.
                if (timeZone[0] == '+' || timeZone[0] == '-')
                {
                    int factor = (timeZone[0] == '-') ? 1 : -1;
                    hourOffset = NIMathUtils.ParseToInt(timeZone.Substring(1, 2)) * factor;
                    minutesOffset = NIMathUtils.ParseToInt(timeZone.Substring(3, 2)) * factor;
                    date = date.Substring(0, index + 1) + "GMT";
                }
                else if (_timeZones[timeZone] != null)
                {
                    hourOffset = -(int) _timeZones[timeZone];
                    date = date.Substring(0, index + 1) + "GMT";
                }
            }

            string[] parts = date.Split(' ');
            bool flag = false;
            if (parts.Length >= 1 && parts[0].Length == 1)
            {
                parts[0] = "0" + parts[0];
                flag = true;
            }

            if (parts.Length >= 3 && parts[2].Length == 2)
            {
                // Widens the year by the culture calendar's two-digit-year rule so the yyyy
                // pattern matches.
                parts[2] = DateTime.ParseExact(parts[2], "yy", _cultureInfo).Year.ToString();
                flag = true;
            }

            if (flag)
            {
                date = string.Join(" ", parts);
            }

            // Example: "Sun, 06 Nov 1994 08:49:37 EST" arrives here as "06 Nov 1994 08:49:37 GMT"
            // with hourOffset 5, giving 13:49:37.
            DateTime
                result = DateTime.ParseExact(date, "dd MMM yyyy HH':'mm':'ss 'GMT'", _cultureInfo);
            result = result.AddHours(hourOffset);
            result = result.AddMinutes(minutesOffset);
            // ParseExact leaves the Kind unspecified, which ToLocalTime treats as UTC.
            return result.ToLocalTime();
        }
    }
}
