/// <summary>
/// Four story skin choices. BloodBaron is 0, the default value.
/// </summary>
public enum StorySkinChooser
{
    BloodBaron,
    Erik,
    Padroncini,
    KillBill
}
