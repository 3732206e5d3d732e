using CommunityToolkit.Mvvm.Messaging.Messages;

namespace NordaVo.Utilities
{
    /// <summary>
    /// A text value sent between view models, with the identifier that says what changed.
    /// </summary>
    public class StringValueChangedMessage : ValueChangedMessage<string>
    {
        /// <summary>
        /// Initializes a new instance with the identifier and the value.
        /// </summary>
        public StringValueChangedMessage(string identifier, string value) : base(value)
        {
            Identifier = identifier;
        }

        /// <summary>
        /// Gets the identifier of what changed.
        /// </summary>
        public string Identifier { get; }
    }

    /// <summary>
    /// A list of values sent between view models, with the identifier that says what changed.
    /// </summary>
    public class ObjectCollectionValueChangedMessage : ValueChangedMessage<List<object>>
    {
        /// <summary>
        /// Initializes a new instance with the identifier and the values.
        /// </summary>
        public ObjectCollectionValueChangedMessage(string identifier, List<object> value) : base(value)
        {
            Identifier = identifier;
        }

        /// <summary>
        /// Gets the identifier of what changed.
        /// </summary>
        public string Identifier { get; }
    }
}
