/// <summary>
/// Setup object for DiscountInstantiable: the discount text plus two color choices.
/// </summary>
public class DiscountInstantiableParam {
	public string text;
	public RabbitColors textColor;
	public RabbitColors imageColor;

	public DiscountInstantiableParam () {
	}
}
