/*
 * Asks the user for text given a title, an optional hint and an initial value.
 */
using System;

namespace PrideTia.Apps.ViewModels.Interfaces;

using System.Threading.Tasks;

public interface ITextInputDialog
{
    Task<String> ShowTextInput(String title, String hint = null, String initialValue = null);
}
