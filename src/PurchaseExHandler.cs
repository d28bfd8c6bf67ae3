/*
 * Runs a resource-spending action and, when it throws NotEnoughtResourceException, offers to cover
 * the shortfall with gems through a one-button confirmation dialog. The caught exception is kept
 * so that the dialog's gem amount and the later purchase use its numbers. Accepting deducts gems,
 * tops up the missing resource, notifies the server and retries the action. The optional callback
 * reports true on success, and false on failure or when a battle starts first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prot2D.Game;
using EvtaDor.Exceptions;

public class PurchaseExHandler
{
    private Action method;
    private Action<bool> purchaseCallback;
    private NotEnoughtResourceException ex;
    private INotEnoughtResourcesBehaviour notEnoughtGemsB;

    /// <summary>
    /// With invokeOnInit false the action does not run until invokeSpentResourcesMethod is called,
    /// so setMethod can still replace it.
    /// </summary>
    public PurchaseExHandler (Action spendResourcesMethod, INotEnoughtResourcesBehaviour notEnoughtGemsB, bool invokeOnInit = true)
    {
        method = spendResourcesMethod;
        this.notEnoughtGemsB = notEnoughtGemsB;
        if (invokeOnInit)
        {
            invokeSpentResourcesMethod ();
        }
    }

    /// <summary>
    /// Runs the action at once, so the callback must be supplied here to hear the outcome.
    /// </summary>
    public PurchaseExHandler (Action spendResourcesMethod, Action<bool> purchaseCallback, INotEnoughtResourcesBehaviour notEnoughtGemsB)
    {
        method = spendResourcesMethod;
        this.purchaseCallback = purchaseCallback;
        this.notEnoughtGemsB = notEnoughtGemsB;
        invokeSpentResourcesMethod ();
    }

    public void setMethod (Action spendResourcesMethod)
    {
        method = spendResourcesMethod;
    }

    public void setPurchaseCallbackMethod (Action<bool> purchaseCallback)
    {
        this.purchaseCallback = purchaseCallback;
    }
		
	public void invokeSpentResourcesMethod()
	{
		try
		{
			method ();

			if (purchaseCallback != null)
				purchaseCallback (true);
		}
		catch (NotEnoughtResourceException notEnoughResExcp)
		{
			// Stored for getGems and buyResources; other exception types are not caught and reach
			// the caller.
			ex = notEnoughResExcp;

			GUIConfirmationDialogInfo confirmationDialogInfo = new GUIConfirmationDialogInfo();
			confirmationDialogInfo.oneButton = true;
			confirmationDialogInfo.headerText = TID.TID_BUY_MISSING_RESOURCE_HEADER;
			confirmationDialogInfo.headerParameters.Add( new KeyValuePair<string, string>( "<resource>", notEnoughResExcp.res.ToString() ) );
			confirmationDialogInfo.mainText = TID.TID_BUY_MISSING_RESOURCE;
			confirmationDialogInfo.mainTextParameters.Add( new KeyValuePair<string, string>( "<resource>", notEnoughResExcp.res.ToString() ) );
			confirmationDialogInfo.acceptMethod = buyResources;
			confirmationDialogInfo.buttonAmountMethod = getGems;
            confirmationDialogInfo.cancelMethod = null;
            
			SingletonMono<BothGUIManager>.Instance.showConfirmationDialog( confirmationDialogInfo );
			// During an attack, the battle start closes the dialog and reports failure through
			// HandleOnStartBattle.
			if( SingletonMono<SceneManager>.Instance.isAttack() )
				SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnStartBattle+= HandleOnStartBattle;
		}
	}

    
	
	void HandleOnStartBattle ()
	{
		// Unsubscribing first keeps this handler from running again on later battle starts.
		SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnStartBattle-= HandleOnStartBattle;    
		SingletonMono<BothGUIManager>.Instance.hideConfirmationDialog();
		if (purchaseCallback != null)
			purchaseCallback (false);
	}
	
	int getGems()
	{
		return ex.equivalentInGems;	
	}
	
	void buyResources( )
	{
		try
		{
			// Throws when gems are short, so nothing after it runs and the catch reports failure.
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValueThrowException( EResource.GEMS, -ex.equivalentInGems );
			// Adds only the shortfall: needing 500 with 320 held gives 180.
			int amount = ex.resAmount - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue( ex.res );
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue( ex.res, amount, null);
			
			TID texID = ResourceManager.EResourceToTID( ex.res );
            Client.sendCmd( CMD.BuyResources , this, ((int)texID).ToString(), amount.ToString() );

			invokeSpentResourcesMethod( );
		}
		catch
		{
			notEnoughtGemsB.notEnoughtResources();
			if (purchaseCallback != null)
				purchaseCallback (false);
		}
	}
	
}
