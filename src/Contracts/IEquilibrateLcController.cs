using System.Collections.Generic;
using System.Windows.Input;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// The LC equilibration's menu and tool bar items
    /// </summary>
    public interface IEquilibrateLcController
    {
        /// <summary>
        /// Gets the EquilibrateLcCommand
        /// </summary>
        ICommand EquilibrateLcCommand { get; }

        /// <summary>
        /// Gets the list of ToolBar command items.
        /// </summary>
        IList<ToolBarCommandItem> ToolBarItems { get; }

        /// <summary>
        /// Gets the list of MenuItems
        /// </summary>
        IList<IMenuItemBase> MenuItems { get; }
    }
}
