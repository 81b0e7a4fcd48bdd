/*
 * Bridges page script and host code through an object registered with the browser as "ghCard".
 * Host code supplies delegates through the Set methods, and the script-facing methods forward to
 * them. Script pulls the configuration string and recent method paths from host delegates. The
 * setup requests wrap their JSON in an InvokeSpecification, hand it to the matching host callback
 * and then close the window with a true result. The getter delegates are called without a null
 * check, so they must be set before script calls them.
 */
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using System;
using System.Windows;

namespace BrimerelFisher.Xcalibur.Gateshead.Services
{
   /// <summary>
   /// This proxy is exposed to js and can be used for 2 ways communication
   ///    - js -> proxy
   ///    - proxy -> listener
   /// </summary>
   public class GhCardExchangeProxy
   {
      private readonly IBrowserService _browser;
      private Action<bool> _closeWindow;

      private Func<string> _getGhCardConfiguration;
      private Func<string[]> _getRecentUsedMethodList;
      private Action<InvokeSpecification> _startSequenceSetup;
      private Action<InvokeSpecification> _startInstrumentSetup;

      public event EventHandler<string> InvokeAppById;

      public GhCardExchangeProxy(IBrowserService browser)
      {
         _browser = browser;
         // Registration happens in the constructor, so script can reach this object before any Set
         // method has run.
         _browser.RegisterAsyncJsObject("ghCard", this);
      }

      public string GetGhCardConfiguration()
      {
         // Calls the delegate from SetGhCardConfiguration with no null check.
         return _getGhCardConfiguration.Invoke();
      }

      public string[] GetRecentUsedMethodFilesPath()
      {
         return _getRecentUsedMethodList.Invoke();
      }

      public void SetStartSequenceSetup(Action<InvokeSpecification> startSequenceSetup)
      {
         _startSequenceSetup = startSequenceSetup;
      }
      public void SetStartInstrumentSetup(Action<InvokeSpecification> startInstrumentSetup)
      {
         _startInstrumentSetup = startInstrumentSetup;
      }
      public void SetCloseWindow(Action<bool> closeWindow)
      {
         _closeWindow = closeWindow;
      }

      public void SetGhCardConfiguration(Func<string> getGhCardConfiguration)
      {
         _getGhCardConfiguration = getGhCardConfiguration;
      }

      public void SetRecentUsedMethodList(Func<string[]> getRecentUsedMethodList)
      {
         _getRecentUsedMethodList = getRecentUsedMethodList;
      }

      public void CloseWindow(bool dialogResult = false)
      {
         // Runs the close delegate synchronously on the WPF dispatcher, and does nothing when
         // there is no current Application.
         Application.Current?.Dispatcher?.Invoke(_closeWindow, dialogResult);
      }

      public void InvokeApp(string id)
      {
         // Raises the event with this proxy as sender; with no subscribers it is a no-op.
         InvokeAppById?.Invoke(this, id);
      }
      public void StartSequenceSetup(string jsonString)
      {
         var invoke = new InvokeSpecification(InvokeSpecification.InvokeTarget.SequenceSetup, jsonString);
         _startSequenceSetup?.Invoke(invoke);
         // Closes with true even when no callback was set.
         CloseWindow(true);
      }
      public void StartInstrumentSetup(string jsonString)
      {
         var invoke = new InvokeSpecification(InvokeSpecification.InvokeTarget.InstrumentSetup, jsonString);
         _startInstrumentSetup?.Invoke(invoke);
         // As with sequence setup, the window closes with true regardless of whether a callback
         // ran.
         CloseWindow(true);
      }
   }
}
