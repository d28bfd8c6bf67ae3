/*
 * Receives the server's answer to an opponent request (OpponentRequestDispatcher).
 */
public interface OpponentRequestHandler
{
	void oncomplete(Prot2D.Game.ClientAction cl);
}
