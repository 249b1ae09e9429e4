/*
 * Shows a list of data objects in a grid with a name-and-icon column and two date columns, and
 * lets the user add objects by drag and drop and remove them with a context menu or the Delete
 * key. A dropped object flows through AddItem. SetPWObjectDates asks the database whether the
 * object holds data of the current DataTypes and fills its full and selected date ranges.
 * Registered handlers may then cancel the add, and only after that is the object added to mlstLocs
 * and the grid rebound. A button in a date cell opens a calendar form, and this control keeps
 * those forms in mlstCals. DeRegister takes a form out of that list and swaps any reversed start
 * and end dates. m_objHost must be set before anything is dropped, because every database query
 * takes it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Valmebex.Utilities;
using PrimeWorks.CommonData;
using PrimeWorks.DataBaseLibrary;
using PrimeWorks.PlugIn;

namespace SamRange
{
    /// <summary>
    /// The grid is never edited in place. Every change to the rows goes through mlstLocs and then a
    /// rebinding, which clears the data source with SetDataBinding(null, "") and binds the list
    /// again only if it is not empty.
    /// </summary>
    public class SampleGridControl : System.Windows.Forms.UserControl
    {
        #region Variables
        private System.Windows.Forms.DataGrid grdData;
        /// <summary>
        /// Passed to every DataBase call in ValidateData and SetPWObjectDates. A drop made while it
        /// is null throws instead of adding anything.
        /// </summary>
        public IHostBI m_objHost = null;

        //Data bound direct to grid
        private System.Windows.Forms.DataGridTableStyle grdStyle;
        /// <summary>
        /// Its width only ever grows: AddItem widens it to fit each new name plus the icon.
        /// </summary>
        private DataGridIconTextColumn grdCol1;
        /// <summary>
        /// The date columns are built with the numbers 1 and 2, matching their positions in the
        /// table style. CreateNewCalendar treats column 1 as the start date and any other column as
        /// the end date.
        /// </summary>
        private DataGridTextButtonColumn grdCol2;
        private DataGridTextButtonColumn grdCol3;

        /// <summary>
        /// Holds the grid's rows in row order, so a row index from the grid indexes this list
        /// directly.
        /// </summary>
        private SampleList mlstLocs;
        private System.Windows.Forms.ContextMenu ctxLoc;
        private System.Windows.Forms.MenuItem mnuRemove;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Holds the calendar forms currently open. AddCal closes the ones for other items, so at
        /// most the start and end calendars of a single item name stay listed.
        /// </summary>
        ArrayList mlstCals = new ArrayList();

        private bool mbolRepaint;
        private System.Windows.Forms.ImageList imgLocIcons;

        /// <summary>
        /// Receivers are given the count as it was before the change, not after.
        /// </summary>
        public event SampleGridControlListCountChangeEventHandler ListCountChanged;

        /// <summary>
        /// Starts as true because SetupStyle adds all three columns; the DateColumns setter only
        /// acts when the value changes.
        /// </summary>
        private bool mbolDates = true;

        #endregion Variables

        #region Properties

        #region public string SourcePlugIn = "";
        public string SourcePlugIn = "";
        #endregion public string SourcePlugIn = "";

        #region public ObjectType DataTypes = ObjectType.LoggingFunction;
        /// <summary>
        /// Each AddItem overwrites this with the type of the object being added, before that
        /// object's data is validated.
        /// </summary>
        public ObjectType DataTypes = ObjectType.LoggingFunction;
        #endregion public ObjectType DataTypes = ObjectType.LoggingFunction;

        #region public string CaptionText
        public string CaptionText
        {
            get { return grdData.CaptionText; }

            set { grdData.CaptionText = value; }
        }
        #endregion public string CaptionText

        #region public SampleList Items
        /// <summary>
        /// Returns the very list the grid binds to. Items added through it skip the date lookup,
        /// the column widening, the rebinding and ListCountChanged.
        /// </summary>
        public SampleList Items
        {
            get { return mlstLocs; }
        }
        #endregion public SampleList Items

        #region public bool Repaint
        public bool Repaint
        {
            get { return mbolRepaint; }

            set { mbolRepaint = value; }
        }
        #endregion public bool Repaint

        #region public DataGrid DataGridObject
        public DataGrid DataGridObject
        {
            get { return grdData; }
        }
        #endregion public DataGrid DataGridObject

        /// <summary>
        /// A handler's Cancel replaces the result of the date lookup in AddItem. Setting it to
        /// false therefore admits an object even when no data was found.
        /// </summary>
        public event AddingSampleRangeItemHandler OnAddingSampleRangeItem;
        #endregion Properties

        #region SampleGridControl Methods

        #region public SampleGridControl()
        public SampleGridControl()
        {
            // The list is created before SetupStyle runs because the icon column's delegate,
            // MyGetImageIndexForRow, reads from it.
            this.mlstLocs = new SampleList(this);

            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();

            // Must follow InitializeComponent, which creates grdData and imgLocIcons. SetupStyle
            // then overrides several of the resource values, among them the size, location, name
            // and header colours.
            this.SetupStyle();
            this.Repaint = false;
            this.Repaint = true;

            // "KeyDown" has to be specified on the child form otherwise Windows
            // does not bubble up and fire the KeyDown event on the parent form.
            FormUtilities.RecursiveEventAssign(this, "KeyDown",
                                               new KeyEventHandler(grdData_KeyDown));
        }
        #endregion public SampleGridControl()

        #region protected override void Dispose(bool disposing)
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion protected override void Dispose(bool disposing)

        #region private void InitializeComponent()
        /// <summary>
        /// Loads the layout and text from the localized resources of this type, and wires the
        /// grid's KeyDown and MouseDown, the Remove menu's Click and the control's drag events.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources =
                new System.Resources.ResourceManager(typeof (SampleGridControl));
            this.grdData = new System.Windows.Forms.DataGrid();
            this.ctxLoc = new System.Windows.Forms.ContextMenu();
            this.mnuRemove = new System.Windows.Forms.MenuItem();
            this.imgLocIcons = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize) (this.grdData)).BeginInit();
            this.SuspendLayout();
            //
            // grdData
            //
            this.grdData.AccessibleDescription =
                resources.GetString("grdData.AccessibleDescription");
            this.grdData.AccessibleName = resources.GetString("grdData.AccessibleName");
            this.grdData.Anchor = ((System.Windows.Forms.AnchorStyles)
                                   (resources.GetObject("grdData.Anchor")));
            this.grdData.BackgroundImage =
                ((System.Drawing.Image) (resources.GetObject("grdData.BackgroundImage")));
            this.grdData.CaptionFont =
                ((System.Drawing.Font) (resources.GetObject("grdData.CaptionFont")));
            this.grdData.CaptionForeColor = System.Drawing.SystemColors.Window;
            this.grdData.CaptionText = resources.GetString("grdData.CaptionText");
            this.grdData.CaptionVisible = false;
            this.grdData.DataMember = "";
            this.grdData.Dock = ((System.Windows.Forms.DockStyle)
                                 (resources.GetObject("grdData.Dock")));
            this.grdData.Enabled = ((bool) (resources.GetObject("grdData.Enabled")));
            this.grdData.Font = ((System.Drawing.Font) (resources.GetObject("grdData.Font")));
            this.grdData.HeaderBackColor = System.Drawing.SystemColors.Window;
            this.grdData.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.grdData.ImeMode = ((System.Windows.Forms.ImeMode)
                                    (resources.GetObject("grdData.ImeMode")));
            this.grdData.Location = ((System.Drawing.Point)
                                     (resources.GetObject("grdData.Location")));
            this.grdData.Name = "grdData";
            this.grdData.RightToLeft = ((System.Windows.Forms.RightToLeft)
                                        (resources.GetObject("grdData.RightToLeft")));
            this.grdData.RowHeadersVisible = false;
            this.grdData.RowHeaderWidth = 20;
            this.grdData.SelectionForeColor = System.Drawing.SystemColors.Window;
            this.grdData.Size = ((System.Drawing.Size) (resources.GetObject("grdData.Size")));
            this.grdData.TabIndex = ((int) (resources.GetObject("grdData.TabIndex")));
            this.grdData.Visible = ((bool) (resources.GetObject("grdData.Visible")));
            this.grdData.KeyDown +=
                new System.Windows.Forms.KeyEventHandler(this.grdData_KeyDown);
            this.grdData.MouseDown +=
                new System.Windows.Forms.MouseEventHandler(this.grdData_MouseDown);
            //
            // ctxLoc
            //
            this.ctxLoc.MenuItems.AddRange(
                new System.Windows.Forms.MenuItem[]
                    {
                        this.mnuRemove
                    });
            this.ctxLoc.RightToLeft = ((System.Windows.Forms.RightToLeft)
                                       (resources.GetObject("ctxLoc.RightToLeft")));
            //
            // mnuRemove
            //
            this.mnuRemove.Enabled = ((bool) (resources.GetObject("mnuRemove.Enabled")));
            this.mnuRemove.Index = 0;
            this.mnuRemove.Shortcut =
                ((System.Windows.Forms.Shortcut) (resources.GetObject("mnuRemove.Shortcut")));
            this.mnuRemove.ShowShortcut =
                ((bool) (resources.GetObject("mnuRemove.ShowShortcut")));
            this.mnuRemove.Text = resources.GetString("mnuRemove.Text");
            this.mnuRemove.Visible = ((bool) (resources.GetObject("mnuRemove.Visible")));
            this.mnuRemove.Click += new System.EventHandler(this.mnuRemove_Click);
            //
            // imgLocIcons
            //
            this.imgLocIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imgLocIcons.ImageSize =
                ((System.Drawing.Size) (resources.GetObject("imgLocIcons.ImageSize")));
            this.imgLocIcons.ImageStream =
                ((System.Windows.Forms.ImageListStreamer)
                 (resources.GetObject("imgLocIcons.ImageStream")));
            this.imgLocIcons.TransparentColor = System.Drawing.Color.Transparent;
            //
            // SampleGridControl
            //
            this.AccessibleDescription =
                resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AllowDrop = true;
            this.AutoScroll = ((bool) (resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)
                                     (resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)
                                      (resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage =
                ((System.Drawing.Image) (resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.grdData);
            this.Enabled = ((bool) (resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font) (resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)
                            (resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point) (resources.GetObject("$this.Location")));
            this.Name = "SampleGridControl";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)
                                (resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size) (resources.GetObject("$this.Size")));
            this.DragEnter +=
                new System.Windows.Forms.DragEventHandler(this.SamRange_DragEnter);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.SamRange_DragDrop);
            ((System.ComponentModel.ISupportInitialize) (this.grdData)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion private void InitializeComponent()

        #region private void CreateNewCalendar(DataGridCellButtonClickEventArgs e)
        /// <summary>
        /// Opens at most one calendar per date column and item name. If a matching form is already
        /// open, it is brought to the front instead of a new one being created.
        /// </summary>
        private void CreateNewCalendar(DataGridCellButtonClickEventArgs e)
        {
            frmCalendar cal = null;
            bool bolFound = false;
            try
            {
                // A row outside the list, such as -1 from a click that hit no row, is ignored
                // without an error.
                if (e.RowIndex < 0 || e.RowIndex >= mlstLocs.Count) return;
                BasePWObject pwObject = mlstLocs[e.RowIndex];

                foreach (frmCalendar cals in mlstCals)
                {
                    // Forms are matched by item name rather than by object, so two rows whose
                    // items share a name share their calendars.
                    if (cals.ColIndex == e.ColIndex && cals.Item.Name == pwObject.Name)
                    {
                        bolFound = true;
                        cal = cals;

                        break;
                    }
                }

                if (bolFound)
                {
                    cal.BringToFront();
                }
                else
                {
                    Rectangle rec = this.grdData.GetCellBounds(e.RowIndex, e.ColIndex);
                    // Places the form just below the cell. For example, a cell at Y=24 with a
                    // height of 24 gives a top of 48 in grid coordinates.
                    rec.Y += rec.Height;

                    string lstrTitle = pwObject.Name;

                    // Only names longer than 20 characters are cut. A 25-character name becomes
                    // its first 20 characters plus "...", and the date label is appended after
                    // that.
                    if (lstrTitle.Length > 20) lstrTitle = lstrTitle.Substring(0, 20) + "...";

                    string lstrProperty;

                    if (e.ColIndex == 1)
                    {
                        lstrTitle += " - " + resourceManager.GetString("srStartDate");
                        lstrProperty = "SelectedDataStart";
                    }
                    else
                    {
                        lstrTitle += " - " + resourceManager.GetString("srEndDate");
                        lstrProperty = "SelectedDataEnd";
                    }

                    cal = new frmCalendar(lstrTitle, pwObject, lstrProperty);

                    // The start calendar is right-aligned with the cell. For a cell at X=130 that
                    // is 130 wide and a form 200 wide, X becomes 60, so the form extends to the
                    // left.
                    if (e.ColIndex == 1) rec.X = rec.X + rec.Width - cal.Width;
                    // Converted to screen coordinates because the form's Left and Top are set in
                    // screen terms, not relative to the grid.
                    rec = this.grdData.RectangleToScreen(rec);

                    cal.ColIndex = e.ColIndex;
                    cal.Controller = this;
                    cal.Left = rec.Left;
                    cal.Top = rec.Top;

                    // Added to the list before Show, and AddCal closes any open calendars that
                    // belong to other items.
                    AddCal(cal);

                    cal.Show();
                }
            }
            catch (Exception err)
            {
                throw new SampleGridControlException("CreateNewCalendar error", err);
            }
        }
        #endregion private void CreateNewCalendar(DataGridCellButtonClickEventArgs e)

        #region private void AddCal(frmCalendar afrmCal)
        /// <summary>
        /// Walks the list from the end, so each RemoveAt leaves the entries not yet visited at
        /// their indexes. Example: with [A-start, B-end] open, adding A-end closes B-end and leaves
        /// [A-start, A-end]. If the form is already in the list, the scan stops there and the form
        /// is not added a second time.
        /// </summary>
        private void AddCal(frmCalendar afrmCal)
        {
            try
            {
                bool Add = true;

                for (int i = mlstCals.Count - 1; i >= 0; i--)
                {
                    frmCalendar cal = (frmCalendar) mlstCals[i];
                    if (cal == afrmCal)
                    {
                        Add = false;
                        break;
                    }

                    if (cal.Item.Name != afrmCal.Item.Name)
                    {
                        mlstCals.RemoveAt(i);
                        cal.Close();
                    }
                }

                if (Add) mlstCals.Add(afrmCal);
            }
            catch (Exception err)
            {
                throw new SampleGridControlException("AddCal error", err);
            }
        }
        #endregion private void AddCal(frmCalendar afrmCal)

        #region private void RemoveCalItemClose(BasePWObject aobjItem)
        /// <summary>
        /// Closes every open calendar whose item has the same name as the given one.
        /// mnuRemove_Click calls this before the item's row is removed.
        /// </summary>
        private void RemoveCalItemClose(BasePWObject aobjItem)
        {
            try
            {
                for (int i = mlstCals.Count - 1; i >= 0; i--)
                {
                    frmCalendar cal = (frmCalendar) mlstCals[i];
                    if (cal.Item.Name == aobjItem.Name)
                    {
                        mlstCals.RemoveAt(i);
                        cal.Close();
                    }
                }
            }
            catch (Exception err)
            {
                throw new SampleGridControlException("RemoveCalItemsClose error", err);
            }
        }
        #endregion private void RemoveCalItemClose(BasePWObject aobjItem)

        #region public void AddItem(BasePWObject a_objPWObject)
        public void Clear()
        {
            // Under Mono, unbinding keeps the grid's selection and its list's position, so both
            // are reset while the rows are there. No row is -1, so none stays selected.
            SelectOnly(-1);
            if (mlstLocs.Count > 0) grdData.BindingContext[mlstLocs].Position = 0;

            // Clear the data binding
            grdData.SetDataBinding(null, "");

            // The count is captured before the list is cleared, so receivers learn how many rows
            // there were.
            SampleGridControlListCountChangeEventArgs args =
                new SampleGridControlListCountChangeEventArgs(mlstLocs.Count);
            mlstLocs.Clear();

            // Triggers the change event for anyone interested
            if (ListCountChanged != null) ListCountChanged(this, args);
        }

        /// <summary>
        /// Equivalent to passing false: the object's data is validated normally and the grid is
        /// rebound if the add succeeds.
        /// </summary>
        public void AddItem(BasePWObject a_objPWObject)
        {
            AddItem(a_objPWObject, false);
        }

        public void AddItem(BasePWObject a_objPWObject,
                            bool           a_blnSyvaVia)
        {
            // Create and save current Cursor to a temporary Cursor
            Cursor curCursor = Cursor.Current;

            // Set the Cursor to the "WaitCursor" Cursor object
            Cursor.Current = Cursors.WaitCursor;

            // Set first because ValidateData and SetPWObjectDates decide what to look for from
            // DataTypes.
            this.DataTypes = a_objPWObject.DataObjectType;

            // A false result means no usable data was found. In most such cases SetPWObjectDates
            // has already shown a message box.
            bool sbolNoData = !this.SetPWObjectDates(a_objPWObject, a_blnSyvaVia);

            if (this.OnAddingSampleRangeItem != null)
            {
                AddingSampleRangeItemEventArgs objEventArgs
                    = new AddingSampleRangeItemEventArgs(a_objPWObject);

                this.OnAddingSampleRangeItem(this, objEventArgs);

                sbolNoData = objEventArgs.Cancel;
            }

            if (a_objPWObject != null && sbolNoData == false)
            {
                // The count is taken before the add, so with two rows the event reports 2.
                SampleGridControlListCountChangeEventArgs args =
                    new SampleGridControlListCountChangeEventArgs(mlstLocs.Count);
                mlstLocs.Add(a_objPWObject);

                //col is width of name plus gap on left required for icon, 
                //but can't be less than current
                Graphics g = grdData.CreateGraphics();
                // Example: a current width of 130, a name measuring 150.4 pixels and an icon 16
                // wide give (int)166.4 = 166, which is larger than 130 and becomes the new width.
                grdCol1.Width = Math.Max(grdCol1.Width,
                                         (int)
                                         (g.MeasureString(
                                                     a_objPWObject.FullName,
                                                     grdData.Font).Width +
                                          grdCol1.IconWidth));
                g.Dispose();

                // When the flag is true the grid is not rebound here. Showing the new rows is left
                // to a later call to ShowSourceChange.
                if (!a_blnSyvaVia)
                {
                    ShowSourceChange();
                }

                // Triggers the change event for anyone interested
                if (ListCountChanged != null) ListCountChanged(this, args);
            }

            // Restore previous Cursor
            Cursor.Current = curCursor;
        }
        #endregion public void AddItem(BasePWObject a_objPWObject)

        #region public void StartEndSort()
        /// <summary>
        /// Swaps the start and end of every item whose start is later than its end. For example,
        /// start 10:00 and end 09:00 become start 09:00 and end 10:00. The grid is rebound only if
        /// at least one pair was swapped.
        /// </summary>
        public void StartEndSort()
        {
            try
            {
                // Check if and dates are reversed
                // e.g. start > end
                bool chksource = false;
                foreach (BasePWObject b in mlstLocs)
                {
                    if (b.SelectedDataStart.CompareTo(b.SelectedDataEnd) > 0)
                    {
                        DateTime t = b.SelectedDataStart;
                        b.SelectedDataStart = b.SelectedDataEnd;
                        b.SelectedDataEnd = t;
                        chksource = true;
                    }
                }

                if (chksource) ShowSourceChange();
            }
            catch (Exception err)
            {
                throw new SampleGridControlException("StartEndSort exception", err);
            }
        }
        #endregion public void StartEndSort()

        #region public void ShowSourceChange()
        /// <summary>
        /// Rebinding makes the grid read the list afresh. An empty list is left unbound;
        /// grdData_Leave handles that state.
        /// </summary>
        public void ShowSourceChange()
        {
            grdData.SetDataBinding(null, ""); //clear it
            if (mlstLocs.Count > 0)
            {
                grdData.SetDataBinding(mlstLocs, "");
            }
        }
        #endregion public void ShowSourceChange()

        /// <summary>
        /// Compares the type's full name, as given by Type.ToString, with the text of the criteria.
        /// The parameters and return type match System.Reflection.TypeFilter.
        /// </summary>
        public static bool PlugBIFilter(Type   typObject,
                                        object objCriteria)
        {
            return typObject.ToString() == objCriteria.ToString();
        }

        #region private void HandleCellButtonClick(object sender, DataGridCellButtonClickEventArgs e)
        /// <summary>
        /// Both date columns send their button clicks here.
        /// </summary>
        private void HandleCellButtonClick(object sender, DataGridCellButtonClickEventArgs e)
        {
            CreateNewCalendar(e);
        }
        #endregion private void HandleCellButtonClick(object sender, DataGridCellButtonClickEventArgs e)

        #region public void DeRegister(frmCalendar afrmCal)
        /// <summary>
        /// Taking a form out of the list does not close it. The dates are sorted afterwards because
        /// an edit may have put an item's start after its end.
        /// </summary>
        public void DeRegister(frmCalendar afrmCal)
        {
            mlstCals.Remove(afrmCal);
            StartEndSort();
        }
        #endregion public void DeRegister(frmCalendar afrmCal)

        #region public bool DateColumns

        public bool DateColumns {
            get { return mbolDates; }
            set
            {
                // The change check keeps the mouse handlers balanced. SetupStyle subscribes each
                // of them once, false unsubscribes them, and true subscribes them again, so none
                // is ever attached twice. The CellButtonClicked subscriptions are never touched
                // here.
                if (mbolDates != value)
                {
                    mbolDates = value;

                    if (mbolDates)
                    {
                        this.grdStyle.GridColumnStyles.Clear();
                        this.grdStyle.GridColumnStyles.AddRange(
                            new DataGridColumnStyle[3]
                                {
                                    grdCol1,
                                    grdCol2,
                                    grdCol3
                                });

                        // Events that are normally handled by the grid control must also now be
                        // forwarded to the new columns
                        this.grdData.MouseDown +=
                            new MouseEventHandler(grdCol2.HandleMouseDown);
                        this.grdData.MouseUp += new MouseEventHandler(grdCol2.HandleMouseUp);
                        this.grdData.MouseDown +=
                            new MouseEventHandler(grdCol3.HandleMouseDown);
                        this.grdData.MouseUp += new MouseEventHandler(grdCol3.HandleMouseUp);
                    }
                    else
                    {
                        this.grdStyle.GridColumnStyles.Clear();
                        this.grdStyle.GridColumnStyles.AddRange(
                            new DataGridColumnStyle[1]
                                {
                                    grdCol1
                                });

                        // The date columns are gone, so stop forwarding the grid's events to them
                        this.grdData.MouseDown -=
                            new MouseEventHandler(grdCol2.HandleMouseDown);
                        this.grdData.MouseUp -= new MouseEventHandler(grdCol2.HandleMouseUp);
                        this.grdData.MouseDown -=
                            new MouseEventHandler(grdCol3.HandleMouseDown);
                        this.grdData.MouseUp -= new MouseEventHandler(grdCol3.HandleMouseUp);
                    }
                }
            }
        }
        #endregion public bool DateColumns

        /// <summary>
        /// Only ever turns row headers on; nothing in the control turns them off again.
        /// </summary>
        public void SetRowHeaderVisible()
        {
            grdStyle.RowHeadersVisible = true;
            grdStyle.RowHeaderWidth = 20;
        }

        #region Setup Column styles
        /// <summary>
        /// Builds one table style holding the three columns. DataGrid applies a table style only to
        /// a list whose name matches its MappingName, "SampleList" here.
        /// </summary>
        private void SetupStyle()
        {
            grdStyle = new DataGridTableStyle();
            // The icon column asks MyGetImageIndexForRow which image from imgLocIcons to draw for
            // each row.
            grdCol1 = new DataGridIconTextColumn(imgLocIcons,
                                                 new delegateGetIconIndexForRow(
                                                     this.MyGetImageIndexForRow));
            grdCol2 = new DataGridTextButtonColumn(1);
            grdCol3 = new DataGridTextButtonColumn(2);
            ((System.ComponentModel.ISupportInitialize) (this.grdData)).BeginInit();
            this.SuspendLayout();
            //
            // grdData
            //
            this.grdData.DataMember = "";
            this.grdData.HeaderBackColor =
                Color.FromKnownColor(KnownColor.ActiveCaption);
            this.grdData.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.grdData.GridLineColor = System.Drawing.Color.Black;
            this.grdData.Location = new System.Drawing.Point(0, 0);
            this.grdData.Name = "grdData";
            this.grdData.Size = new System.Drawing.Size(456, 208);
            this.grdData.TabIndex = 0;
            this.grdData.TableStyles.AddRange(
                new System.Windows.Forms.DataGridTableStyle[]
                    {
                        this.grdStyle
                    });
            //
            // grdStyle
            //
            grdStyle.DataGrid = this.grdData;
            grdStyle.HeaderBackColor = System.Drawing.SystemColors.ActiveCaption;
            grdStyle.HeaderForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            grdStyle.MappingName = "SampleList";
            grdStyle.AlternatingBackColor = System.Drawing.Color.GhostWhite;
            grdStyle.PreferredRowHeight = 24;
            grdStyle.GridColumnStyles.AddRange(
                new DataGridColumnStyle[3]
                    {
                        grdCol1,
                        grdCol2,
                        grdCol3
                    });
            grdStyle.RowHeadersVisible = false;
            grdStyle.RowHeaderWidth = 0;
            // 
            // col1
            // 
            grdCol1.Format = "";
            grdCol1.FormatInfo = null;
            grdCol1.HeaderText = resourceManager.GetString("srName");
            // The name column shows LongName, is read-only and starts 130 wide before AddItem
            // widens it.
            grdCol1.MappingName = "LongName";
            grdCol1.ReadOnly = true;
            grdCol1.Width = 130;
            grdCol1.Alignment = HorizontalAlignment.Left;
            //
            // grdCol2
            //
            grdCol2.Format = "dd MMM yyyy HH:mm:ss";
            grdCol2.FormatInfo = null;
            grdCol2.HeaderText = resourceManager.GetString("srStart");
            grdCol2.MappingName = "SelectedDataStart";
            grdCol2.Width = 130;
            //
            // grdCol3
            //
            grdCol3.Format = "dd MMM yyyy HH:mm:ss";
            grdCol3.FormatInfo = null;
            grdCol3.HeaderText = resourceManager.GetString("srEnd");
            grdCol3.MappingName = "SelectedDataEnd";
            grdCol3.Width = 130;
            //
            // SampleGridControl
            //
            this.Controls.Add(this.grdData);
            this.Name = "SamRange";
            this.Size = new System.Drawing.Size(456, 208);
            ((System.ComponentModel.ISupportInitialize) (this.grdData)).EndInit();
            this.ResumeLayout(false);

            // This is where forwarding of the grid's mouse events to the date columns starts. The
            // DateColumns setter removes and restores that forwarding.
            grdCol2.CellButtonClicked +=
                new DataGridCellButtonClickEventHandler(HandleCellButtonClick);
            this.grdData.MouseDown += new MouseEventHandler(grdCol2.HandleMouseDown);
            this.grdData.MouseUp += new MouseEventHandler(grdCol2.HandleMouseUp);

            grdCol3.CellButtonClicked +=
                new DataGridCellButtonClickEventHandler(HandleCellButtonClick);
            this.grdData.MouseDown += new MouseEventHandler(grdCol3.HandleMouseDown);
            this.grdData.MouseUp += new MouseEventHandler(grdCol3.HandleMouseUp);
            this.grdData.Leave += new EventHandler(grdData_Leave);

            // Set visual properties
            grdData.GridLineColor = System.Drawing.SystemColors.ControlDark;
            grdData.CaptionForeColor = System.Drawing.SystemColors.Window;
            grdData.BackColor = SystemColors.Window;
            grdData.SelectionForeColor = SystemColors.Window;
            grdData.HeaderBackColor = SystemColors.Window;
            grdData.AlternatingBackColor = SystemColors.Window;
            grdData.CaptionText = "";

            // This ensures the inner text area of the date columns is more sympathetic with the grid
            grdCol1.TextBox.BackColor = SystemColors.Window;
            // The date columns' text boxes take the grid's selection back colour, while the name
            // column's box uses the window colour.
            grdCol2.TextBox.BackColor = grdData.SelectionBackColor;
            grdCol3.TextBox.BackColor = grdData.SelectionBackColor;
        }
        #endregion Setup Column styles

        #region private void SelectOnly(int aintRow)
        /// <summary>
        /// Selects the given row and unselects every other one. Any index outside the list, such as
        /// -1, leaves no row selected.
        /// </summary>
        private void SelectOnly(int aintRow)
        {
            try
            {
                for (int i = 0; i < mlstLocs.Count; i++)
                {
                    if (i == aintRow) grdData.Select(i);
                    else grdData.UnSelect(i);
                }
            }
            catch (Exception err)
            {
                throw new SampleGridControlException("SelectOnly error", err);
            }
        }
        #endregion private void SelectOnly(int aintRow)

        #region private void mnuRemove_Click(object sender, System.EventArgs e)
        private void mnuRemove_Click(object sender, EventArgs e)
        {
            try
            {
                // The selection is read into an array first, because each removal and rebinding
                // below changes which rows the grid reports as selected.
                bool[] arrSelected = new bool[mlstLocs.Count];

                for (int i = mlstLocs.Count - 1; i >= 0; i--)
                {
                    arrSelected[i] = grdData.IsSelected(i);
                }

                // Works from the last row back, so removing a row never shifts the rows still to
                // be checked. Example: with four rows and rows 1 and 3 selected, row 3 goes first
                // and then row 1. ListCountChanged fires twice, reporting 4 and then 3.
                for (int j = mlstLocs.Count - 1; j >= 0; j--)
                {
                    if (arrSelected[j] == false) continue;

                    SampleGridControlListCountChangeEventArgs args =
                        new SampleGridControlListCountChangeEventArgs(mlstLocs.Count);
                    // Moves the current row to the first row before the list changes beneath the
                    // grid.
                    grdData.CurrentRowIndex = 0;
                    // The item's calendars are closed while the item is still in the list.
                    RemoveCalItemClose(mlstLocs[j]);
                    // Under Mono, rebinding keeps the grid's selection, so the row's goes first.
                    grdData.UnSelect(j);

                    // Clear the SampleList
                    grdData.SetDataBinding(null, "");
                    mlstLocs.RemoveAt(j);

                    // and put it back
                    if (mlstLocs.Count > 0) grdData.SetDataBinding(mlstLocs, "");

                    // Triggers the change event for anyone interested
                    if (ListCountChanged != null) ListCountChanged(this, args);
                }
            }
            catch (Exception err)
            {
                throw new SampleGridControlException("Remove_Click error", err);
            }
        }
        #endregion private void mnuRemove_Click(object sender, System.EventArgs e)

        #region public int MyGetImageIndexForRow(int row)
        /// <summary>
        /// Returns an index into imgLocIcons for the row's object type; any type not listed gives
        /// 0. For event blocks the kind is read from the "EventDataType" custom value of a
        /// PWObject, or from the property of a RemotePWObject. Numeric and Alarm give 2; Integer,
        /// Digital and Operation give 6; anything else gives 0. The row must be a valid index into
        /// mlstLocs.
        /// </summary>
        public int MyGetImageIndexForRow(int row)
        {
            int rtnValue = 0;
            BasePWObject pwobject = mlstLocs[row];
            ObjectType dataTypes = pwobject.DataObjectType;
            switch (dataTypes)
            {
                case ObjectType.LoggingFunction:
                    rtnValue = 1;
                    break;
                case ObjectType.Logger:
                    rtnValue = 3;
                    break;
                case ObjectType.Site:
                    rtnValue = 4;
                    break;
                case ObjectType.Sensor:
                    rtnValue = 5;
                    break;
                case ObjectType.EventBlock:
                    {
                        EventDataBlockTypes eventDataBlockType =
                            EventDataBlockTypes.Undefined;

                        if (pwobject is PWObject)
                        {
                            PWObject pwObject = (PWObject) pwobject;

                            if (pwObject.CustomValues.ContainsKey("EventDataType"))
                            {
                                // Unboxing requires the stored value to be an EventDataBlockTypes.
                                // A boxed value of any other type throws InvalidCastException.
                                eventDataBlockType =
                                    (EventDataBlockTypes)
                                    pwObject.CustomValues["EventDataType"];
                            }
                        }
                        else if (pwobject is RemotePWObject)
                        {
                            eventDataBlockType =
                                ((RemotePWObject) pwobject).EventDataBlockType;
                        }
                        switch (eventDataBlockType)
                        {
                            case EventDataBlockTypes.Numeric:
                                rtnValue = 2;
                                break;
                            case EventDataBlockTypes.Alarm:
                                rtnValue = 2;
                                break;
                            case EventDataBlockTypes.Integer:
                            case EventDataBlockTypes.Digital:
                            case EventDataBlockTypes.Operation:
                                rtnValue = 6;
                                break;
                        }
                    }
                    break;
            }

            return rtnValue;
        }

        #endregion public int MyGetImageIndexForRow(int row)

        #region private void SamRange_DragEnter(object sender,
        // System.Windows.Forms.DragEventArgs e)
        private void SamRange_DragEnter(object sender, DragEventArgs e)
        {
            // Only allow drops if they are data or data block objects
            if (e.Data.GetDataPresent(typeof (PWObject)) ||
                e.Data.GetDataPresent(typeof (RemotePWObject)))
            {
                // Copy is the only effect offered. DragDrop then reads the object back as a
                // PWObject or a RemotePWObject.
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                // With the effect set to None, Windows Forms does not raise DragDrop for this
                // data.
                e.Effect = DragDropEffects.None;
            }
        }
        #endregion private void SamRange_DragEnter(object sender,
        // System.Windows.Forms.DragEventArgs e)

        #region Date Range

        #region private bool ValidateData(PWObject aobjPWObject, bool a_blnSyvaVia)
        private bool ValidateData(PWObject aobjPWObject,
                                  bool     a_blnSyvaVia)
        {
            // A group skips the database entirely: its result is simply the flag passed in.
            // Sensors and sites are checked for sites, and a logger passes if it holds logging
            // functions, events or configuration. Any type not named here returns false.
            if (DataTypes == ObjectType.Group)
            {
                return a_blnSyvaVia;
            }

            if (DataTypes == ObjectType.Sensor ||
                DataTypes == ObjectType.Site)
            {
                return DataBase.ContainsSites(aobjPWObject, this.m_objHost);
            }

            if (DataTypes == ObjectType.Logger)
            {
                return (DataBase.ContainsLoggingFunctions(aobjPWObject, this.m_objHost) ||
                        DataBase.ContainsEvents(aobjPWObject, this.m_objHost) ||
                        DataBase.ContainsConfig(aobjPWObject, this.m_objHost));
            }

            if (DataTypes == ObjectType.Configuration)
            {
                return DataBase.ContainsConfig(aobjPWObject, this.m_objHost);
            }

            if (DataTypes == ObjectType.LoggingFunction)
            {
                return DataBase.ContainsLoggingFunctions(aobjPWObject,
                                                         this.m_objHost);
            }

            if (DataTypes == ObjectType.EventBlock)
            {
                return DataBase.ContainsEvents(aobjPWObject,
                                               this.m_objHost);
            }

            return false;
        }
        #endregion private bool ValidateData(PWObject aobjPWObject, bool a_blnSyvaVia)

        private bool SetPWObjectDates(BasePWObject aobjPWObject,
                                      bool                 a_blnSyvaVia)
        {
            // The cast makes the call bind to the PWObject overload, which queries the database,
            // rather than back to this method. A RemotePWObject is accepted for the five listed
            // types without any lookup, and its dates are left unchanged. Any other object returns
            // false without a message.
            if (aobjPWObject is PWObject)
            {
                return this.SetPWObjectDates((PWObject) aobjPWObject,
                                             a_blnSyvaVia);
            }
            else if (aobjPWObject is RemotePWObject)
            {
                // I know it is not the fastest thing, but it is definetely the easiest
                ObjectType enmType = aobjPWObject.DataObjectType;
                if (enmType == ObjectType.EventBlock || enmType == ObjectType.Logger ||
                    enmType == ObjectType.Site || enmType == ObjectType.LoggingFunction ||
                    enmType == ObjectType.Sensor)
                {
                    return true;
                }
            }

            return false;
        }

        #region private bool SetPWObjectDates(PWObject aobjPWObject)
        private bool SetPWObjectDates(PWObject aobjPWObject,
                                      bool     a_blnSyvaVia)
        {
            if (this.ValidateData(aobjPWObject, a_blnSyvaVia))
            {
                DateTime minEDB = new DateTime();
                DateTime maxEDB = new DateTime();
                DateTime minLF = new DateTime();
                DateTime maxLF = new DateTime();
                DateTime min = new DateTime();
                DateTime max = new DateTime();

                bool bEDBFound = DataBase.GetDateRange(aobjPWObject,
                                                       ObjectType.EventBlock,
                                                       ref minEDB,
                                                       ref maxEDB,
                                                       this.m_objHost);
                bool bLFFound = DataBase.GetDateRange(aobjPWObject,
                                                      ObjectType.LoggingFunction,
                                                      ref minLF,
                                                      ref maxLF,
                                                      this.m_objHost);

                // When neither kind of data has a range, a logger is still accepted and keeps its
                // current dates. Every other type shows a message and is rejected.
                if (bEDBFound == false && bLFFound == false)
                {
                    if (aobjPWObject.DataObjectType == ObjectType.Logger)
                    {
                        return true;
                    }

                    MessageBox.Show(resourceManager.GetString("srNodatafoundinrange")
                                      + " (" + aobjPWObject.Name + ")",
                                    "PrimeWorks");
                    return false;
                }

                // The two ranges are merged into one covering both. For example, event blocks from
                // 08:00 to 12:00 and logging functions from 07:00 to 11:00 give 07:00 to 12:00. If
                // DataTypes has none of these flags, min and max keep the default DateTime value.
                if ((DataTypes & (ObjectType.EventBlock | ObjectType.LoggingFunction)) != 0 ||
                    (DataTypes & ObjectType.Sensor) == ObjectType.Sensor ||
                    (DataTypes & ObjectType.Site) == ObjectType.Site ||
                    (DataTypes & ObjectType.Logger) == ObjectType.Logger)
                {
                    if (bEDBFound)
                    {
                        min = minEDB;
                        max = maxEDB;

                        if (bLFFound)
                        {
                            if (minLF < min) min = minLF;
                            if (maxLF > max) max = maxLF;
                        }
                    }
                    else if (bLFFound)
                    {
                        min = minLF;
                        max = maxLF;
                    }
                }
                // The selection starts out as the full available range.
                aobjPWObject.SelectedDataStart = aobjPWObject.DataStart = min;
                aobjPWObject.SelectedDataEnd = aobjPWObject.DataEnd = max;
            }
            else
            {
                MessageBox.Show(resourceManager.GetString("srNodatafoundinrange")
                                  + " (" + aobjPWObject.Name + ")",
                                "PrimeWorks");
                return false;
            }

            return true;
        }
        #endregion private bool SetPWObjectDates(PWObject aobjPWObject)

        #endregion Date Range

        #region private void SamRange_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        private void SamRange_DragDrop(object sender, DragEventArgs e)
        {
            // The PWObject format is checked first, so data offering both formats is added as a
            // PWObject.
            if (this.m_objHost != null)
            {
                if (e.Data.GetDataPresent(typeof (PWObject)))
                {
                    AddItem((BasePWObject) e.Data.GetData(typeof (PWObject)));
                }
                else if (e.Data.GetDataPresent(typeof (RemotePWObject)))
                {
                    AddItem((BasePWObject) e.Data.GetData(typeof (RemotePWObject)));
                }
            }
            else
            {
                throw new Exception("Host object must be set");
            }
        }
        #endregion private void SamRange_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)

        #region private void grdData_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        private void grdData_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                DataGrid.HitTestInfo hiLoc = grdData.HitTest(new Point(e.X, e.Y));
                // A press outside any cell, or on a header, clears the context menu, so
                // right-clicking there shows nothing. A left click on a cell leaves the menu as it
                // was.
                if (hiLoc.Column < 0 || hiLoc.Row < 0)
                {
                    grdData.ContextMenu = null;
                    return;
                }

                if (e.Button == MouseButtons.Right)
                {
                    // Deferred until the grid has handled the press itself, which under Mono
                    // resets the selection after raising MouseDown.
                    grdData.BeginInvoke(new MethodInvoker(() => SelectOnly(hiLoc.Row)));
                    grdData.ContextMenu = ctxLoc;
                }
            }
            catch (Exception err)
            {
                throw new SampleGridControlException("grdData_MouseDown error", err);
            }
        }
        #endregion private void grdData_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)

        #region private void grdData_KeyDown(object sender, KeyEventArgs e)
        /// <summary>
        /// Delete removes the selected rows exactly as the Remove menu does. The null arguments are
        /// safe because mnuRemove_Click reads neither of them.
        /// </summary>
        private void grdData_KeyDown(object  sender,
                                     KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.mnuRemove_Click(null,
                                     null);
            }
        }
        #endregion private void grdData_KeyDown(object sender, KeyEventArgs e)

        #region private void grdData_Leave(object sender, EventArgs e)
        /// <summary>
        /// An empty list is left unbound, but right after raising Leave, Mono's DataGrid ends the
        /// edit of its list manager, which only a bound grid has, at a position that must exist.
        /// A new empty list, whose position is none, is bound as the focus goes.
        /// </summary>
        private void grdData_Leave(object sender, EventArgs e)
        {
            // The empty list bound here is a different instance from mlstLocs. Items added
            // afterwards reach the grid only when it is next rebound to mlstLocs.
            if (grdData.DataSource == null) grdData.SetDataBinding(new SampleList(this), "");
        }
        #endregion private void grdData_Leave(object sender, EventArgs e)

        #endregion SampleGridControl Methods

        /// <summary>
        /// Static, so it is ready before the constructor's SetupStyle reads the column headers from
        /// it. It also supplies the calendar titles and the no-data message, taken from the
        /// SamRange.Language resources of this assembly.
        /// </summary>
        private static ResourceManager resourceManager
            = new ResourceManager("SamRange.Language",
                                  Assembly.GetExecutingAssembly());
    }
}
