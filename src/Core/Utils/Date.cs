/*
 * Static helpers that turn the current time or a UTC calendar day into milliseconds or seconds
 * since the Unix epoch.
 */
using System;
namespace Core.Utils
{
    public class Date
    {
        public static long GetEpochTimeMills()
        {
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)(DateTime.UtcNow - time).TotalMilliseconds;
        }

        public static long GetTimeMills(int year, int month, int day)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime time = new DateTime(year, month, day, 0, 0, 1, DateTimeKind.Utc);
            
            // The time is one second past midnight, so the epoch day itself gives 1000; days
            // before the epoch return 0.
            return time > epoch ? (long)(time - epoch).TotalMilliseconds : 0;
        }

        public static long GetEpochTime()
        {
            // Integer division truncates, so 1999 ms gives 1 second.
            return GetEpochTimeMills() / 1000;
        }
    }
}
