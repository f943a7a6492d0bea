/*
 * Sam Loc seat keeping hand card values, emptied with a new list on leave.
 */
using System.Collections.Generic;

namespace Casino.SamLoc
{
    public class Player : BasePlayer
    {
        public List<int> CardInHand = new List<int>(); // bài trên tay

        public override void Leave()
        {
            CardInHand = new List<int>();
            base.Leave();
        }
    }
}
