namespace WPFHelpers.Utils
{
    /// <summary>
    /// An object that ObjectProducer clones through serialization and that reacts to its own
    /// deserialization: its callbacks are held while the clone is made and resumed afterwards,
    /// then OnDeserialized is called on the clone.
    /// </summary>
    public interface ICloneSerializeCallback
    {
        void SuspendDeserializationCallback();

        void ResumeDeserializationCallback();

        void OnDeserialized();
    }
}
