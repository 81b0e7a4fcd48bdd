// Stand-in for the Xcalibur host's browser control. It renders no page: it only keeps the
// objects that are registered for the page's JavaScript, so that the module's code runs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Controls;
using BrimerelFisher.Xcalibur.BrowserSupport;

namespace BrimerelFisher.Xcalibur.Controls
{
    /// <summary>
    /// A browser control.
    /// </summary>
    public class Browser : Control, IBrowserService
    {
        private readonly Dictionary<string, object> _jsObjects = new Dictionary<string, object>();

        /// <summary>
        /// Raised when the page's draggable regions change.
        /// </summary>
        public event Action<Region> RegionsChanged;

        /// <summary>
        /// Registers an object that the page's JavaScript calls under the given name.
        /// </summary>
        public void RegisterAsyncJsObject(string name, object objectToBind)
        {
            _jsObjects[name] = objectToBind;
        }
    }
}
