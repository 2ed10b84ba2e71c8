/// <summary>
/// Pairs an integer value with its float price; both stay settable after construction.
/// </summary>
public class IAPItem
{
    public IAPItem(int value, float price)
    {
        this.price = price;
        this.value = value;
    }
    public int value {get;set;}
    public float price { get; set; }

}
