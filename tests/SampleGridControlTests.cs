using System;
using System.Windows.Forms;
using PrimeWorks.CommonData;
using PrimeWorks.PlugIn;
using SamRange;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SamRange.Tests
{
    /// <summary>
    /// A SampleGridControl in a shown form, with the stand-in host, as the example joins them.
    /// </summary>
    public class Grid : IDisposable
    {
        public readonly Form Form = new Form();
        public readonly SampleGridControl Control = new SampleGridControl();
        public readonly StandInHost Host = new StandInHost();

        public Grid()
        {
            Control.Dock = DockStyle.Fill;
            Control.m_objHost = Host;
            Form.Controls.Add(Control);
            Form.Show();
            Application.DoEvents();
        }

        public void Record(string fullName, ObjectType kind, DateTime time)
        {
            Host.Records.Add(new HostRecord(fullName, kind, time));
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }

    public class SampleGridControlTests
    {
        static DateTime Day(int d) { return new DateTime(2020, 1, d); }

        static PWObject Item(string name, ObjectType type)
        {
            return new PWObject { Name = name, FullName = "Net." + name, LongName = name, DataObjectType = type };
        }

        [Fact]
        public void AddItem_selects_the_union_of_event_and_logging_ranges()
        {
            using (var grid = new Grid())
            {
                grid.Record("Net.L1", ObjectType.EventBlock, Day(1));
                grid.Record("Net.L1", ObjectType.EventBlock, Day(10));
                grid.Record("Net.L1", ObjectType.LoggingFunction, Day(5));
                grid.Record("Net.L1", ObjectType.LoggingFunction, Day(20));

                grid.Control.AddItem(Item("L1", ObjectType.Logger));

                Assert.Single(grid.Control.Items);
                Assert.Equal(Day(1), grid.Control.Items[0].SelectedDataStart);
                Assert.Equal(Day(20), grid.Control.Items[0].SelectedDataEnd);
            }
        }
    }
}
