using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrimeWorks.CommonData;
using PrimeWorks.PlugIn;

namespace SamRange.Tests
{
    /// <summary>
    /// A SampleGridControl in a shown form, with the stand-in host, as the example joins them.
    /// Message boxes the control opens are closed at once and their texts kept in Messages.
    /// </summary>
    public class Grid : IDisposable
    {
        public readonly Form Form = new Form();
        public readonly SampleGridControl Control = new SampleGridControl();
        public readonly StandInHost Host = new StandInHost();
        public readonly List<string> Messages = new List<string>();
        public readonly List<int> CountChanges = new List<int>();
        private readonly Timer closer = new Timer { Interval = 50 };

        public Grid()
        {
            Control.Dock = DockStyle.Fill;
            Control.m_objHost = Host;
            Control.ListCountChanged += (s, e) => CountChanges.Add(e.LastListCount);
            Form.ClientSize = new Size(600, 300);
            Form.Controls.Add(Control);
            Form.Show();
            closer.Tick += CloseMessageBoxes;
            closer.Start();
            Application.DoEvents();
        }

        public DataGrid Data { get { return Control.DataGridObject; } }

        public static DateTime Day(int day)
        {
            return new DateTime(2020, 1, day, 10, 30, 15);
        }

        public static PWObject Item(string name, ObjectType type)
        {
            return new PWObject { Name = name, FullName = "Net." + name, LongName = name, DataObjectType = type };
        }

        /// <summary>
        /// Gives the item records of each of the kinds, on the given first and last days.
        /// </summary>
        public PWObject Listed(string name, ObjectType type, ObjectType kinds, int lastDay = 20, int firstDay = 1)
        {
            foreach (ObjectType kind in Enum.GetValues(typeof(ObjectType)))
            {
                if ((kinds & kind) == 0) continue;
                Host.Records.Add(new HostRecord("Net." + name, kind, Day(firstDay)));
                Host.Records.Add(new HostRecord("Net." + name, kind, Day(lastDay)));
            }
            return Item(name, type);
        }

        /// <summary>
        /// Presses and releases a mouse button on the grid, through its own mouse handling.
        /// </summary>
        public void Click(MouseButtons button, Point at)
        {
            MouseEventArgs args = new MouseEventArgs(button, 1, at.X, at.Y, 0);
            Raise(Data, "OnMouseDown", args);
            Raise(Data, "OnMouseUp", args);
            Application.DoEvents();
        }

        public Point CellCentre(int row, int col)
        {
            Rectangle cell = Data.GetCellBounds(row, col);
            return new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2);
        }

        public Point CellButton(int row, int col)
        {
            Rectangle cell = Data.GetCellBounds(row, col);
            return new Point(cell.Right - 3, cell.Y + cell.Height / 2);
        }

        /// <summary>
        /// Sends a key down to the focused part of the grid, as the message loop would.
        /// </summary>
        public void Key(Keys key)
        {
            Data.Focus();
            Message msg = Message.Create(Data.Handle, 0x0100, (IntPtr) (int) key, IntPtr.Zero);
            Data.PreProcessMessage(ref msg);
            Application.DoEvents();
        }

        /// <summary>
        /// Clicks the button of a start (col 1) or end (col 2) cell, and gives the one calendar open.
        /// </summary>
        public frmCalendar OpenCalendar(int row, int col)
        {
            Click(MouseButtons.Left, CellButton(row, col));
            return Calendars().Single();
        }

        public static MonthCalendar Days(frmCalendar cal)
        {
            return (MonthCalendar) cal.Controls[0].Controls[0];
        }

        public static frmCalendar[] Calendars()
        {
            return Application.OpenForms.OfType<frmCalendar>().ToArray();
        }

        public static void Raise(Control target, string method, EventArgs args)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                           .Invoke(target, new object[] { args });
        }

        private void CloseMessageBoxes(object sender, EventArgs e)
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (open.Text != "PrimeWorks") continue;
                // Mono's message box keeps its text in this field.
                FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Messages.Add((string) text.GetValue(open));
                open.Close();
            }
        }

        public void Dispose()
        {
            closer.Dispose();
            foreach (frmCalendar cal in Calendars()) cal.Close();
            Form.Close();
            Form.Dispose();
        }
    }
}
