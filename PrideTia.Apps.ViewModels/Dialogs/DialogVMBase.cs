/*
 * Base for dialog view models: it adds a title, a busy flag and two theme colors to VMBase, and
 * routes closing through the Navigator. The constructor reads the colors once from an optional
 * IDialogTheming service, so subclasses get theming without extra code. All setters are protected,
 * so only subclasses change these values.
 */
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.ViewModels.Colors;
using PrideTia.Apps.ViewModels.Interfaces;

namespace PrideTia.Apps.ViewModels.Dialogs;

public class DialogVMBase : VMBase, IDialogVM
{
    private bool _isBusy;
    private BraneLin.Apps.Common.Drawing.Color? _primaryColor;
    private ColorBlackWhite? _onPrimaryTextColor;
    
    public string Title { get; protected set; }
    
    public bool IsBusy
    {
        get => _isBusy;
        protected set => SetProperty(ref _isBusy, value);
    }
    
    public BraneLin.Apps.Common.Drawing.Color? PrimaryColor
    {
        get => _primaryColor;
        protected set => SetProperty(ref _primaryColor, value);
    }
    
    public ColorBlackWhite? OnPrimaryTextColor
    {
        get => _onPrimaryTextColor;
        protected set => SetProperty(ref _onPrimaryTextColor, value);
    }

    /// <summary>
    /// When no IDialogTheming is registered, both colors stay null and the view has to fall back to
    /// its own defaults.
    /// </summary>
    public DialogVMBase()
    {
        IDialogTheming dialogTheming = XDependencyService.GetOptional<IDialogTheming>();
        if (dialogTheming != null)
        {
            PrimaryColor = dialogTheming.PrimaryColor;
            OnPrimaryTextColor = dialogTheming.OnPrimaryTextColor;
        }
    }
    
    /// <summary>
    /// Virtual so a subclass can replace the default behaviour, which is closing one dialog.
    /// </summary>
    public virtual void OnBackCommand()
    {
        CloseDialog();
    }
    
    protected void CloseDialog()
    {
        Navigator.CloseDialog();
    }
    
    protected void CloseAllDialogs()
    {
        Navigator.CloseAllDialogs();
    }


}
