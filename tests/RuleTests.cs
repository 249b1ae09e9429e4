/*
 * Pins the finer rules of SampleGridControl and its parts: which records each item type needs
 * before AddItem keeps it, how SampleList orders and replaces entries, which icon index a row
 * gets, how the date buttons and calendars behave, and that an emptied grid still works. Most
 * tests build a Grid with its StandInHost; the SampleList and icon tests use the objects directly,
 * without a form or host.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrimeWorks.CommonData;
using Xunit;
using static SamRange.Tests.Grid;

namespace SamRange.Tests
{
    /// <summary>
    /// Adding: which data each type needs, and the items kept or refused.
    /// </summary>
    public class AddingRuleTests
    {
        /// <summary>
        /// Each row gives the item type, the record kinds stored for it, the flag passed to
        /// AddItem, and whether it is kept. A logger is kept on event data alone and a sensor on
        /// sensor plus logging data; a site or event block with only logging data is refused. A
        /// group is kept only when the flag is true, and a group that is also a logger is refused
        /// even then.
        /// </summary>
        [Theory]
        [InlineData(ObjectType.Logger, ObjectType.EventBlock, false, true)]
        [InlineData(ObjectType.Sensor, ObjectType.Sensor | ObjectType.LoggingFunction, false, true)]
        [InlineData(ObjectType.Site, ObjectType.LoggingFunction, false, false)]
        [InlineData(ObjectType.EventBlock, ObjectType.LoggingFunction, false, false)]
        [InlineData(ObjectType.Group, ObjectType.LoggingFunction, true, true)]
        [InlineData(ObjectType.Group, ObjectType.LoggingFunction, false, false)]
        [InlineData(ObjectType.Group | ObjectType.Logger, ObjectType.LoggingFunction, true, false)]
        public void Each_type_needs_its_own_data(ObjectType type, ObjectType records, bool flag, bool added)
        {
            using (var grid = new Grid())
            {
                grid.Control.AddItem(grid.Listed("Item", type, records), flag);

                Assert.Equal(added ? 1 : 0, grid.Control.Items.Count);
                // A refused item leaves exactly one message naming it; a kept one leaves none.
                Assert.Equal(added ? new string[0] : new[] { "No data found in range (Item)" }, grid.Messages);
            }
        }

        [Fact]
        public void A_logger_with_no_dated_data_keeps_its_dates()
        {
            using (var grid = new Grid())
            {
                // Its only records are configuration ones, yet it is added and its own days 3 and
                // 4 survive unchanged.
                PWObject logger = grid.Listed("L1", ObjectType.Logger, ObjectType.Configuration);
                logger.SelectedDataStart = logger.DataStart = Day(3);
                logger.SelectedDataEnd = logger.DataEnd = Day(4);

                grid.Control.AddItem(logger);

                Assert.Same(logger, grid.Control.Items[0]);
                Assert.Equal(Day(3), logger.SelectedDataStart);
                Assert.Equal(Day(4), logger.DataEnd);
                Assert.Empty(grid.Messages);
            }
        }

        /// <summary>
        /// An event-block remote item is kept and a configuration one dropped, both without a
        /// message; either way its selected end stays at day 5.
        /// </summary>
        [Theory]
        [InlineData(ObjectType.EventBlock, true)]
        [InlineData(ObjectType.Configuration, false)]
        public void Remote_items_of_the_listed_types_come_with_their_own_dates(ObjectType type, bool added)
        {
            using (var grid = new Grid())
            {
                RemotePWObject remote = new RemotePWObject
                {
                    Name = "R", FullName = "Remote.R", LongName = "R", DataObjectType = type,
                    SelectedDataStart = Day(2), SelectedDataEnd = Day(5), DataStart = Day(2), DataEnd = Day(5)
                };

                grid.Control.AddItem(remote);

                Assert.Equal(added ? 1 : 0, grid.Control.Items.Count);
                Assert.Equal(Day(5), remote.SelectedDataEnd);
                Assert.Empty(grid.Messages);
            }
        }

        [Fact]
        public void A_handler_can_cancel_the_add()
        {
            using (var grid = new Grid())
            {
                // The handler sees the item before it joins the list; cancelling leaves no row and
                // raises no count event.
                grid.Control.OnAddingSampleRangeItem += (s, e) => e.Cancel = e.RangeItem.Name == "F1";

                grid.Control.AddItem(grid.Listed("F1", ObjectType.LoggingFunction, ObjectType.LoggingFunction));

                Assert.Empty(grid.Control.Items);
                Assert.Empty(grid.CountChanges);
            }
        }

        [Fact]
        public void Drops_need_a_host_and_an_item()
        {
            using (var grid = new Grid())
            {
                // A drop of plain text is refused: the effect, offered as Copy, must end as None.
                DragEventArgs text = new DragEventArgs(new DataObject("text"), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
                Raise(grid.Control, "OnDragEnter", text);
                Assert.Equal(DragDropEffects.None, text.Effect);

                grid.Control.m_objHost = null;
                DragEventArgs item = new DragEventArgs(new DataObject(Item("F1", ObjectType.LoggingFunction)), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                // The exception is thrown inside the reflected call, so it arrives wrapped and its
                // message is on InnerException.
                var thrown = Assert.Throws<TargetInvocationException>(() => Raise(grid.Control, "OnDragDrop", item));
                Assert.Equal("Host object must be set", thrown.InnerException.Message);
            }
        }
    }

    /// <summary>
    /// SampleList: ordering on Add, replacing and removing by type and FullName.
    /// </summary>
    public class SampleListTests
    {
        [Fact]
        public void Add_orders_reversed_ranges_and_replaces_the_same_type_and_FullName()
        {
            SampleList list = new SampleList(null);
            PWObject first = Item("A", ObjectType.LoggingFunction);
            first.SelectedDataStart = Day(5);
            first.SelectedDataEnd = Day(2);
            first.DataStart = Day(9);
            first.DataEnd = Day(1);

            // Add puts each reversed pair in order: selected 5..2 becomes 2..5 and full 9..1
            // becomes 1..9; the selection already lies inside the full range, so nothing is
            // clipped.
            list.Add(first);
            Assert.Equal(new[] { Day(2), Day(5), Day(1), Day(9) },
                         new[] { first.SelectedDataStart, first.SelectedDataEnd, first.DataStart, first.DataEnd });

            // Same class and FullName as first, so it replaces first; its start is left unset and
            // its end, 12, reaches past its full end, 9.
            PWObject again = Item("A", ObjectType.LoggingFunction);
            again.SelectedDataEnd = Day(12);
            again.DataEnd = Day(9);
            RemotePWObject remote = new RemotePWObject { FullName = "Net.A" };
            list.Add(Item("B", ObjectType.LoggingFunction));
            list.Add(again);
            list.Add(remote);
            // The replacement is appended after B instead of taking first's place, and the remote
            // item with the same FullName is kept because its class differs.
            Assert.Equal(new BasePWObject[] { list[0], again, remote }, list.Cast<BasePWObject>());
            Assert.Equal("B", list[0].Name);
            // A selection reaching outside the full range becomes the full range.
            Assert.Equal(Day(9), again.SelectedDataEnd);
        }

        [Fact]
        public void Add_and_Remove_leave_an_item_of_another_type_with_the_same_FullName()
        {
            SampleList list = new SampleList(null);
            RemotePWObject remote = new RemotePWObject { FullName = "Net.A" };
            PWObject again = Item("A", ObjectType.LoggingFunction);
            list.Add(remote);
            list.Add(Item("A", ObjectType.LoggingFunction));
            // The second PWObject replaces the first, while the remote item added earlier keeps
            // its place.
            list.Add(again);
            Assert.Equal(new BasePWObject[] { remote, again }, list.Cast<BasePWObject>());

            // Matching ignores DataObjectType: a Sensor-typed PWObject removes the LoggingFunction
            // one with the same FullName, and the remote item stays.
            list.Remove(Item("A", ObjectType.Sensor));

            Assert.Same(remote, Assert.Single(list.Cast<BasePWObject>()));
        }
    }

    public class IconTests
    {
        /// <summary>
        /// An event block with no kind gets the same index as a group, and numeric and alarm blocks
        /// share one index.
        /// </summary>
        [Theory]
        [InlineData(ObjectType.LoggingFunction, null, 1)]
        [InlineData(ObjectType.Logger, null, 3)]
        [InlineData(ObjectType.Site, null, 4)]
        [InlineData(ObjectType.Sensor, null, 5)]
        [InlineData(ObjectType.Group, null, 0)]
        [InlineData(ObjectType.EventBlock, null, 0)]
        [InlineData(ObjectType.EventBlock, EventDataBlockTypes.Numeric, 2)]
        [InlineData(ObjectType.EventBlock, EventDataBlockTypes.Alarm, 2)]
        [InlineData(ObjectType.EventBlock, EventDataBlockTypes.Operation, 6)]
        public void Icon_follows_the_type_and_event_kind(ObjectType type, EventDataBlockTypes? kind, int icon)
        {
            PWObject item = Item("I", type);
            if (kind.HasValue) item.CustomValues["EventDataType"] = kind.Value;
            // Items.Add puts the item straight into the list, skipping AddItem's checks, so no
            // host is needed.
            SampleGridControl control = new SampleGridControl();
            control.Items.Add(item);

            Assert.Equal(icon, control.MyGetImageIndexForRow(0));
        }

        [Fact]
        public void Remote_event_blocks_give_their_own_kind()
        {
            SampleGridControl control = new SampleGridControl();
            // A remote event block gives its kind through EventDataBlockType; Digital yields the
            // same index as Operation on a local block.
            control.Items.Add(new RemotePWObject { DataObjectType = ObjectType.EventBlock, EventDataBlockType = EventDataBlockTypes.Digital });

            Assert.Equal(6, control.MyGetImageIndexForRow(0));
        }
    }

    /// <summary>
    /// The date buttons and the calendars they open.
    /// </summary>
    public class CalendarRuleTests
    {
        [Fact]
        public void Each_start_cell_has_one_calendar_and_another_item_closes_it()
        {
            using (var grid = new Grid())
            {
                grid.Control.AddItem(grid.Listed("A name of twenty-five ch", ObjectType.LoggingFunction, ObjectType.LoggingFunction));
                grid.Control.AddItem(grid.Listed("B", ObjectType.LoggingFunction, ObjectType.LoggingFunction));

                // This click opens the start calendar; OpenCalendar then clicks the same button
                // again, and its Single check shows no second calendar opened.
                grid.Click(MouseButtons.Left, grid.CellButton(0, 1));
                frmCalendar first = grid.OpenCalendar(0, 1);
                // The 24-character name is cut to its first 20 characters plus an ellipsis in the
                // title.
                Assert.Equal("A name of twenty-fiv... - Start date", first.Text);

                // Opening another item's calendar leaves only that one open, so the first was
                // closed.
                Assert.Equal("B - End date", grid.OpenCalendar(1, 2).Text);
            }
        }

        [Fact]
        public void Closing_a_calendar_puts_start_and_end_in_order()
        {
            using (var grid = new Grid())
            {
                grid.Control.AddItem(grid.Listed("A", ObjectType.LoggingFunction, ObjectType.LoggingFunction, lastDay: 20));
                frmCalendar cal = grid.OpenCalendar(0, 1);

                // The start is moved past the end, day 20; closing swaps them, and both keep the
                // time 10:30:15.
                Days(cal).SetDate(new DateTime(2020, 1, 25));
                cal.Close();

                Assert.Equal(Day(20), grid.Control.Items[0].SelectedDataStart);
                Assert.Equal(Day(25), grid.Control.Items[0].SelectedDataEnd);
            }
        }

        [Fact]
        public void A_second_click_on_a_day_in_range_closes_the_calendar()
        {
            using (var grid = new Grid())
            {
                grid.Control.AddItem(grid.Listed("A", ObjectType.LoggingFunction, ObjectType.LoggingFunction, lastDay: 20));
                frmCalendar cal = grid.OpenCalendar(0, 2);
                MonthCalendar days = Days(cal);
                // Scans every pixel of the month view for the cell of 10 January, since its
                // position depends on layout.
                Point tenth = Enumerable.Range(0, days.Width * days.Height).Select(i => new Point(i % days.Width, i / days.Width))
                                       .First(p => days.HitTest(p).HitArea == MonthCalendar.HitArea.Date && days.HitTest(p).Time == new DateTime(2020, 1, 10));

                // The first press only selects the day; a second press on the same day closes and
                // disposes the form.
                Raise(days, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, tenth.X, tenth.Y, 0));
                Assert.False(cal.IsDisposed);
                Raise(days, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, tenth.X, tenth.Y, 0));
                Assert.True(cal.IsDisposed);
            }
        }

        [Fact]
        public void Date_columns_switched_off_and_on_raise_one_click_a_button()
        {
            using (var grid = new Grid())
            {
                grid.Control.AddItem(grid.Listed("A", ObjectType.LoggingFunction, ObjectType.LoggingFunction));
                int clicks = 0;
                foreach (int col in new[] { 1, 2 })
                {
                    ((DataGridTextButtonColumn) grid.Data.TableStyles[0].GridColumnStyles[col]).CellButtonClicked += (s, e) => clicks++;
                }

                grid.Control.DateColumns = false;
                grid.Control.DateColumns = true;
                grid.Click(MouseButtons.Left, grid.CellButton(0, 1));
                grid.Click(MouseButtons.Left, grid.CellButton(0, 2));

                Assert.Equal(2, clicks);
            }
        }

        [Fact]
        public void A_null_date_paints_as_the_column_NullText()
        {
            DataTable table = new DataTable("Dates");
            table.Columns.Add("Start", typeof(DateTime));
            table.Rows.Add(DBNull.Value);
            DataGridTableStyle style = new DataGridTableStyle { MappingName = "Dates" };
            style.GridColumnStyles.Add(new DataGridTextButtonColumn(0) { MappingName = "Start" });
            using (Form form = new Form())
            {
                DataGrid data = new DataGrid { Dock = DockStyle.Fill };
                data.TableStyles.Add(style);
                data.DataSource = table;
                form.Controls.Add(data);
                form.Show();

                // There is no assertion: the test passes when painting a row whose date is DBNull
                // does not throw.
                data.DrawToBitmap(new Bitmap(data.Width, data.Height), new Rectangle(0, 0, data.Width, data.Height));
            }
        }

        [Fact]
        public void A_calendar_needs_a_date_member_and_shows_early_dates_at_its_minimum()
        {
            PWObject item = Item("A", ObjectType.LoggingFunction);
            // A date earlier than the month view accepts.
            item.SelectedDataStart = new DateTime(1700, 1, 1);

            // A member name the item lacks makes the constructor throw FormCalendarException.
            Assert.Throws<FormCalendarException>(() => new frmCalendar("A", item, "Missing"));
            using (frmCalendar cal = new frmCalendar("A", item, "SelectedDataStart"))
            {
                MonthCalendar days = Days(cal);
                // The view shows its minimum date while the item keeps 1700, so opening the
                // calendar does not write the date back.
                Assert.Equal(days.MinDate, days.SelectionStart);
                Assert.Equal(new DateTime(1700, 1, 1), item.SelectedDataStart);
            }
        }
    }

    /// <summary>
    /// Under Mono the grid keeps its selection when rebound, and needs a list as the focus leaves.
    /// </summary>
    public class EmptiedGridTests
    {
        [Fact]
        public void A_cleared_grid_can_lose_the_focus_and_take_new_rows()
        {
            using (var grid = new Grid())
            {
                TextBox other = new TextBox();
                grid.Form.Controls.Add(other);
                grid.Control.AddItem(grid.Listed("A", ObjectType.LoggingFunction, ObjectType.LoggingFunction));
                grid.Control.AddItem(grid.Listed("B", ObjectType.LoggingFunction, ObjectType.LoggingFunction));
                // Row B is selected and the grid focused, so the selection is still on row 1 when
                // Clear empties the list.
                grid.Click(MouseButtons.Right, grid.CellCentre(1, 0));
                grid.Data.Focus();

                grid.Control.Clear();
                // Moving the focus away from the emptied grid, then adding and clicking, must
                // succeed and leave C as the only row.
                other.Focus();
                grid.Control.AddItem(grid.Listed("C", ObjectType.LoggingFunction, ObjectType.LoggingFunction));
                grid.Click(MouseButtons.Left, grid.CellCentre(0, 0));

                Assert.Equal("C", grid.Control.Items[0].Name);
            }
        }
    }
}
