// Stand-in for the Adjust SDK: AdjustEvent, keeping its token, revenue and transaction id.
namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public AdjustEvent(string eventToken)
		{
			EventToken = eventToken;
		}

		public string EventToken { get; private set; }
		public double? Revenue { get; private set; }
		public string Currency { get; private set; }
		public string TransactionId { get; private set; }

		public void setRevenue(double amount, string currency)
		{
			Revenue = amount;
			Currency = currency;
		}

		public void setTransactionId(string transactionId)
		{
			TransactionId = transactionId;
		}
	}
}
