// Stand-in for the maker's shared collections library (Infragistics.Collections), written for this project from its callers.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Infragistics.Collections
{
	/// <summary>
	/// An <see cref="ObservableCollection{T}"/> that can hold back its change notifications during a batch of changes
	/// (<see cref="BeginUpdate"/> / <see cref="EndUpdate"/>) and then reports them as one reset.
	/// </summary>
	/// <typeparam name="T">The type of the items.</typeparam>
	public class ObservableCollectionExtended<T> : ObservableCollection<T>
	{
		#region Member variables

		private int _updateCount;
		private bool _changedDuringUpdate;

		#endregion //Member variables

		#region Constructor

		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		public ObservableCollectionExtended()
		{
		}

		#endregion //Constructor

		#region Methods

		#region AddRange

		/// <summary>
		/// Adds the items at the end of the collection, raising a single reset notification.
		/// </summary>
		/// <param name="items">The items to add.</param>
		public void AddRange(IEnumerable<T> items)
		{
			CoreUtilities.ValidateNotNull(items, "items");

			this.BeginUpdate();
			try
			{
				foreach (T item in items)
					this.Add(item);
			}
			finally
			{
				this.EndUpdate();
			}
		}

		#endregion //AddRange

		#region BeginUpdate

		/// <summary>
		/// Starts a batch of changes: until the matching <see cref="EndUpdate"/>, no change notifications are raised.
		/// Calls may be nested.
		/// </summary>
		public void BeginUpdate()
		{
			this._updateCount++;
		}

		#endregion //BeginUpdate

		#region EndUpdate

		/// <summary>
		/// Ends a batch of changes started with <see cref="BeginUpdate"/>. When the outermost batch ends and the collection
		/// changed during it, a reset notification (and Count/indexer property notifications) is raised.
		/// </summary>
		public void EndUpdate()
		{
			if (this._updateCount == 0)
				return;

			this._updateCount--;

			if (this._updateCount > 0 || !this._changedDuringUpdate)
				return;

			this._changedDuringUpdate = false;
			this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		#endregion //EndUpdate

		#region OnCollectionChanged

		/// <summary>
		/// Raises the CollectionChanged event, unless a batch of changes is in progress.
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (this._updateCount > 0)
			{
				this._changedDuringUpdate = true;
				return;
			}

			base.OnCollectionChanged(e);
		}

		#endregion //OnCollectionChanged

		#region OnPropertyChanged

		/// <summary>
		/// Raises the PropertyChanged event, unless a batch of changes is in progress.
		/// </summary>
		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this._updateCount > 0)
				return;

			base.OnPropertyChanged(e);
		}

		#endregion //OnPropertyChanged

		#endregion //Methods
	}
}
