// Stand-in for the MiniJSON plug-in (Hashtable/ArrayList variant): JsonDecode, with the parsing done by System.Text.Json, written from the game's callers.
using System;
using System.Collections;
using System.Text.Json;

public class MiniJSON
{
	// a JSON text as objects: object -> Hashtable, array -> ArrayList, number -> double, string -> string, true/false -> bool, null -> null;
	// null when the text is no valid JSON
	public static object JsonDecode(string json)
	{
		if (json == null) return null;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return ToObject(document.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object ToObject(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				{
					Hashtable table = new Hashtable();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						table[property.Name] = ToObject(property.Value);
					}
					return table;
				}
			case JsonValueKind.Array:
				{
					ArrayList list = new ArrayList();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				}
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
