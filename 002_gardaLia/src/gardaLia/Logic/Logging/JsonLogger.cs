/*
 * Serializes a data-contract object to JSON with DataContractJsonSerializer, turns the bytes into
 * text with the system default encoding, and sends it as a remote log event.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace gardaLia.Logic.Logging
{
    public class JsonLogger
    {
        protected static void SerializeAndSend<T>(T dataModel)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, dataModel);
            Engine.CoreService.RemoteLogEventSend(Encoding.Default.GetString(stream.ToArray()));
        }
    }
}
