/*
 * Drives a SampleGridControl end to end through the Grid helper: each test lists items whose host
 * records it chooses, acts through reflected event methods, clicks and keys, then checks rows,
 * dates, count events and open calendars. Parallel runs are off because calendars are found
 * through the process-wide Application.OpenForms, and each Grid's timer closes every open form
 * titled PrimeWorks, so two grids at once would disturb each other.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrimeWorks.CommonData;
using Xunit;
using static SamRange.Tests.Grid;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SamRange.Tests
{
    /// <summary>
    /// One test for each job of shared/JOBS.md.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Items_show_as_rows_with_name_dates_and_buttons()
        {
            using (var grid = new Grid())
            {
                grid.Control.AddItem(grid.Listed("Logger one", ObjectType.Logger, ObjectType.LoggingFunction));
                // Captured once; the later DateColumns check reads this same collection, so the
                // control must change it in place.
                GridColumnStylesCollection columns = grid.Data.TableStyles[0].GridColumnStyles;

                Assert.Equal(new[] { "LongName", "SelectedDataStart", "SelectedDataEnd" },
                             columns.Cast<DataGridColumnStyle>().Select(c => c.MappingName));
                Assert.Equal(new[] { "Name", "Start", "End" }, columns.Cast<DataGridColumnStyle>().Select(c => c.HeaderText));
                Assert.Equal("dd MMM yyyy HH:mm:ss", ((DataGridTextBoxColumn) columns[2]).Format);
                Assert.Equal("Logger one", grid.Data[0, 0]);

                Bitmap shot = new Bitmap(grid.Data.Width, grid.Data.Height);
                grid.Data.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
                Rectangle name = grid.Data.GetCellBounds(0, 0);
                // The name is painted as dark text on the cell, beside the icon.
                Assert.Contains(Enumerable.Range(name.X + 20, 40), x => IsText(shot.GetPixel(x, name.Y + name.Height / 2)));
                // Three pixels in from the end cell's right edge lies on its button, whose face
                // must have exactly this colour.
                Point button = grid.CellButton(0, 2);
                Assert.Equal(Color.FromArgb(0xD4, 0xD0, 0xC8).ToArgb(), shot.GetPixel(button.X, button.Y).ToArgb());

                grid.Control.DateColumns = false;
                Assert.Single(columns);
                grid.Control.SetRowHeaderVisible();
                Assert.True(grid.Data.TableStyles[0].RowHeadersVisible);
                grid.Control.CaptionText = "Samples";
                Assert.Equal("Samples", grid.Data.CaptionText);
            }
        }

        /// <summary>
        /// A pixel counts as text when it is opaque and its HSL lightness is below one half.
        /// </summary>
        static bool IsText(Color pixel)
        {
            return pixel.A == 255 && pixel.GetBrightness() < 0.5f;
        }

        /// <summary>
        /// Both rows give a union of day 1 to day 20: in the first, events cover 1–10 and logging
        /// 5–20, so the start comes from events and the end from logging; the second row swaps
        /// them.
        /// </summary>
        [Theory]
        [InlineData(1, 10, 5, 20)]
        [InlineData(5, 20, 1, 10)]
        public void AddItem_selects_the_union_of_event_and_logging_ranges(int eventFirst, int eventLast, int loggedFirst, int loggedLast)
        {
            using (var grid = new Grid())
            {
                // Only the records matter here; both calls use the FullName Net.L1, so the host
                // ends with four records for one item.
                grid.Listed("L1", ObjectType.Logger, ObjectType.EventBlock, eventLast, eventFirst);
                grid.Control.AddItem(grid.Listed("L1", ObjectType.Logger, ObjectType.LoggingFunction, loggedLast, loggedFirst));

                BasePWObject added = Assert.Single(grid.Control.Items.Cast<BasePWObject>());
                Assert.Equal(Day(1), added.SelectedDataStart);
                Assert.Equal(Day(20), added.SelectedDataEnd);
                // One event carrying 0, the count before the add.
                Assert.Equal(new[] { 0 }, grid.CountChanges);
            }
        }

        [Fact]
        public void Dropping_an_item_adds_it()
        {
            using (var grid = new Grid())
            {
                PWObject item = grid.Listed("F1", ObjectType.LoggingFunction, ObjectType.LoggingFunction);
                // The drag allows Copy but starts with no effect, so the assertion below shows
                // that entering set it.
                DragEventArgs drag = new DragEventArgs(new DataObject(item), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);

                Raise(grid.Control, "OnDragEnter", drag);
                Raise(grid.Control, "OnDragDrop", drag);

                Assert.Equal(DragDropEffects.Copy, drag.Effect);
                Assert.Same(item, grid.Control.Items[0]);
            }
        }

        [Fact]
        public void Remove_menu_and_Delete_remove_the_right_clicked_row()
        {
            using (var grid = new Grid())
            {
                foreach (string name in new[] { "A", "B", "C" })
                {
                    grid.Control.AddItem(grid.Listed(name, ObjectType.LoggingFunction, ObjectType.LoggingFunction));
                }
                // A calendar is opened on row B first so that removing the row can be seen to
                // close it.
                grid.Click(MouseButtons.Left, grid.CellButton(1, 2));
                Assert.Single(Calendars());
                grid.CountChanges.Clear();

                // The right click picks row 1, B, which the first context menu entry then removes.
                grid.Click(MouseButtons.Right, grid.CellCentre(1, 0));
                grid.Data.ContextMenu.MenuItems[0].PerformClick();
                Assert.Equal(new[] { "A", "C" }, grid.Control.Items.Cast<BasePWObject>().Select(i => i.Name));
                Assert.Empty(Calendars());

                // Row 1 is now C; Delete after the right click removes it.
                grid.Click(MouseButtons.Right, grid.CellCentre(1, 0));
                grid.Key(Keys.Delete);
                Assert.Equal("A", ((BasePWObject) Assert.Single(grid.Control.Items)).Name);
                grid.Click(MouseButtons.Left, grid.CellCentre(0, 0));

                grid.Control.Clear();
                Assert.Empty(grid.Control.Items);
                // Each removal reports the count before it: 3 when B goes, 2 for C, 1 when Clear
                // empties the list.
                Assert.Equal(new[] { 3, 2, 1 }, grid.CountChanges);
            }
        }

        [Fact]
        public void Date_button_opens_a_calendar_that_edits_the_date()
        {
            using (var grid = new Grid())
            {
                grid.Control.AddItem(grid.Listed("L1", ObjectType.Logger, ObjectType.LoggingFunction, lastDay: 20));

                frmCalendar cal = grid.OpenCalendar(0, 2);
                Assert.Equal("L1 - End date", cal.Text);
                Rectangle cell = grid.Data.RectangleToScreen(grid.Data.GetCellBounds(0, 2));
                Assert.Equal(new Point(cell.Left, cell.Bottom), cal.Location);
                Control group = cal.Controls[0];
                // The caption shows the item's data range taken from its records, days 1 and 20.
                Assert.Equal("  01 Jan 2020  -  20 Jan 2020", group.Text);

                // Picking a day changes only the date: the end keeps its time of day, 10:30:15,
                // which gives Day(15).
                Days(cal).SetDate(new DateTime(2020, 1, 15));
                Assert.Equal(Day(15), grid.Control.Items[0].SelectedDataEnd);
                ((DateTimePicker) group.Controls[1]).Value = new DateTime(2020, 1, 1, 8, 5, 0);
                Assert.Equal(new DateTime(2020, 1, 15, 8, 5, 0), grid.Data[0, 2]);
            }
        }

        [Fact]
        public void PlugBIFilter_finds_a_type_by_its_full_name()
        {
            // Searching the whole module for this full name must return SampleList and nothing
            // else.
            Type[] found = typeof(SampleGridControl).Module.FindTypes(SampleGridControl.PlugBIFilter, "SamRange.SampleList");

            Assert.Equal(new[] { typeof(SampleList) }, found);
        }
    }
}
