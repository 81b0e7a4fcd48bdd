// Stand-in for the Xcalibur host's browser support.
namespace BrimerelFisher.Xcalibur.BrowserSupport
{
    /// <summary>
    /// A browser that pages run in.
    /// </summary>
    public interface IBrowserService
    {
        /// <summary>
        /// Registers an object that the page's JavaScript calls under the given name.
        /// </summary>
        void RegisterAsyncJsObject(string name, object objectToBind);
    }
}
