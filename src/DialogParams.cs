using System;

/// <summary>
/// Route argument of a dialog: what OK and Cancel do. A null action only closes the dialog.
/// </summary>
public class DialogParams
{
    public Action onOk;
    public Action onCancel;
}
