/// <summary>
/// Bit flags for eight sides, starting at bit 1 so NONE is zero; all_sides is 2+4+…+256 = 510.
/// Uppercase aliases reuse the same values, and each all_*_side joins three bits, e.g.
/// all_left_side = 2|256|32 = 290.
/// </summary>
public enum Side : short
{
	left_side 	      		= 1 << 1,
	right_side	      		= 1 << 2,			
	top_side 	      		= 1 << 3,
	bottom_side 		    = 1 << 4,
	bottom_left_side		= 1 << 5,
	bottom_right_side		= 1 << 6,
	top_right_side			= 1 << 7, 	
	top_left_side 			= 1 << 8,
	all_sides 				= 510, // 255 << 1

	// other names of the sides (walls), and the three sides of each edge
	NONE = 0,
	LEFT = left_side,
	RIGHT = right_side,
	UP = top_side,
	DOWN = bottom_side,
	LEFT_DOWN = bottom_left_side,
	RIGHT_DOWN = bottom_right_side,
	RIGHT_UP = top_right_side,
	LEFT_UP = top_left_side,
	all_left_side = left_side | top_left_side | bottom_left_side,
	all_right_side = right_side | top_right_side | bottom_right_side,
	all_top_side = top_side | top_left_side | top_right_side,
	all_bottom_side = bottom_side | bottom_left_side | bottom_right_side
}
