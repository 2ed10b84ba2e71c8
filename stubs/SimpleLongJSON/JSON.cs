// Stands in for the SimpleLongJSON parser: JSONNode over Newtonsoft.Json's JToken (a missing key gives a node equal to null).
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleLongJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
			return JSONNode.Wrap(JToken.ReadFrom(reader));
		}
	}

	public class JSONNode
	{
		internal JToken token;

		internal static JSONNode Wrap(JToken t) { return t is JArray ? new JSONArray { token = t } : new JSONNode { token = t }; }

		bool IsNull { get { return token == null || token.Type == JTokenType.Null; } }

		/// <summary>
		/// Both indexers here only read, and JSONArray adds no members of its own, so a node cannot
		/// be changed: unlike SimpleJSON's nodes, whose indexers can also set entries and whose
		/// arrays have Add.
		/// </summary>
		public JSONNode this[string aKey] { get { return Wrap(token is JObject ? ((JObject)token)[aKey] : null); } }
		public JSONNode this[int aIndex]
		{
			get { JArray a = token as JArray; return Wrap(a != null && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null); }
		}
		public int Count { get { return token is JContainer ? ((JContainer)token).Count : 0; } }

		public string Value
		{
			get
			{
				if (IsNull) return "";
				JValue v = token as JValue;
				return v != null ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : token.ToString(Formatting.None);
			}
		}

		public int AsInt { get { return (int)AsDouble; } }
		public long AsLong { get { long l; return long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : (long)AsDouble; } }
		public float AsFloat { get { return (float)AsDouble; } }
		public double AsDouble { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; } }
		public bool AsBool { get { bool b; return bool.TryParse(Value, out b) ? b : !string.IsNullOrEmpty(Value); } }
		public JSONArray AsArray { get { return this as JSONArray; } }

		public override string ToString() { return IsNull ? "" : token.ToString(Formatting.None); }

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(b, null)) return ReferenceEquals(a, null) || a.IsNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class JSONArray : JSONNode { }
}
