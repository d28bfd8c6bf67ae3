/*
 * A UI piece that shows a fill fraction on its filler image and plays a scale up-and-down
 * animation on each fill. Instances come from a Resources prefab through GetInstance.
 */
using UnityEngine;
using UnityEngine.UI;


	public class DiamondPiece : MonoBehaviour
	{
		public Image FillerImage;
		public Image BgImage;

		public DiamondPiece()
		{

		}

		public void Init(){
		}

		public void Fill(float amount)
		{
			// Unity Image fillAmount spans 0 to 1. Every call also queues a new scale animation on
			// this transform.
			this.FillerImage.fillAmount = amount;

			//Cocos2D hack
			Cocos2D.CCSequence sequence = ActionAnimLibrary.selectScaleUpDownAction();
			Singleton<Cocos2D.CCActionManagerBattle>.Instance.AddAction(sequence, this.transform, false);
		}

		public void SetSortingOrder(int sortingOrder){
			// Sorting is set on the Canvas attached to the filler image's parent, so both sorting
			// methods need that Canvas to exist.
			Canvas canvas = FillerImage.transform.parent.GetComponent<Canvas>() ;
			canvas.sortingOrder = sortingOrder;
		}

		public void SortingLayer(string sortingLayer){
			Canvas canvas = FillerImage.transform.parent.GetComponent<Canvas>() ;
			canvas.sortingLayerName = sortingLayer;
		}

		public static DiamondPiece GetInstance( )
		{
			// The path is relative to a Resources folder, and each call creates a new instance.
			Object prefab = Resources.Load<GameObject>("items/buildings/DiamondPiece");
			GameObject go = Object.Instantiate(prefab) as GameObject;
			DiamondPiece dp = go.GetComponent<DiamondPiece>();
			dp.Init();
			return dp;
		}
	}
