// Stand-in for the host product's PrimeWorks.CommonData: the data items SamRange lists.
using System;
using System.Collections;

namespace PrimeWorks.CommonData
{
    [Flags]
    public enum ObjectType
    {
        Group = 1,
        Site = 2,
        Sensor = 4,
        Logger = 8,
        LoggingFunction = 16,
        EventBlock = 32,
        Configuration = 64
    }

    public enum EventDataBlockTypes
    {
        Undefined,
        Numeric,
        Alarm,
        Integer,
        Digital,
        Operation
    }

    public class BasePWObject
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public string LongName { get; set; }
        public ObjectType DataObjectType { get; set; }
        public DateTime DataStart { get; set; }
        public DateTime DataEnd { get; set; }
        public DateTime SelectedDataStart { get; set; }
        public DateTime SelectedDataEnd { get; set; }
    }

    /// <summary>
    /// An item of the host's own data. An event block keeps its EventDataBlockTypes under
    /// "EventDataType".
    /// </summary>
    public class PWObject : BasePWObject
    {
        public Hashtable CustomValues { get; } = new Hashtable();
    }

    /// <summary>
    /// An item held elsewhere, which brings its own dates.
    /// </summary>
    public class RemotePWObject : BasePWObject
    {
        public EventDataBlockTypes EventDataBlockType { get; set; }
    }
}
