// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// Helpers of the document model.
	/// </summary>
	public static class Utilities
	{
		#region Methods

		/// <summary>
		/// Merges up to three settings objects, later ones taking priority. Lazy: when only one is non-null it is returned itself;
		/// otherwise a new object is made. Returns null when all are null.
		/// </summary>
		public static T MergeThreeLazy<T>(T first, T second, T third) where T : class
		{
			T result = null;
			int count = 0;

			foreach (T item in new T[] { first, second, third })
			{
				if (item == null)
					continue;

				count++;

				if (count == 1)
				{
					result = item;
					continue;
				}

				if (count == 2)
					result = CloneSettings(result);

				if (result is CharacterSettings)
					(result as CharacterSettings).MergeFrom(item as CharacterSettings);
				else if (result is ParagraphSettings)
					(result as ParagraphSettings).MergeFrom(item as ParagraphSettings);
				else
					result = item;
			}

			return result;
		}

		private static T CloneSettings<T>(T settings) where T : class
		{
			if (settings is CharacterSettings)
				return (settings as CharacterSettings).Clone() as T;

			if (settings is ParagraphSettings)
				return (settings as ParagraphSettings).Clone() as T;

			return settings;
		}

		#endregion //Methods
	}
}
