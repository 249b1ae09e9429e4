/*
 * Keeps a list of BasePWObject items whose date ranges are put in order as they are added. Add
 * swaps any reversed full or selected range and resets a selection that leaves the full range. It
 * then drops any entry with the same runtime type and FullName before appending, so Add never
 * leaves two such entries.
 */
using System;
using System.Collections;
using PrimeWorks.CommonData;

namespace SamRange
{
	/// <summary>
	/// SampleList의 요약 설명입니다.
	/// </summary>
	public class SampleList:CollectionBase
	{
		private SampleGridControl mobjController;

		public SampleList(SampleGridControl aobjSam)
		{
			this.mobjController = aobjSam;
		}

		public PrimeWorks.CommonData.BasePWObject this[int index]
		{
			get
			{
				return (PrimeWorks.CommonData.BasePWObject) List[index];
			}

			set
			{
				List[index] = value;
			}
		}

		public int Add(PrimeWorks.CommonData.BasePWObject aobjPWObject)
		{
			// A start later than its end is swapped, so a selection from the 5th to the 2nd
			// becomes the 2nd to the 5th.
			if(aobjPWObject.SelectedDataStart.CompareTo(aobjPWObject.SelectedDataEnd) >0)
			{
				System.DateTime ldtmptime = aobjPWObject.SelectedDataStart;
				aobjPWObject.SelectedDataStart = aobjPWObject.SelectedDataEnd;
				aobjPWObject.SelectedDataEnd = ldtmptime;
			}

			if(aobjPWObject.DataStart.CompareTo(aobjPWObject.DataEnd) >0)
			{
				System.DateTime ldtmptime = aobjPWObject.DataStart;
				aobjPWObject.DataStart = aobjPWObject.DataEnd;
				aobjPWObject.DataEnd = ldtmptime;
			}

			// A selection reaching outside the full range is set back to the full range.
			if(aobjPWObject.DataStart.CompareTo(aobjPWObject.SelectedDataStart) >0 || aobjPWObject.DataEnd.CompareTo(aobjPWObject.SelectedDataEnd) <0)
			{
				aobjPWObject.SelectedDataStart = aobjPWObject.DataStart;
				aobjPWObject.SelectedDataEnd = aobjPWObject.DataEnd;
			}

			// Removing the match first means re-adding an item replaces it and moves it to the end
			// instead of duplicating it.
			this.DeleteIfExists(aobjPWObject);

			return List.Add(aobjPWObject);
		}

		private void DeleteIfExists(PrimeWorks.CommonData.BasePWObject aobjPWObject)
		{
			if(this.Contains(aobjPWObject))
			{
				this.Remove(aobjPWObject);
			}
		}

		/// <summary>
		/// Unlike Add, this does no swapping, resetting or duplicate removal.
		/// </summary>
		public void Insert(int index, PrimeWorks.CommonData.BasePWObject aobjPWObject)
		{
			List.Insert(index, aobjPWObject);
		}

		public void Remove(PrimeWorks.CommonData.BasePWObject aobjPWObject)
		{
			// Matches as Contains does, on type and FullName, and removes just the first match.
			for(int i=0;i<List.Count;++i)
			{
				if(aobjPWObject.GetType() == List[i].GetType() && (List[i] as BasePWObject).FullName == aobjPWObject.FullName)
				{
					List.RemoveAt(i) ;
					break ;
				}
			}
		}

		/// <summary>
		/// A different object with the same type and FullName counts as present.
		/// </summary>
		public bool Contains(PrimeWorks.CommonData.BasePWObject aobjPWObject)
		{
			bool lbln = false;

			foreach(PrimeWorks.CommonData.BasePWObject lpwItem in List)
			{
				if(aobjPWObject.GetType() == lpwItem.GetType() && lpwItem.FullName == aobjPWObject.FullName)
				{
					lbln = true;
					break;
				}
			}
			return lbln;
		}
	}
}
