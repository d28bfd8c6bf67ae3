/*
 * The kinds of article the shop sells (IShopElementData.getType): a building or a trap to place, an
 * amount of a resource, a shield or the refill of the attack energy, bought with gems, and the store
 * packages (gems or attack energy, and the builder offers) paid through the billing service.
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
