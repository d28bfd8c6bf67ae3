/*
 * Comparison operators, evaluated by ComparationUtils.compare and by TileUtils' range tests.
 */
public enum Comparation
{
	less,
	lessOrEqual,
	equal,
	greater,
	greaterEqual,
	noEqual
}
