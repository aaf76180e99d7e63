// Stand-in for the MiniJSON parser: Json.Deserialize hands on to System.Text.Json; objects become
// Dictionary<string, object>, arrays List<object>, numbers long or double.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			try
			{
				// Null input throws here, while MiniJSON returns null.
				using (JsonDocument doc = JsonDocument.Parse(json)) return Valor(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Valor(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Valor(p.Value);
					return d;
				case JsonValueKind.Array:
					List<object> l = new List<object>();
					foreach (JsonElement x in e.EnumerateArray()) l.Add(Valor(x));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long n;
					return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
