// Stand-in for the maker's shared collections library (Infragistics.Collections), written for this project from its callers.
using System;
using System.Collections.Generic;

namespace Infragistics.Collections
{
	/// <summary>
	/// A dictionary for caches whose values may be held weakly: an entry whose value was garbage collected is treated as absent
	/// and is dropped. A null value is held as such (an entry with the value null). Thread-safe.
	/// </summary>
	/// <typeparam name="TKey">The type of the keys.</typeparam>
	/// <typeparam name="TValue">The type of the values.</typeparam>
	public class WeakDictionary<TKey, TValue>
	{
		#region Member variables

		private const int MinimumPurgeThreshold = 32;

		private readonly Dictionary<TKey, object> _entries = new Dictionary<TKey, object>();
		private readonly bool _weakValues;
		private int _purgeThreshold = MinimumPurgeThreshold;

		#endregion //Member variables

		#region Constructor

		/// <summary>
		/// Creates an empty dictionary.
		/// </summary>
		/// <param name="weakKeys">Must be false: keys are always held strongly by this stand-in.</param>
		/// <param name="weakValues">True to hold the values weakly, false to hold them strongly.</param>
		public WeakDictionary(bool weakKeys, bool weakValues)
		{
			if (weakKeys)
				throw new NotSupportedException("Weak keys are not supported; the keys are held strongly.");

			this._weakValues = weakValues;
		}

		#endregion //Constructor

		#region Properties

		#region Indexer

		/// <summary>
		/// Gets or sets the value for the key. Getting a key that is absent (or whose value was collected) throws a <see cref="KeyNotFoundException"/>.
		/// </summary>
		/// <param name="key">The key.</param>
		public TValue this[TKey key]
		{
			get
			{
				TValue value;
				if (!this.TryGetValue(key, out value))
					throw new KeyNotFoundException();

				return value;
			}
			set
			{
				this.Add(key, value);
			}
		}

		#endregion //Indexer

		#region Keys

		/// <summary>
		/// Returns a snapshot of the keys whose values are still alive.
		/// </summary>
		public ICollection<TKey> Keys
		{
			get
			{
				lock (this._entries)
				{
					this.Purge();
					return new List<TKey>(this._entries.Keys);
				}
			}
		}

		#endregion //Keys

		#endregion //Properties

		#region Methods

		#region Add

		/// <summary>
		/// Stores the value for the key, replacing any value the key had.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value, may be null.</param>
		public void Add(TKey key, TValue value)
		{
			CoreUtilities.ValidateNotNull(key, "key");

			object stored = value;
			if (this._weakValues && stored != null)
				stored = new WeakReference(stored);

			lock (this._entries)
			{
				this._entries[key] = stored;

				if (this._entries.Count >= this._purgeThreshold)
				{
					this.Purge();
					this._purgeThreshold = Math.Max(MinimumPurgeThreshold, this._entries.Count * 2);
				}
			}
		}

		#endregion //Add

		#region Remove

		/// <summary>
		/// Removes the entry of the key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>True if the key had a live value.</returns>
		public bool Remove(TKey key)
		{
			CoreUtilities.ValidateNotNull(key, "key");

			lock (this._entries)
			{
				object stored;
				TValue value;
				if (!this._entries.TryGetValue(key, out stored))
					return false;

				this._entries.Remove(key);
				return this.TryGetLiveValue(stored, out value);
			}
		}

		#endregion //Remove

		#region TryGetValue

		/// <summary>
		/// Gets the value for the key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">Receives the value, or the default value when the key is absent or its value was collected.</param>
		/// <returns>True if the key has a live value.</returns>
		public bool TryGetValue(TKey key, out TValue value)
		{
			CoreUtilities.ValidateNotNull(key, "key");

			lock (this._entries)
			{
				object stored;
				if (this._entries.TryGetValue(key, out stored))
				{
					if (this.TryGetLiveValue(stored, out value))
						return true;

					this._entries.Remove(key);
				}
			}

			value = default(TValue);
			return false;
		}

		#endregion //TryGetValue

		#region Purge

		// Drops the entries whose values were collected. Called under the lock.
		private void Purge()
		{
			if (!this._weakValues)
				return;

			List<TKey> deadKeys = null;
			TValue value;

			foreach (KeyValuePair<TKey, object> entry in this._entries)
			{
				if (!this.TryGetLiveValue(entry.Value, out value))
				{
					if (deadKeys == null)
						deadKeys = new List<TKey>();

					deadKeys.Add(entry.Key);
				}
			}

			if (deadKeys != null)
			{
				foreach (TKey key in deadKeys)
					this._entries.Remove(key);
			}
		}

		#endregion //Purge

		#region TryGetLiveValue

		private bool TryGetLiveValue(object stored, out TValue value)
		{
			if (this._weakValues && stored != null)
			{
				object target = CoreUtilities.GetWeakReferenceTargetSafe((WeakReference)stored);
				if (target == null)
				{
					value = default(TValue);
					return false;
				}

				value = (TValue)target;
				return true;
			}

			value = (TValue)stored;
			return true;
		}

		#endregion //TryGetLiveValue

		#endregion //Methods
	}
}
