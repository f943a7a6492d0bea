/*
 * Pairs a card id with a HISTORY tag; the one-argument constructor defaults the tag to OPEN, and
 * CardId is a plain stored property with no validation or sprite loading, unlike Card.CardId.
 */
using UnityEngine;

namespace Casino.Chan
{
    public class CardHistory
    {
        public enum HISTORY { OPEN, TURN, GET_BACK, TURN_BACK };

        int cardId;
        public HISTORY History;

        public CardHistory(int id)
        {
            CardId = id;
            History = HISTORY.OPEN;
        }

        public CardHistory(int id, HISTORY history)
        {
            CardId = id;
            History = history;
        }

        public int CardId
        {
            get
            {
                return cardId;
            }
            set
            {
                cardId = value;
            }
        }
    }

}
