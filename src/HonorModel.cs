/*
 * Holds honor rank rows with display names and an RGB color. It picks the current or next rank for
 * a points total by scanning the rows in table order. It also converts between honor and gem
 * indices, with one gem index for every four honor indices.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HonorModel : BaseModel<HonorModel> {

	public	const 	byte 	GEMS_FREQ	=	4; // 1 gem each GEMS_FREQ honor increments

	public 	string Name;
	public 	int Points;
	public  bool IsGemsType;
	public 	string LevelBadgeExportName;
	public 	string LevelBadgeExportNameBase;
	public 	string THDecMiddleExportName;
	public 	string THDecTopExportName;
	public 	string THDecBackExportName;
	public 	string THDecExportNameBase;
	public  int GemsAmount;
	public  string RewardName;
	public	string TitleText;
	public	int RedColor;
	public	int GreenColor;
	public	int BlueColor;

	public Color getColor() {
		return new Color(RedColor / 255.0f, GreenColor / 255.0f, BlueColor / 255.0f);
	}

	public static HonorModel getHonorModel(int points) {
		HonorModel[] honorModels = HonorModel.getAllExcelRows();
		int i;
		for(i=0; i<honorModels.Length; i++){
			// This assumes the rows ascend by Points, because the first row whose threshold
			// exceeds points ends the scan. For example, thresholds 0, 100 and 250 with 120 points
			// stop at row 2 and return row 1, and points below the first threshold return row 0.
			if(points < honorModels[i].Points){
				if(i == 0){
					return honorModels[0];				
				}else{
					return honorModels[i-1];
				}
			}
		}
		// This is reached only when points meet or pass every threshold, and it returns the last
		// row.
		return honorModels[i-1];
	}

	public static HonorModel getNextHonorModel(int points) {
		HonorModel[] honorModels = HonorModel.getAllExcelRows();		
		int i = 0;
		for(i=0; i<honorModels.Length; i++){
			if(points < honorModels[i].Points){
				if(i == 0){
					return honorModels[0];				
				}else{
					// This returns the row that first exceeds points, so 120 points gives the row
					// with threshold 250. At the top rank the loop ends and the last row is
					// returned.
					return honorModels[i];
				}				
			}
		}
		return honorModels[i-1];
	}
	
	public static int honorToGemsIndx(int honorIndx)
	{
		// Integer division maps honor indices 0 to 3 to gem index 0, and 4 to 7 to gem index 1.
		return honorIndx / HonorModel.GEMS_FREQ;
	}

	public static int gemsToHonorIndx(int gemsIndx)
	{
		return gemsIndx * HonorModel.GEMS_FREQ;
	}

	internal class HonorModelComp: IComparer<HonorModel> {
		#region IComparer<HonorModel> implementation
		public int Compare (HonorModel x, HonorModel y) {
			// Rows are ordered by ascending Points, with the difference reduced to -1, 0 or 1.
			int res = x.Points - y.Points;
			if(res > 0)
				return 1;
			if(res < 0)
				return -1;

			return res;
		}	
		#endregion
	}
}
