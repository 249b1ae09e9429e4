// Stand-in for the host product's PrimeWorks.DataBaseLibrary: answers from the records of a
// StandInHost.
using System;
using PrimeWorks.CommonData;
using PrimeWorks.PlugIn;

namespace PrimeWorks.DataBaseLibrary
{
    public static class DataBase
    {
        public static bool ContainsSites(PWObject item, IHostBI host)
        {
            return Contains(item, ObjectType.Site | ObjectType.Sensor, host);
        }

        public static bool ContainsLoggingFunctions(PWObject item, IHostBI host)
        {
            return Contains(item, ObjectType.LoggingFunction, host);
        }

        public static bool ContainsEvents(PWObject item, IHostBI host)
        {
            return Contains(item, ObjectType.EventBlock, host);
        }

        public static bool ContainsConfig(PWObject item, IHostBI host)
        {
            return Contains(item, ObjectType.Configuration, host);
        }

        /// <summary>
        /// Sets min and max to the earliest and latest time of the item's records of that kind.
        /// Returns false, leaving them as they were, when there is none.
        /// </summary>
        public static bool GetDateRange(PWObject item, ObjectType kind, ref DateTime min, ref DateTime max, IHostBI host)
        {
            bool found = false;
            foreach (HostRecord record in ((StandInHost) host).Records)
            {
                if (record.FullName != item.FullName || (record.Kind & kind) == 0) continue;
                if (!found || record.Time < min) min = record.Time;
                if (!found || record.Time > max) max = record.Time;
                found = true;
            }
            return found;
        }

        private static bool Contains(PWObject item, ObjectType kinds, IHostBI host)
        {
            DateTime min = DateTime.MinValue, max = DateTime.MinValue;
            return GetDateRange(item, kinds, ref min, ref max, host);
        }
    }
}
