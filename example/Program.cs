/*
 * Builds a window with a list of data items on the left and a SampleGridControl filling the rest,
 * both tied to one StandInHost. Item creates each PWObject and also stores paired host records for
 * each kind of data it should have, so the grid's date lookups find them. Pressing the mouse on a
 * list entry starts a copy drag that carries the item object itself to the grid.
 */
using System;
using System.Windows.Forms;
using PrimeWorks.CommonData;
using PrimeWorks.PlugIn;
using SamRange;

namespace Example
{
    /// <summary>
    /// Plays the host program's part: a list of items to drag onto a SampleGridControl, and the
    /// stand-in host holding the items' records.
    /// </summary>
    public class MainForm : Form
    {
        private readonly StandInHost mobjHost = new StandInHost();
        private readonly ListBox lstItems = new ListBox();
        private readonly SampleGridControl grdSamples = new SampleGridControl();

        public MainForm()
        {
            Text = "SamRange example";
            ClientSize = new System.Drawing.Size(720, 320);

            PWObject events = Item("Pump alarms", ObjectType.EventBlock, ObjectType.EventBlock);
            // Set on the object Item returned, which is the same instance placed in the list
            // below, so a drop of it carries the alarm kind.
            events.CustomValues["EventDataType"] = EventDataBlockTypes.Alarm;
            lstItems.Items.AddRange(new object[]
            {
                Item("Logger 1", ObjectType.Logger, ObjectType.LoggingFunction | ObjectType.EventBlock),
                Item("North site", ObjectType.Site, ObjectType.Site | ObjectType.LoggingFunction),
                Item("Pressure sensor", ObjectType.Sensor, ObjectType.Sensor | ObjectType.LoggingFunction),
                Item("Flow average", ObjectType.LoggingFunction, ObjectType.LoggingFunction),
                events,
                new RemotePWObject
                {
                    Name = "Remote valve log", FullName = "Remote.Valve", LongName = "Remote valve log",
                    DataObjectType = ObjectType.EventBlock, EventDataBlockType = EventDataBlockTypes.Digital,
                    DataStart = new DateTime(2024, 2, 1), DataEnd = new DateTime(2024, 2, 29, 18, 0, 0),
                    SelectedDataStart = new DateTime(2024, 2, 1), SelectedDataEnd = new DateTime(2024, 2, 29, 18, 0, 0)
                },
                Item("Spare sensor", ObjectType.Sensor, 0)
            });
            // Local and remote entries both inherit LongName from BasePWObject, so one display
            // member serves every entry.
            lstItems.DisplayMember = "LongName";
            lstItems.Dock = DockStyle.Left;
            lstItems.Width = 160;
            lstItems.MouseDown += lstItems_MouseDown;

            grdSamples.Dock = DockStyle.Fill;
            // The tests show that a drop onto a grid without a host throws, so this must be set
            // before any drag can land.
            grdSamples.m_objHost = mobjHost;

            // The list comes first in the tab order, so it holds the focus when the form opens.
            lstItems.TabIndex = 0;
            grdSamples.TabIndex = 1;
            // The fill-docked grid is added before the left-docked list: WinForms lays out docked
            // controls from the end of the collection, so the list takes its strip first and the
            // grid fills what remains.
            Controls.Add(grdSamples);
            Controls.Add(lstItems);
        }

        /// <summary>
        /// An item whose host records are of the given kinds, a week apart in March 2024.
        /// </summary>
        private PWObject Item(string name, ObjectType type, ObjectType recordKinds)
        {
            PWObject item = new PWObject { Name = name, FullName = "Plant." + name, LongName = name, DataObjectType = type };
            int day = 1;
            foreach (ObjectType kind in Enum.GetValues(typeof(ObjectType)))
            {
                // Enum.GetValues yields the flags in ascending order, so for LoggingFunction |
                // EventBlock the logging records land on 1 and 8 March, then the event records on
                // 4 and 11 March. With seven kinds at most, the last pair is 19 and 26 March. A
                // zero mask, as for the spare sensor, adds nothing.
                if ((recordKinds & kind) == 0) continue;
                mobjHost.Records.Add(new HostRecord(item.FullName, kind, new DateTime(2024, 3, day, 8, 30, 0)));
                mobjHost.Records.Add(new HostRecord(item.FullName, kind, new DateTime(2024, 3, day + 7, 17, 45, 0)));
                day += 3;
            }
            return item;
        }

        private void lstItems_MouseDown(object sender, MouseEventArgs e)
        {
            // IndexFromPoint gives -1 when the press is not over an entry, hence the guard.
            int index = lstItems.IndexFromPoint(e.Location);
            if (index >= 0) lstItems.DoDragDrop(lstItems.Items[index], DragDropEffects.Copy);
        }

        /// <summary>
        /// DoDragDrop needs a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
