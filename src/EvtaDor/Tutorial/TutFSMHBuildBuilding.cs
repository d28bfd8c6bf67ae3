/*
 * Walks the player through buying one building in the shop, placing it and, optionally, speeding
 * up its construction, by assembling a nested tutorial state machine. init unlocks only the button
 * and shop category for the chosen building. It then creates arrow states that point at named UI
 * objects, plus check states from the tutorial's TutFSMT classes, and wires them into a graph that
 * starts at the shop button. Wrong moves lead back to earlier arrows: leaving the shop or
 * cancelling placement returns to the first one. finish undoes the unlocks, closes open dialogs,
 * hides the arrow and character, and clears map selection.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
    public class TutFSMHBuildBuilding : TutorialFSMHierarchyState
    {
        /// <summary>
        /// These three strings are TutorialEventModel names, passed as the character to show at the
        /// shop, placing and finish-now stages. An empty string makes the arrow state hide the
        /// character instead.
        /// </summary>
        private string _modelWhenShop = string.Empty;
        private string _modelWhenPlacing = string.Empty;
        private string _modelWhenFinishNow = string.Empty;
        private TID _buildingToBuild;
        /// <summary>
        /// When false, init adds no transitions out of tut2, so the finish-now branch from tut2
        /// onward is never wired.
        /// </summary>
        private bool _hasFinishNow;
        /// <summary>
        /// Used only by tut7, which receives this count together with the building TID.
        /// </summary>
        private int _numberOfBuildings;

        public TutFSMHBuildBuilding( UserHelperStateMachine machine, TID buildingToBuild, string modelWhenShop = "", string modelWhenPlacing = "", string modelWhenFinishNow = "", int numberOfBuildings = 1, bool hasFinishNow = false )
            : base( machine )
        {
            _modelWhenShop = modelWhenShop;
            _modelWhenPlacing = modelWhenPlacing;
            _modelWhenFinishNow = modelWhenFinishNow;

            _buildingToBuild = buildingToBuild;
            _numberOfBuildings = numberOfBuildings;
            _hasFinishNow = hasFinishNow;
        }

        public override void init()
        {
            //			create FSM
            BuildingModel buildingModel = BaseModel<BuildingModel>.getByTID( _buildingToBuild );
            string buttonShopCreateBuildings = "ShopButton";
            // The category button name comes from the building class; a BuildingClass of X yields
            // the GameObject name "XCategory".
            string buttonCategoryToSearch = buildingModel.BuildingClass + "Category";
            // The shop item is found by its localized display name followed by " Shop", so it
            // depends on the current text table.
            string buttonToBuildBuono = TextModel.findByNameAndReplaceLbs( buildingModel.getNameTID() ) + " Shop";
            string buttonToBuild = "ConstructionAcceptSprite/Button";
            // The arrow for tut3 targets the GameObject named after the building model itself.
            string buttonCollectResources = buildingModel.Name;
            string buttonFinishNow = "FinishNowButton";
            // These are mutated before each arrow state is built. Vector2 is a struct, so every
            // constructor gets a copy of the values at that moment, and later Set calls do not
            // change earlier states.
            Vector2 arrowMovement = new Vector2();
            Vector2 arrowOffset = new Vector2();
            float arrowRotation = 0f;
            GUIManager.EDialogs shopDialog = GUIManager.EDialogs.Shop;
            GUIManager.EDialogs specificShopDialog = GUIManager.EDialogs.ShopDialog;

            // Passed to tut3 and tut4, so their finish calls hideArrow and hideScreenCharacter
            // with false.
            bool forceWhenHide = false;

            // activate all buttons to popup
            SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().enableButtonForBuilding( _buildingToBuild );
            SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().enableButtonFuncionality( GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW );

            //activate buttons in shop to create tutorial building
            SingletonMono<GUIManager>.Instance.getGUIDialogContent( GUIManager.EDialogs.Shop ).GetComponent<GUIShop>().allowAllCategories( false );
            SingletonMono<GUIManager>.Instance.getGUIDialogContent( GUIManager.EDialogs.Shop ).GetComponent<GUIShop>().allowSomeCategories( buildingModel.BuildingClass );

            // Marks the tutorial building in the shop dialog; finish clears it with TID_NONE.
            SingletonMono<GUIManager>.Instance.getGUIDialogContent( GUIManager.EDialogs.ShopDialog ).GetComponent<GUIShopDialog>().setTutorialBuilding( true, _buildingToBuild );


            // first open Shop
            arrowOffset.Set( -1f, 1f );
            arrowRotation = 45;
            arrowMovement.Set( -30, 30f );
            TutorialFSMState tutShop1 = new TutFSMSArrowOnTransform( _stateMachine, buttonShopCreateBuildings, true, arrowOffset, arrowMovement, arrowRotation, true, _modelWhenShop );
            TutFSMTIsDialogOpened tutShop2 = new TutFSMTIsDialogOpened( _stateMachine, shopDialog );

            arrowOffset.Set( 0f, 0f );
            TutorialFSMState tutShop3 = new TutFSMSArrowOnTransform( _stateMachine, buttonCategoryToSearch, true, arrowOffset, default( Vector2 ), 0, true );
            TutFSMTIsDialogOpened tutShop4 = new TutFSMTIsDialogOpened( _stateMachine, specificShopDialog );

            arrowOffset.Set( .10f, .3f );
            arrowRotation = -45;
            arrowMovement.Set( 30, 30f );
            TutorialFSMState tutShop5 = new TutFSMSArrowOnTransform( _stateMachine, buttonToBuildBuono, true, arrowOffset, arrowMovement, arrowRotation, true );
            TutFSMTIsBuildingBeingCreated tutShop6 = new TutFSMTIsBuildingBeingCreated( _stateMachine );

            // then place building
            arrowOffset.Set( 0f, 0.5f );
            TutorialFSMState tut1 = new TutFSMSArrowOnTransform( _stateMachine, buttonToBuild, false, arrowOffset, default( Vector2 ), 0, true, _modelWhenPlacing );
            TutFSMTIsBuildingBeingBuilt tut2 = new TutFSMTIsBuildingBeingBuilt( _stateMachine, _buildingToBuild );
            arrowOffset.Set( 0f, 1f );
            TutorialFSMState tut3 = new TutFSMSArrowOnTransform( _stateMachine, buttonCollectResources, false, arrowOffset, default( Vector2 ), 0, true, _modelWhenFinishNow, forceWhenHide );
            arrowOffset.Set( 0f, 0.5f );
            TutorialFSMState tut4 = new TutFSMSArrowOnTransform( _stateMachine, buttonFinishNow, false, arrowOffset, default( Vector2 ), 0, true, _modelWhenFinishNow, forceWhenHide );
            TutFSMTIsSomeGuiOpened tut5 = new TutFSMTIsSomeGuiOpened( _stateMachine );
            TutFSMSWaitUntilTransition tut6 = new TutFSMSWaitUntilTransition( _stateMachine );
            TutFSMTIsBuildingBuilt tut7 = new TutFSMTIsBuildingBuilt( _stateMachine, _buildingToBuild, _numberOfBuildings );

            TutFSMTIsNoneGuiOpened tut8 = new TutFSMTIsNoneGuiOpened( _stateMachine );
            TutFSMTIsNoneGuiOpened tut9 = new TutFSMTIsNoneGuiOpened( _stateMachine );
            TutFSMTIsBuildingBeingCreatedCanceled tut10 = new TutFSMTIsBuildingBeingCreatedCanceled( _stateMachine );

            TutFSMTIsBuildingNoSelected tut11 = new TutFSMTIsBuildingNoSelected( _stateMachine, _buildingToBuild );
            TutFSMTIsBuildingSelected tut12 = new TutFSMTIsBuildingSelected( _stateMachine, _buildingToBuild );

            // Main shop path: tutShop1 to tutShop2 to tutShop3 to tutShop4 to tutShop5 to
            // tutShop6, then tut1 for placing.
            setFirstState( tutShop1 );
            tutShop1.addTransition( tutShop2 );
            tutShop2.setNextState( tutShop3 );
            tutShop3.addTransition( tutShop4 );
            // tut8 is reachable from both the category arrow and the item arrow, and it sends the
            // flow back to the shop button arrow.
            tutShop3.addTransition( tut8 );
            tutShop4.setNextState( tutShop5 );
            tut8.setNextState( tutShop1 );
            tutShop5.addTransition( tutShop6 );
            // From the item arrow, tutShop2 leads back to the category arrow.
            tutShop5.addTransition( tutShop2 );
            tutShop5.addTransition( tut8 );
            tutShop6.setNextState( tut1 );

            tut1.addTransition( tut2 );
            // tut10 restarts the whole shop sequence. tut7 is offered from every arrow state after
            // placing, and no next state is set for it here.
            tut1.addTransition( tut10 );
            tut1.addTransition( tut7 );
            tut10.setNextState( tutShop1 );
            if( _hasFinishNow )
            {
                // Finish-now branch: after tut2, the arrow points at the finish-now button.
                tut2.setNextState( tut4 );
                tut4.addTransition( tut5 );
                tut4.addTransition( tut11 );
                tut4.addTransition( tut7 );

                // If the building gets deselected (tut11), the arrow moves to the building itself
                // (tut3). Reselecting it (tut12) returns the arrow to the finish-now button.
                tut11.setNextState( tut3 );
                tut3.addTransition( tut12 );
                tut3.addTransition( tut7 );

                tut12.setNextState( tut4 );

                // tut5 leads to tut6, which either reaches tut7 or, through tut9, returns to the
                // finish-now arrow.
                tut5.setNextState( tut6 );
                tut6.addTransition( tut7 );
                tut6.addTransition( tut9 );
                tut9.setNextState( tut4 );
            }
        }

        public override void finish()
        {
            // Closes any popup or confirmation left open by the tutorial steps before the unlocks
            // are reverted.
            if( SingletonMono<GUIManager>.Instance.isSomePopUpOpen() )
            {
                SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
            }
            if(SingletonMono<BothGUIManager>.Instance.getConfirmationDialog().gameObject.activeSelf )
            {
                SingletonMono<BothGUIManager>.Instance.getConfirmationDialog().hide();
            }
            SingletonMono<TutorialManager>.Instance.hideArrow( true );
            SingletonMono<TutorialManager>.Instance.hideScreenCharacter( true, true );
            // Reverses the button unlocking done at the start of init, passing false to both
            // calls.
            SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().showButtonsForAllBuildings( false );
            SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().enableAllButtonFuncionality( false );
            SingletonMono<GUIManager>.Instance.getGUIDialogContent( GUIManager.EDialogs.Shop ).GetComponent<GUIShop>().allowAllCategories( true );
            SingletonMono<GUIManager>.Instance.getGUIDialogContent( GUIManager.EDialogs.ShopDialog ).GetComponent<GUIShopDialog>().setTutorialBuilding( false, TID.TID_NONE );
            SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().unselectAll();
        }
    }
}
