/*
 * Round-trips a small data contract through JsonHelper and checks how deserialization fails on
 * broken or null input.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Garbenia.EAC.Utilities.Serialization;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities2
{
    public class JsonHelperTests
    {
        /// <summary>
        /// The JSON keys come from the DataMember names, so they are lower case while the
        /// properties are not.
        /// </summary>
        [DataContract]
        public class Door
        {
            [DataMember(Name = "name")] public string Name { get; set; }
            [DataMember(Name = "port")] public int Port { get; set; }
        }

        [Fact]
        public void JsonHelper_round_trips_a_data_contract_through_text_and_utf8_bytes()
        {
            var json = JsonHelper.Serialize(new Door { Name = "Tür 1", Port = 4001 });

            // The non-ASCII character is written as it is, not escaped, and the keys appear in
            // name, port order.
            Assert.Equal("{\"name\":\"Tür 1\",\"port\":4001}", json);
            Assert.Equal("Tür 1", JsonHelper.Deserialize<Door>(json).Name);
            Assert.Equal(4001, JsonHelper.Deserialize<Door>(Encoding.UTF8.GetBytes(json)).Port);
        }

        [Theory]
        [InlineData("{\"name\":", typeof(SerializationException))]
        [InlineData(null, typeof(ArgumentNullException))]
        public void JsonHelper_Deserialize_throws_on_malformed_or_missing_text(string json, Type error)
        {
            Assert.IsType(error, Record.Exception(() => JsonHelper.Deserialize<Door>(json)));
        }
    }
}
