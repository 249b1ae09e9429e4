// Stand-in for the host program's PrimeWorks.PlugIn interface, and a plain host that holds
// its logged data in memory.
using System;
using System.Collections.Generic;
using PrimeWorks.CommonData;

namespace PrimeWorks.PlugIn
{
    /// <summary>
    /// The host program, as a plug-in sees it.
    /// </summary>
    public interface IHostBI
    {
    }

    /// <summary>
    /// One logged value: which item (its FullName), which kind of data, and when.
    /// </summary>
    public class HostRecord
    {
        public string FullName;
        public ObjectType Kind;
        public DateTime Time;

        public HostRecord(string fullName, ObjectType kind, DateTime time)
        {
            FullName = fullName;
            Kind = kind;
            Time = time;
        }
    }

    /// <summary>
    /// Stand-in host: its logged data is the list of records handed to it.
    /// </summary>
    public class StandInHost : IHostBI
    {
        public readonly List<HostRecord> Records = new List<HostRecord>();
    }
}
