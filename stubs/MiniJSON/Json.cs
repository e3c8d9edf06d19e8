// MiniJSON's Json class: a small replacement with the two calls the game makes, handing the work to
// System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public static class Json
{
	/// <summary>
	/// A JSON array comes back as a List&lt;object&gt; of its numbers: long, or double where a
	/// number has a fraction.
	/// </summary>
	public static object Deserialize (string json)
	{
		using (JsonDocument document = JsonDocument.Parse (json))
			return ToObject (document.RootElement);
	}

	private static object ToObject (JsonElement element)
	{
		if (element.ValueKind == JsonValueKind.Array) {
			List<object> list = new List<object> ();
			foreach (JsonElement item in element.EnumerateArray ())
				list.Add (ToObject (item));
			return list;
		}
		long number;
		if (element.TryGetInt64 (out number))
			return number;
		return element.GetDouble ();
	}

	public static string Serialize (object obj)
	{
		return JsonSerializer.Serialize (obj);
	}
}
