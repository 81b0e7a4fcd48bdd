/*
 * Registers this module with MEF as an IModule export; the Shared policy keeps one instance per
 * container.
 */
using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.Framework.Module;

namespace BrimerelFisher.Xcalibur.Gateshead
{
    [Export(typeof(IModule))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class Module : ModuleBase
    {
        public Module()
        {
        }
    }
}
