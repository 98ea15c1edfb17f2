using System;
using System.Diagnostics;
using System.Windows;
using Snippets.View;

/// <summary>
/// The sign-in dialogs of the upload side. TokenProvider calls it on the sync thread, so each
/// dialog is shown on the UI thread.
/// </summary>
internal class LoginGate
{
    /// <summary>
    /// Asks whether to go on with signing in.
    /// </summary>
    public virtual bool Proceed()
    {
        return Ask(Localization.Login.SIGN_IN);
    }

    /// <summary>
    /// Ends the sign-in; its dialogs are modal, so none is left open.
    /// </summary>
    public virtual void Close()
    {
    }

    public virtual bool AskRetry(string message)
    {
        return Ask(message + Environment.NewLine + Localization.Login.RETRY);
    }

    /// <summary>
    /// Opens the authorization page in the browser and returns the code the user enters there;
    /// null when the user cancels.
    /// </summary>
    public virtual string Authorize(string authorizeUrl)
    {
        Process.Start(authorizeUrl);
        return Application.Current.Dispatcher.Invoke(() => {
            var dialog = new InputBoxWindow();
            dialog.Title = Localization.Login.VERIFIER;
            return dialog.ShowDialog() == true ? dialog.Text : null;
        });
    }

    private static bool Ask(string question)
    {
        return Application.Current.Dispatcher.Invoke(() =>
            MessageBox.Show(question, Localization.Login.TITLE, MessageBoxButton.YesNo) == MessageBoxResult.Yes);
    }
}
