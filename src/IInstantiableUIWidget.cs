/// <summary>
/// A widget spawned by an InstantiableUIWidgetInstantiator, which hands itself over after spawning.
/// </summary>
public interface IInstantiableUIWidget
{
    void SetInstantiator(InstantiableUIWidgetInstantiator inst, object param = null);
}
