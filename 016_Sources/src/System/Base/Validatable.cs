namespace System
{
    /// <summary>
    /// Interface for validatable objects.
    /// </summary>
    public interface IValidatable
    {
        /// <summary>
        /// These are read-only; implementations decide when and how validity is computed.
        /// </summary>
        bool IsValid { get; }
        string ErrorText { get; }
    }
}
