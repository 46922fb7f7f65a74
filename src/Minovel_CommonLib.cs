// JSON の読み書き (設定の列の並び、言語一覧、HTTP の /get)
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Minovel_CommonLib
{
    /// <summary>JSON のオブジェクト一つ (整数は long)</summary>
    public class JsonConverter
    {
        public Dictionary<string, object> Item { get; private set; } = new Dictionary<string, object>();

        public string Text
        {
            get => JsonConvert.SerializeObject(Item);
            // A JSON null text deserializes to null, so it is replaced by an empty dictionary;
            // nested objects and arrays come back as JObject and JArray.
            set => Item = JsonConvert.DeserializeObject<Dictionary<string, object>>(value) ?? new Dictionary<string, object>();
        }

        public bool ContainsKey(string key) => Item.ContainsKey(key);
    }

    /// <summary>JSON の配列 (要素は JObject)</summary>
    public class JsonListConverter
    {
        public string Text
        {
            get => JsonConvert.SerializeObject(Item);
            // Only stores the text: Item, and so the getter, keep the old list until
            // DivideTransact_Message parses it.
            set => text = value;
        }

        private string text = "[]";

        public List<object> Item { get; private set; } = new List<object>();

        public void DivideTransact_Message()
        {
            // Throws on text that is not a JSON array.
            Item = JArray.Parse(text).Cast<object>().ToList();
        }
    }

    public static class Minovel_Components
    {
        public static long ConvertToUnixTimestamp(DateTime date)
        {
            // Local or unspecified dates use the local offset, and fractions of a second are
            // dropped.
            return new DateTimeOffset(date).ToUnixTimeSeconds();
        }
    }
}
