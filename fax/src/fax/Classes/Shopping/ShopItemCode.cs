/*
 * Purchasable item codes; their values follow declaration order, from BasicPlan12 at 0 to Pack1000
 * at 9.
 */
using fax.Classes.Shopping;

namespace fax.Classes.Shopping
{
	public enum ShopItemCode
	{
		BasicPlan12,
		ProPlan12,
		Pack10,
		Pack30,
		Pack50,
		Pack100,
		Pack250,
		Pack500,
		Pack750,
		Pack1000
	}
}
