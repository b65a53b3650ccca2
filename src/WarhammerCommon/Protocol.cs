using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace WarhammerCommon.Protocol
{
    /// <summary>A message of the servers' own protocol, carried inside a Photon event or request.</summary>
    public interface IMessage
    {
    }

    public interface IRequest : IMessage
    {
    }

    public interface IResponse : IMessage
    {
    }

    public interface IEvent : IMessage
    {
    }

    /// <summary>The return code of a Photon operation response that succeeded.</summary>
    public enum ErrorCodes : short
    {
        OK = 0
    }

    /// <summary>
    /// Writes a message as its type's name and its public properties (JSON); reads back the types that
    /// <see cref="Init"/> found.
    /// </summary>
    public class MessageSerializer
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        /// <summary>Finds every message type of the protocol's assembly.</summary>
        public static void Init()
        {
            lock (_types)
            {
                foreach (Type type in typeof(IMessage).Assembly.GetTypes())
                {
                    if (typeof(IMessage).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                    {
                        _types[type.FullName] = type;
                    }
                }
            }
        }

        public byte[] Serialize(IMessage message)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(message.GetType().FullName);
            writer.Write(JsonSerializer.Serialize(message, message.GetType()));
            writer.Flush();
            return stream.ToArray();
        }

        /// <summary>The message, or null for a type <see cref="Init"/> did not find.</summary>
        public IMessage Deserialize(byte[] data)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
            string typeName = reader.ReadString();
            Type type;
            lock (_types)
            {
                if (!_types.TryGetValue(typeName, out type))
                {
                    return null;
                }
            }
            return (IMessage)JsonSerializer.Deserialize(reader.ReadString(), type);
        }
    }
}

namespace WarhammerCommon.Protocol.Requests
{
}

namespace WarhammerCommon.Protocol.Responses
{
    /// <summary>A request that failed, named by the request's UID.</summary>
    public class ErrorResponse : IResponse
    {
        public long RequestUID { get; set; }
        public string ErrorMessage { get; set; }

        public long GetRequestUID()
        {
            return RequestUID;
        }
    }

    /// <summary>A request that succeeded with nothing more to say, named by the request's UID.</summary>
    public class SuccessResponse : IResponse
    {
        public long RequestUID { get; set; }

        public long GetRequestUID()
        {
            return RequestUID;
        }
    }
}

// Namespaces of the servers' common library that the game's files import; what they use from it is above.
namespace WarhammerCommon.Constants
{
}

namespace WarhammerCommon.Controller
{
}

namespace WarhammerCommon.GameServer
{
}

namespace WarhammerCommon.Network.Messages
{
}

namespace WarhammerCommon.RPS.MiniwarServer
{
}
