/*
 * Represents one selectable filter value in a shared collection, where a null filter stands for
 * "all" and an empty one for empty values. Each user selection change joins the selected items'
 * display names with commas and passes the result to the supplied callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABBInternal.GUISupport;
using ABB.Robotics.RobotStudio.Environment;

namespace RobotStudio.FleetManagement.Addin.Jobs
{
	public class FilterViewModel : ViewModelBase
	{
		private IEnumerable<FilterViewModel> _parentColl;
		private Action<string> _setFilterAction;
		private bool _selected;
		public FilterViewModel(IEnumerable<FilterViewModel> parentColl, Action<string> setFilterAction, string filter)
		{
			_parentColl = parentColl;
			_setFilterAction = setFilterAction;
			Filter = filter;
		}

		public string Filter { get; private set; }

		public string Name
		{
			get
			{
				if (Filter == null)
				{
					return Resource.FilterAll;
				}
				else if (Filter == "")
				{
					return Resource.FilterEmpty;
				}
				else
				{
					return Filter;
				}
			}
		}

		/// <summary>
		/// Changes the state and notifies without cascading or invoking the callback; the setter
		/// uses it on sibling items.
		/// </summary>
		public void SetSelected(bool sel)
		{
			_selected = sel;
			Notify("IsSelected");
		}

		public bool IsSelected
		{
			get
			{
				return _selected;
			}
			set
			{
				if (_selected != value)
				{
					_selected = value;
					// Selecting "all" clears every other item. Trying to clear "all" leaves it
					// selected, though the callback and notification still run.
					if (Filter == null)
					{
						if (_selected)
						{
							foreach (var f in _parentColl.Where(f => f != this))
							{
								f.SetSelected(false);
							}
						}
						else
						{
							// Don't allow unselect the possible null filter
							_selected = true;
						}
					}
					else
					{
						// If there are non-null filters selected, remove the possible null filter
						_parentColl.Single(f => f.Filter == null).SetSelected(false);
					}

					// Joins display names, so selecting values A and B gives "A,B". An empty-value
					// item contributes its resource label rather than an empty string.
					var filter = string.Join(",", _parentColl.Where(f => f.IsSelected).Select(f => f.Name));
					_setFilterAction.Invoke(filter);
					Notify("IsSelected");
				}
			}
		}
	}
}
