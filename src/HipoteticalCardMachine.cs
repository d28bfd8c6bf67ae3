/*
 * Returns footman then archer, whatever cardCount is passed.
 */
using EvtaDor.Quality;

public class HipoteticalCardMachine
{
    public HipoteticalCardMachine() { }

    public static TID[] transformIntoGameCards(int cardCount)
    {
        TID[] cards = new TID[2];
        cards[0] = TID.TID_FOOTMAN;
        cards[1] = TID.TID_ARCHER;
        return cards;
    }
}
