/*
 * Describes one shop entry for display: type, common model, TID, name, description and image,
 * build time as text or a double, up to two costs each with resource, image and text, and a reward
 * with resource, image and text color. It also gives experience, bonus percentage, visibility and
 * offer flags, and priority, and getAsBillingShopModel exposes the entry as a BillingShopModel.
 */
using UnityEngine;

public interface IShopElementData 
{
	ESHOP_TYPE_ELEMNT getType ();

	ICommonModel getCommonModel ();

	TID getTID ();
	
	string getName ();

	string getDescription ();
	
	Sprite getImage ();

	string getTimeBuiltStr (bool withSpaces = false);

	double getTimeBuilt ();

	float getCost ();

	EResource getCostResource ();

	Sprite getCostResourceImage ();

	string getCostResourceText ();

	float getCost2 ();
	
	EResource getCostResource2 ();
	
	Sprite getCostResourceImage2 ();

	string getCostResourceText2 ();
	
	int getReward ();

	EResource getResourceReward ();

	Sprite getResourceRewardImage ();
	
	Color getRewardTextColor ();
	
	bool needShow ();
	
	int getExp ();

	int getBonusPercentage ();

	BillingShopModel getAsBillingShopModel ();

	bool isOffer ();

	int getPriority();
}
