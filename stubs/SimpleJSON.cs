// Stand-in for SimpleJSON: JSON.Parse and JSONNode as the game calls them, handing the work to
// System.Text.Json.
using System.Globalization;
using System.Text.Json.Nodes;

namespace SimpleJSON {
	public static class JSON {
		/// <summary>Throws on text that is not JSON.</summary>
		public static JSONNode Parse(string text) {
			JsonNode node = JsonNode.Parse(text);
			return node == null ? null : new JSONNode(node, null, null);
		}
	}

	public class JSONNode {
		private JsonNode node;
		private JsonObject parent;
		private string key;

		internal JSONNode(JsonNode node, JsonObject parent, string key) {
			this.node = node;
			this.parent = parent;
			this.key = key;
		}

		/// <summary>A missing key gives an empty node; setting AsInt on it adds the key.</summary>
		public JSONNode this[string aKey] {
			get {
				JsonObject obj = node as JsonObject;
				JsonNode child = null;
				if (obj != null) { obj.TryGetPropertyValue(aKey, out child); }
				return new JSONNode(child, obj, aKey);
			}
		}

		public JSONNode this[int aIndex] {
			get {
				JsonArray arr = node as JsonArray;
				return new JSONNode(arr != null && aIndex >= 0 && aIndex < arr.Count ? arr[aIndex] : null, null, null);
			}
		}

		public int Count {
			get {
				if (node is JsonArray) { return ((JsonArray)node).Count; }
				return node is JsonObject ? ((JsonObject)node).Count : 0;
			}
		}

		public float AsFloat {
			get {
				double d;
				return node is JsonValue && double.TryParse(node.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (float)d : 0;
			}
		}

		public int AsInt {
			get { return (int)AsFloat; }
			set {
				node = JsonValue.Create(value);
				parent[key] = node;
			}
		}

		public override string ToString() {
			return node == null ? "" : node.ToJsonString();
		}
	}
}
