namespace UIWidgetsSamples
{
	using System.Collections.Generic;
	using System.Linq;
	using UIWidgets;
	using UnityEngine;

	/// <summary>
	/// Autocomplete.
	/// </summary>
	public class KeyValueAutocomplete : AutocompleteCustom<KeyValuePair<string, string>, KeyValueListViewItem, KeyValueListView>
	{
		/// <summary>
		/// Determines whether this suggestion begins with the specified value.
		/// </summary>
		/// <param name="value">Value to compare.</param>
		/// <returns>true if value begins with the specified value; otherwise, false.</returns>
		public override bool Startswith(KeyValuePair<string, string> value)
		{
			// Matching runs on "Key;Value". With CaseSensitive off, input "at;a" matches ("AT",
			// "Austria").
			var val = value.Key + ";" + value.Value;
			if (CaseSensitive)
			{
				return val.StartsWith(Input);
			}
			else
			{
				return val.ToLower().StartsWith(Input.ToLower());
			}
		}

		/// <summary>
		/// Determines whether this suggestion contains the specified value.
		/// </summary>
		/// <param name="value">Value to compare.</param>
		/// <returns>true if value contains the specified value; otherwise, false.</returns>
		public override bool Contains(KeyValuePair<string, string> value)
		{
			// Uses the same "Key;Value" text as Startswith, so input can hit the key or the value;
			// "stri" matches ("AT", "Austria").
			var val = value.Key + ";" + value.Value;
			if (CaseSensitive)
			{
				return val.Contains(Input);
			}
			else
			{
				return val.ToLower().Contains(Input.ToLower());
			}
		}

		/// <summary>
		/// Gets the string representation of the specified value.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>String value.</returns>
		protected override string GetStringValue(KeyValuePair<string, string> value)
		{
			// Must build the same "Key;Value" string that both matchers compare against.
			return value.Key + ";" + value.Value;
		}
	}
}
