namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// What the GH card page asked to start
    /// </summary>
    public class InvokeSpecification
    {
        /// <summary>
        /// What can be started
        /// </summary>
        public enum InvokeTarget
        {
            SequenceSetup,
            InstrumentSetup
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvokeSpecification"/> class.
        /// </summary>
        public InvokeSpecification(InvokeTarget target, string jsonString)
        {
            Target = target;
            JsonString = jsonString;
        }

        /// <summary>
        /// Gets what is to be started
        /// </summary>
        public InvokeTarget Target { get; }

        /// <summary>
        /// Gets the page's JSON for it
        /// </summary>
        public string JsonString { get; }
    }
}
