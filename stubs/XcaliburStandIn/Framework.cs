// Stand-in for the Xcalibur host: its framework types that the module uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.Framework.Module
{
    /// <summary>
    /// A module that Xcalibur loads.
    /// </summary>
    public interface IModule
    {
    }

    /// <summary>
    /// The base of Xcalibur's modules.
    /// </summary>
    public abstract class ModuleBase : IModule
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.Common
{
    /// <summary>
    /// A dictionary that views bind to.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    /// <summary>
    /// A list that views bind to.
    /// </summary>
    public class ObservableBindingList<T> : BindingList<T>
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.Dialog
{
    /// <summary>
    /// Shows a view model's window modally.
    /// </summary>
    public interface IModalDialogService
    {
        /// <summary>
        /// Shows the window and returns its dialog result.
        /// </summary>
        bool? ShowModalDialog(IWindowViewModel viewModel, WindowOptions options);
    }

    /// <summary>
    /// Shows a view model's window modelessly.
    /// </summary>
    public interface IModelessDialogService
    {
    }

    /// <summary>
    /// How a dialog window behaves.
    /// </summary>
    public class WindowOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether the user can close the window.
        /// </summary>
        public bool IsUserClosable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user can size the window.
        /// </summary>
        public bool IsUserSizable { get; set; }
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.Menu
{
    /// <summary>
    /// An item of Xcalibur's menu.
    /// </summary>
    public interface IMenuItemBase
    {
    }

    /// <summary>
    /// A menu item that runs a command.
    /// </summary>
    public class MenuCommandItem : IMenuItemBase
    {
        /// <summary>Gets or sets the text shown.</summary>
        public string DisplayName { get; set; }

        /// <summary>Gets or sets the command run.</summary>
        public ICommand Command { get; set; }

        /// <summary>Gets or sets the place in the menu.</summary>
        public int Order { get; set; }

        /// <summary>Gets or sets a value indicating whether the item is enabled.</summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>Gets or sets a value indicating whether the item is visible.</summary>
        public bool IsVisible { get; set; } = true;
    }

    /// <summary>
    /// A menu that holds items.
    /// </summary>
    public class MenuGroupItem : IMenuItemBase
    {
        /// <summary>Gets or sets the text shown.</summary>
        public string DisplayName { get; set; }

        /// <summary>Gets the items of the menu.</summary>
        public IList<IMenuItemBase> Items { get; } = new List<IMenuItemBase>();
    }

    /// <summary>
    /// Extensions of <see cref="MenuGroupItem"/>.
    /// </summary>
    public static class MenuGroupItemExtension
    {
        /// <summary>
        /// Adds an item to the menu.
        /// </summary>
        public static void AddMenuItem(this MenuGroupItem group, IMenuItemBase item)
        {
            group.Items.Add(item);
        }
    }

    /// <summary>
    /// Creates the items of Xcalibur's menu.
    /// </summary>
    public interface IMenuService
    {
        /// <summary>Creates a menu.</summary>
        MenuGroupItem CreateMenuGroupItem();

        /// <summary>Creates a menu item that runs a command.</summary>
        MenuCommandItem CreateMenuCommandItem();
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.ToolBar
{
    /// <summary>
    /// A tool bar item that runs a command.
    /// </summary>
    public class ToolBarCommandItem
    {
        /// <summary>Gets or sets the text shown.</summary>
        public string DisplayName { get; set; }

        /// <summary>Gets or sets the command run.</summary>
        public ICommand Command { get; set; }

        /// <summary>Gets or sets the command's parameter.</summary>
        public object CommandParameter { get; set; }

        /// <summary>Gets or sets a value indicating whether the item is enabled.</summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>Gets or sets a value indicating whether the item is visible.</summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>Gets or sets the regular image's pack URI.</summary>
        public string RegularImageSource { get; set; }

        /// <summary>Gets or sets the large image's pack URI.</summary>
        public string LargeImageSource { get; set; }

        /// <summary>Gets the image shown.</summary>
        public string ImageSource { get; private set; }

        /// <summary>
        /// Shows the large or the regular image.
        /// </summary>
        public void ChangeImage(bool showLargeIcons)
        {
            ImageSource = showLargeIcons ? LargeImageSource : RegularImageSource;
        }
    }

    /// <summary>
    /// A tool bar item with three states.
    /// </summary>
    public class ToolBarTriStateCommandItem : ToolBarCommandItem
    {
    }

    /// <summary>
    /// Creates the items of Xcalibur's tool bar.
    /// </summary>
    public interface IToolBarService
    {
        /// <summary>Creates a tool bar item with three states.</summary>
        ToolBarTriStateCommandItem CreateToolBarTriStateCommandItem();
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.ViewModel
{
    /// <summary>
    /// Gives the view models.
    /// </summary>
    public interface IViewModelFactory
    {
        /// <summary>Gets or creates a view model.</summary>
        T GetOrCreateViewModel<T>() where T : class;
    }

    /// <summary>
    /// A command that runs a task.
    /// </summary>
    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCommand"/> class.
        /// </summary>
        public AsyncCommand(Func<Task> execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged;

        /// <inheritdoc />
        public bool CanExecute(object parameter) => _canExecute();

        /// <inheritdoc />
        public async void Execute(object parameter) => await _execute();
    }
}
