// Stand-in for the in-app billing service (ZalladexIAP): a price for each gem pack, and every purchase answers
// unpaid through onTransactionCompleted(error, message); only a test that sets answerPaid gets a paid answer.
using System;

namespace ZalladexIAP
{
	public class IapController
	{
		static IapController single;
		public static Action<string, string> onTransactionCompleted;
		public bool answerPaid;

		public static IapController instance
		{
			get { return single ?? (single = new IapController()); }
		}

		// The sku's last part ("mj16.gem.60") is the pack's price
		public string getPriceString(string sku)
		{
			return "NT$" + sku.Substring(sku.LastIndexOf('.') + 1);
		}

		public void buy(string sku)
		{
			if (onTransactionCompleted != null)
				onTransactionCompleted(answerPaid ? null : "not paid", sku);
		}
	}
}
