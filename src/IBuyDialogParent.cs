/// <summary>
/// A panel that hosts the buy dialog and is told when it opens, closes or lacks helium.
/// </summary>
public interface IBuyDialogParent
{
    void OpenPurchaseDialog();
    void ClosePurchaseDialog();
    void OnNotEnoughHelium();
}
