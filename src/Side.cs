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
	all_sides 				= 510 // 255 << 1
}
