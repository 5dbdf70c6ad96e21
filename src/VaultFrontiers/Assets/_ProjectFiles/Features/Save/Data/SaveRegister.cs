/*
 * Holds one save register as a map from numeric key to JSON node. SetValue serializes a value into
 * a node at once, and GetValue deserializes it back into the requested type. Both use the shared
 * Options, which SaveSceneManager also uses for the whole file, so UintID and UlongID are written
 * as bare numbers everywhere. Values is public with a setter, which System.Text.Json uses when
 * registers are read back as part of the file.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using UnityEngine;

// Save package
namespace ElleLia.VF.Save.Data
{
    /// <summary>
    /// One register of the save file: values by key, written and read back as JSON.
    /// </summary>
    public class SaveRegister : ISaveRegisterController, ILoadRegisterController
    {
        /// <summary>
        /// IncludeFields makes public fields of stored values serialize as well as properties.
        /// </summary>
        internal static readonly JsonSerializerOptions Options = new()
        {
            IncludeFields = true,
            Converters = { new UintIDConverter(), new UlongIDConverter() }
        };

        public Dictionary<uint, JsonNode> Values { get; set; } = new();

        public void SetValue<T>(uint p_key, T p_value, bool p_overwrite = false)
        {
            // A key is written once unless p_overwrite is set; SetValue(0, 1f) then SetValue(0,
            // 2f) logs an error and keeps 1.
            if (Values.ContainsKey(p_key) && !p_overwrite)
            {
                Debug.LogError($"Save register: key {p_key} is already written");
                return;
            }

            Values[p_key] = JsonSerializer.SerializeToNode(p_value, Options);
        }

        public T GetValue<T>(uint p_key, bool p_required = false)
        {
            // The node is converted on every read, so T must match what was written; a missing key
            // gives default(T) and logs only when p_required is true.
            if (Values.TryGetValue(p_key, out JsonNode value)) return value.Deserialize<T>(Options);

            if (p_required) Debug.LogError($"Save register: key {p_key} is missing");
            return default;
        }

        private class UintIDConverter : JsonConverter<UintID>
        {
            public override UintID Read(ref Utf8JsonReader p_reader, Type p_type, JsonSerializerOptions p_options) => new(p_reader.GetUInt32());
            public override void Write(Utf8JsonWriter p_writer, UintID p_value, JsonSerializerOptions p_options) => p_writer.WriteNumberValue(p_value.Value);

            /// <summary>
            /// The property-name overloads let UintID serve as a JSON dictionary key, written as
            /// its number in string form.
            /// </summary>
            public override UintID ReadAsPropertyName(ref Utf8JsonReader p_reader, Type p_type, JsonSerializerOptions p_options) =>
                new(uint.Parse(p_reader.GetString()));

            public override void WriteAsPropertyName(Utf8JsonWriter p_writer, UintID p_value, JsonSerializerOptions p_options) =>
                p_writer.WritePropertyName(p_value.Value.ToString());
        }

        private class UlongIDConverter : JsonConverter<UlongID>
        {
            /// <summary>
            /// Read and written as a plain unsigned 64-bit number, the form
            /// InventoryObjectManager's item IDs take.
            /// </summary>
            public override UlongID Read(ref Utf8JsonReader p_reader, Type p_type, JsonSerializerOptions p_options) => new(p_reader.GetUInt64());
            public override void Write(Utf8JsonWriter p_writer, UlongID p_value, JsonSerializerOptions p_options) => p_writer.WriteNumberValue(p_value.Value);
        }
    }
}
