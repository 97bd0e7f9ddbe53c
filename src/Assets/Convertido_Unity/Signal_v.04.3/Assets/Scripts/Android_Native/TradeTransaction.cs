/// <summary>
/// Holds one trade's store key, amount, sender name, id and request flag.
/// </summary>
public class TradeTransaction
{
	public string storeKey;

	public int amount;

	public string fromUserName;

	public int transactionId;

	public bool isRequest;

	public TradeTransaction()
	{
	}
}
