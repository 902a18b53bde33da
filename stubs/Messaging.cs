// Stand-in for the shell's messaging library (Sage.Messaging), which is not here: message type
// descriptors as small XML documents, the message target and the message board's interfaces.
using System.Xml.Linq;

namespace Sage.Messaging
{
    /// <summary>Receives the messages that it is registered for on a message board.</summary>
    public interface IMessageTarget
    {
        void ReceiveMessage(string xmlTypeDescriptor, object argument);
    }

    /// <summary>Describes a message by its id; Xml is the descriptor that travels with it.</summary>
    public class MessageTypeDescriptor
    {
        private readonly string _messageId;

        public MessageTypeDescriptor(string messageId)
        {
            _messageId = messageId;
        }

        public string Xml
        {
            get { return new XElement("MessageTypeDescriptor", new XAttribute("MessageId", _messageId)).ToString(); }
        }
    }

    public interface IMessageTypeDescriptorReader
    {
        string MessageId { get; }
    }

    /// <summary>Reads a descriptor written by <see cref="MessageTypeDescriptor"/>.</summary>
    public class MessageTypeDescriptorReader : IMessageTypeDescriptorReader
    {
        private readonly string _messageId;

        public MessageTypeDescriptorReader(string xmlTypeDescriptor)
        {
            _messageId = (string)XElement.Parse(xmlTypeDescriptor).Attribute("MessageId");
        }

        public string MessageId
        {
            get { return _messageId; }
        }
    }

    /// <summary>The targets registered on a board, by message id.</summary>
    public interface ITargetCache
    {
        void AddRunningTarget(string messageId, IMessageTarget target);
        void RemoveRunningTarget(string messageId, IMessageTarget target);
    }

    /// <summary>Delivers a message to every target registered for its id.</summary>
    public interface IMessageBoard
    {
        ITargetCache TargetCache { get; }
        void SendMessage(string xmlTypeDescriptor, object argument);
    }
}
