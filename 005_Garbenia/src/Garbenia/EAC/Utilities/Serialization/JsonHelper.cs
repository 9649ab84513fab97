/*
 * Converts objects to and from JSON text using DataContractJsonSerializer, with UTF-8 as the byte
 * encoding in both directions. The type argument T picks the serializer's contract, so the same T
 * must be used for serializing and deserializing.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Garbenia.EAC.Utilities.Serialization
{
    public class JsonHelper
    {
        /// <summary>
        /// Serialize an object into JSON.
        /// </summary>
        public static string Serialize<T>(T t)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            MemoryStream ms = new MemoryStream();

            serializer.WriteObject(ms, t);
            // ToArray copies only the written bytes, so the string holds exactly the serialized
            // JSON with no unused buffer space.
            string jsonString = Encoding.UTF8.GetString(ms.ToArray());
            ms.Close();

            return jsonString;
        }

        /// <summary>
        /// Deserialize a JSON string into an object.
        /// </summary>
        public static T Deserialize<T>(string jsonString)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            // The string is first encoded to UTF-8 bytes because the serializer reads from a
            // stream.
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));

            return (T)serializer.ReadObject(ms);
        }

        /// <summary>
        /// Byte overload for input that is already UTF-8 JSON, which skips the string-to-bytes
        /// step.
        /// </summary>
        public static T Deserialize<T>(byte[] jsonBytes)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            MemoryStream ms = new MemoryStream(jsonBytes);

            return (T)serializer.ReadObject(ms);
        }
    }
}
