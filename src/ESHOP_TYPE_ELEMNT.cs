/*
 * The kinds of article the shop sells (IShopElementData.getType): a building or a trap to place,
 * an amount of a resource or a shield bought with gems, and the store packages (gems, attack
 * energy, builder offers) paid through the billing service.
 */
public enum ESHOP_TYPE_ELEMNT
{
	BUILDING,
	TRAP,
	RESOURCE,
	SHIELD,
	ENERGY,
	BILLING,
	BUILDER_OFFER
}
