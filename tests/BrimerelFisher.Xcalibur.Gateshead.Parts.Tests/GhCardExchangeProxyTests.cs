/*
 * Tests that the card exchange proxy registers itself with the browser under "ghCard" and relays
 * the page's calls. The getters return what their set delegates produce, and InvokeApp raises
 * InvokeAppById with the id. A private browser records each registered object by name.
 */
using System.Collections.Generic;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.Gateshead.Services;
using Xunit;

namespace BrimerelFisher.Xcalibur.Gateshead.Tests
{
    public class GhCardExchangeProxyTests
    {
        [Fact]
        public void Proxy_RegistersItselfAsGhCard_AndPassesThePageCallsToItsListeners()
        {
            var browser = new Browser();
            var proxy = new GhCardExchangeProxy(browser);
            string invokedApp = null;
            proxy.SetGhCardConfiguration(() => "{\"IsFullGatesheadConfiguration\":true}");
            proxy.SetRecentUsedMethodList(() => new[] { "a", "b" });
            proxy.InvokeAppById += (sender, id) => invokedApp = id;

            proxy.InvokeApp("SequenceSetup");

            Assert.Same(proxy, browser.JsObjects["ghCard"]);
            Assert.Equal("{\"IsFullGatesheadConfiguration\":true}", proxy.GetGhCardConfiguration());
            Assert.Equal(new[] { "a", "b" }, proxy.GetRecentUsedMethodFilesPath());
            Assert.Equal("SequenceSetup", invokedApp);
        }

        private class Browser : IBrowserService
        {
            public Dictionary<string, object> JsObjects { get; } = new Dictionary<string, object>();

            /// <summary>
            /// Registering the same name again replaces the earlier object.
            /// </summary>
            public void RegisterAsyncJsObject(string name, object objectToBind) => JsObjects[name] = objectToBind;
        }
    }
}
