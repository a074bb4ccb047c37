using ELRENOR;
using UnityEngine;


/// <summary>
/// The class containing all the relevant data for a purchase.
/// </summary>
public class PurchaseData {

	public string Price;
	public string Currency;
	public string ProductID;

	/// <summary>
	/// Price is kept as a string as given, next to its currency and product id.
	/// </summary>
	public PurchaseData(string price, string currency, string productID) {
		Price = price;
		Currency = currency;
		ProductID = productID;
	}


}
