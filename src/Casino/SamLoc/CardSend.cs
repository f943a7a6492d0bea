/*
 * A plain holder for three ints: a card to send, a target player number and an IndexOfPhom value.
 */
namespace Casino.SamLoc
{
    public class CardSend
    {
        public int CardToSend;
        public int SendToNoPlayer;
        public int IndexOfPhom;

        public CardSend()
        {
            // -1 in each field marks it as unset.
            CardToSend = -1;
            SendToNoPlayer = -1;
            IndexOfPhom = -1;
        }

        public CardSend(int cardtosend, int sendtoplayer, int indexofphom)
        {
            CardToSend = cardtosend;
            SendToNoPlayer = sendtoplayer;
            IndexOfPhom = indexofphom;
        }

        public override string ToString()
        {
            // Fields are joined in declaration order, e.g. "12, 2, 0".
            return CardToSend + ", " + SendToNoPlayer + ", " + IndexOfPhom;
        }
    }
}
