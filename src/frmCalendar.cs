/*
 * Runs a small always-on-top window that edits one DateTime property of a BasePWObject, found by
 * name through reflection. The calendar replaces the date part and keeps the time; the time picker
 * replaces the time part and keeps the date. Either change writes the value back and calls the
 * controller's ShowSourceChange, but only after Controller has been assigned. Two date clicks
 * within 300 ms, inside the item's DataStart to DataEnd range, close the form. Closing deregisters
 * the form from the controller.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using PrimeWorks.CommonData;
using System.Reflection;

namespace SamRange
{
	public class frmCalendar : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private SampleGridControl mobjController = null;
		private int mintCol;
		private PrimeWorks.CommonData.BasePWObject mobjItem = null;
		private string mstrMember;
        private System.Windows.Forms.DateTimePicker dtpSel;
        private GroupBox grpCal;
        private MonthCalendar calSel;
        /// <summary>
        /// Property named by mstrMember on the item's runtime type. It is null if no such public
        /// property exists, and the ItemData accessors then fail.
        /// </summary>
        private System.Reflection.PropertyInfo mobjProp = null;
        /// <summary>
        /// Set after the first valid date click, so the first click can never close the form.
        /// </summary>
        private bool mbolHaveLast = false;
        private System.DateTime mdtmLast = new DateTime(1, 1, 1);

		public frmCalendar(string astrTitle, BasePWObject objPWObject, string astrMember)
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
            // Controller is still null here, so change events raised by setting the calendar and
            // picker do not write back to the item.
            try
            {
                this.mobjItem = objPWObject;
                this.mstrMember = astrMember;
                this.mobjProp = this.mobjItem.GetType().GetProperty(this.mstrMember);
                // Values earlier than the calendar's MinDate are shown as MinDate, but the item
                // keeps its original value.
                if (ItemData < calSel.MinDate)
                {
                    calSel.SelectionStart = calSel.MinDate;
                    calSel.SelectionEnd = calSel.MinDate;
                    dtpSel.Value = calSel.MinDate;
                }
                else
                {
                    calSel.SelectionStart = ItemData;
                    calSel.SelectionEnd = ItemData;
                    dtpSel.Value = ItemData;
                }
                this.Text = astrTitle;
                // The group caption shows the item's data range, which also bounds the dates that
                // count as double-click targets.
                this.grpCal.Text = string.Format("  {0}  -  {1}", this.mobjItem.DataStart.ToString("dd MMM yyyy"), this.mobjItem.DataEnd.ToString("dd MMM yyyy"));
            }
            catch (Exception ex)
            {
                throw new FormCalendarException("Ctor error", ex);
            }

		}

		public int ColIndex
		{
			get
			{
				return this.mintCol;
			}
			set
			{
				this.mintCol = value;
			}
		}


		public SampleGridControl Controller
		{
			get
			{
				return this.mobjController;
			}
			set
			{
				this.mobjController = value;
			}
		}

		public PrimeWorks.CommonData.BasePWObject Item
		{
			get
			{
				return this.mobjItem;
			}
		}

		public string DataMember
		{
			get
			{
				return this.mstrMember;
			}
		}

        private System.DateTime ItemData
        {
            get
            {
                try
                {
                    // The cast fails unless the property holds a DateTime; the error is wrapped in
                    // FormCalendarException.
                    return (System.DateTime)this.mobjProp.GetValue(this.mobjItem, null);
                }
                catch (Exception ex)
                {
                    throw new FormCalendarException("ItemData: get", ex);
                }
            }
            set
            {
                try
                {
                    this.mobjProp.SetValue(this.mobjItem, value, null);
                }
                catch (Exception ex)
                {
                    throw new FormCalendarException("ItemData: set", ex);
                }
            }
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.grpCal = new System.Windows.Forms.GroupBox();
            this.calSel = new System.Windows.Forms.MonthCalendar();
            this.dtpSel = new System.Windows.Forms.DateTimePicker();
            this.grpCal.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpCal
            // 
            this.grpCal.Controls.Add(this.calSel);
            this.grpCal.Controls.Add(this.dtpSel);
            this.grpCal.Dock = DockStyle.Fill;
            this.grpCal.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.grpCal.Location = new System.Drawing.Point(0, 0);
            this.grpCal.Name = "grpCal";
            this.grpCal.Size = new System.Drawing.Size(260, 208);
            this.grpCal.TabIndex = 5;
            this.grpCal.TabStop = false;
            // 
            // calSel
            // 
            this.calSel.Location = new System.Drawing.Point(8, 16);
            this.calSel.MaxSelectionCount = 1;
            this.calSel.Name = "calSel";
            this.calSel.TabIndex = 7;
            this.calSel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.calSel_MouseDown);
            this.calSel.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.calSel_DateChanged);
            // 
            // dtpSel
            // 
            this.dtpSel.CustomFormat = "HH:mm:ss";
            this.dtpSel.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpSel.Location = new System.Drawing.Point(8, 179);
            this.dtpSel.Name = "dtpSel";
            this.dtpSel.ShowUpDown = true;
            this.dtpSel.Size = new System.Drawing.Size(80, 20);
            this.dtpSel.TabIndex = 5;
            this.dtpSel.ValueChanged += new System.EventHandler(this.dtpSel_ValueChanged);
            // 
            // frmCalendar
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(260, 208);
            this.Controls.Add(this.grpCal);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Location = new System.Drawing.Point(4, 8);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCalendar";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmCalendar_Closing);
            this.grpCal.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		private void calSel_DateChanged(object sender, DateRangeEventArgs e)
		{
			if(this.mobjController != null)
			{
				// Keeps the current hour, minute and second. If the item holds 14:30:05, picking
				// another day gives that day at 14:30:05.
				DateTime dtmVal = new DateTime(e.Start.Year, e.Start.Month, e.Start.Day, this.ItemData.Hour, this.ItemData.Minute, this.ItemData.Second);
				this.ItemData = dtmVal;
				this.mobjController.ShowSourceChange();
			}
		}

		private void frmCalendar_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(this.mobjController != null)
			{
				this.mobjController.DeRegister(this);
			}
		}

        private void calSel_MouseDown(object sender, MouseEventArgs e)
        {
            MonthCalendar.HitTestInfo hti = this.calSel.HitTest(e.X, e.Y);
            // Only clicks on a day cell count, so navigation arrows and headers never close the
            // form.
            if (hti.HitArea == System.Windows.Forms.MonthCalendar.HitArea.Date)
            {
                // The lower bound uses DataStart's date, so a day that starts before DataStart's
                // time of day still counts.
                if (hti.Time.CompareTo(this.mobjItem.DataStart.Date) >= 0)
                {
                    if (hti.Time.CompareTo(this.mobjItem.DataEnd) <= 0)
                    {
                        System.DateTime thisTime = System.DateTime.Now;
                        if (this.mbolHaveLast)
                        {
                            TimeSpan ts = thisTime.Subtract(mdtmLast);
                            double imsec = ts.TotalMilliseconds;
                            // Requiring a gap above 0 ignores clicks with the same or an earlier
                            // timestamp. Clicks 250 ms apart close the form; clicks 400 ms apart
                            // only restart the timing.
                            if (imsec > 0 && imsec <= 300)
                            {
                                this.Close();
                            }
                        }
                        // Updated even after Close, so every valid click becomes the reference for
                        // the next one.
                        this.mdtmLast = thisTime;
                        this.mbolHaveLast = true;
                    }
                }
            }
        }

        private void dtpSel_ValueChanged(object sender, EventArgs e)
        {
            if (this.mobjController != null)
            {
                DateTime TimeVal = this.dtpSel.Value;
                // If the item holds 09:00:00 on some day and the picker shows 17:45:30, the item
                // becomes 17:45:30 on that same day.
                DateTime dtmVal = new DateTime(this.ItemData.Year, this.ItemData.Month, this.ItemData.Day, TimeVal.Hour, TimeVal.Minute, TimeVal.Second);
                this.ItemData = dtmVal;
                this.mobjController.ShowSourceChange();
            }
        }
	}

    public class FormCalendarException : ApplicationException
    {
        public FormCalendarException(string astrMessage) : base(astrMessage) { }
        public FormCalendarException(string astrMessage, Exception ainnerException) : base(astrMessage, ainnerException) { }
    }
    /// <summary>
    /// Carries a single DateTime; the default set on the field is overwritten by the constructor.
    /// </summary>
    public class FormCalDateSelectedEventArgs : EventArgs
    {
        System.DateTime mdtmDate = new DateTime(1, 1, 1);
        /// <summary>
        /// Remember time and data/time date
        /// </summary>
        /// <param name="adtmDate">Date</param>
        public FormCalDateSelectedEventArgs(System.DateTime adtmDate)
        {
            this.mdtmDate = adtmDate;
        }

        /// <summary>
        /// The date and time sent my ths event
        /// </summary>
        public DateTime Date
        {
            get { return this.mdtmDate; }
        }
    }
}
