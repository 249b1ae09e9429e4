using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using PrimeWorks.CommonData ;

namespace SamRange
{
	#region event
	public delegate void AddingSampleRangeItemHandler(object sender, AddingSampleRangeItemEventArgs e) ;
	public delegate void FormCalDateSelectedEventHandler(object sender, FormCalDateSelectedEventArgs e) ;
	public delegate void DataGridCellButtonClickEventHandler(object sender, DataGridCellButtonClickEventArgs e) ;
	public delegate void SampleGridControlListCountChangeEventHandler(object sender, SampleGridControlListCountChangeEventArgs e) ;
	/// <summary>
	/// Gives the icon index to show for the given grid row.
	/// </summary>
	public delegate int delegateGetIconIndexForRow(int row) ;

	public class AddingSampleRangeItemEventArgs : System.EventArgs
	{
		/// <summary>
		/// Readonly, so handlers can inspect the item but cannot replace it.
		/// </summary>
		public readonly BasePWObject RangeItem ;

		/// <summary>
		/// A handler sets this to true to ask that the item not be added. It starts as false.
		/// </summary>
		public bool Cancel ;

		public AddingSampleRangeItemEventArgs(BasePWObject objRangeItem)  : base()
		{
			this.RangeItem = objRangeItem ;
		}
	}

	public class SampleGridControlListCountChangeEventArgs : System.EventArgs
	{
		/// <summary>
		/// The -1 initializer never survives, because the only constructor always assigns this
		/// field.
		/// </summary>
		public readonly int LastListCount = -1 ;
		public SampleGridControlListCountChangeEventArgs(int iLastListCount) : base()
		{
			this.LastListCount = iLastListCount;
		}
	}

	#endregion

	/// <summary>
	/// SampleGridControl에서 발생한 에러를 포함하는 Exception 클래스
	/// </summary>
	public class SampleGridControlException : System.ApplicationException
	{
		#region.생성
		/// <summary>
		/// SampleGridControlException 개체에 message로 초기화 합니다.
		/// </summary>
		/// <param name="astrMessage">Exception message</param>

		public SampleGridControlException(string astrMessage) : base(astrMessage)
		{
		}


		/// <summary>
		/// SampleGridControlException 개체에 message와 원인이 되는 exception으로 초기화 합니다.
		/// </summary>
		/// <param name="astrMessage">Exception message</param>
		/// <param name="ainnerException">Exception이 발생되게 한 내부 exception</param>
		public SampleGridControlException(string astrMessage, Exception ainnerException) 
			: base(astrMessage, ainnerException)
		{
		}

		#endregion

	}
}
