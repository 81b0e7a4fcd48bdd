using System;

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// Shows the GH card page
    /// </summary>
    public interface IGhCardViewController
    {
        /// <summary>
        /// Raised when the page asks to start an application, with its id
        /// </summary>
        event EventHandler<string> InvokeAppById;

        /// <summary>
        /// Shows the GH card page in a modal window
        /// </summary>
        /// <returns>What the page asked to start, or null when it closed without asking</returns>
        InvokeSpecification ShowGhCardView();
    }
}
