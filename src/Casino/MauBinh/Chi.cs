/*
 * Models one hand segment as a pair type plus a list of card numbers, and ranks two segments
 * against each other. A card's rank is its number divided by four and rounded up, so cards 1–4
 * share rank 1 and cards 53–56 share rank 14, and suit never affects comparison. CompareTo orders
 * by pair type first, then walks both hands in the order SapXep returns. SapXep puts the cards
 * that form the pattern first and the leftover cards after them. The comparison operators are
 * built on CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



namespace Casino.MauBinh
{
    public class Chi : IComparable<Chi>
    {
        /// <summary>
        /// Compared through the enum's underlying value, so the declaration order of PairType sets
        /// which pattern beats which.
        /// </summary>
        public PairType pairType;
        public List<int> cardList;
        /// <summary>
        /// An empty segment starts as MAU_THAU with no cards.
        /// </summary>
        public Chi()
        {
            pairType = PairType.MAU_THAU;
            cardList = new List<int>();
        }
        /// <summary>
        /// Copies the list, so later changes to the caller's list do not reach this segment.
        /// </summary>
        public Chi(PairType pt, List<int> list)
        {
            pairType = pt;
            cardList = new List<int>(list);
        }

        /// <summary>
        /// So sánh 2 chi với nhau
        /// Hàm bắt buộc với IComparable
        /// </summary>
        public int CompareTo(Chi other)
        {
            int result = 0;

            // A different pair type decides the result without looking at any card.
            result = pairType.CompareTo(other.pairType);
            if (result != 0)
                return result;

            // Only the shorter hand's length is walked, so a three-card and a five-card segment of
            // the same type compare on their first three ranks.
            int Min = cardList.Count;
            if (Min > other.cardList.Count)
                Min = other.cardList.Count;

            // Both hands are reordered so the pattern's ranks are compared before the leftover
            // cards. With two DOI hands whose pairs are rank 9 and rank 7, the first step returns
            // a positive result.
            List<int> MyCardList = this.SapXep();
            List<int> YourCardList = other.SapXep();
            for (int i = 0; i < Min; i++)
            {
                int Myvalue = (int)Math.Ceiling(MyCardList[i] / 4f);
                int Yourvalue = (int)Math.Ceiling(YourCardList[i] / 4f);
                result = Myvalue.CompareTo(Yourvalue);
                if (result != 0)
                    return result;
            }

            // Hands with the same type and the same rank at every compared position are equal,
            // even when their suits differ.
            return 0;
        }

        /// <summary>
        /// These override statements permit easy, readable code that uses these comparison operators:
        /// c1 > c2
        /// </summary>
        public static bool operator >(Chi c1, Chi c2)
        {
            // Only < and > are defined, so == between two segments still compares references. A
            // null left operand throws when CompareTo is called.
            if (c1.CompareTo(c2) > 0)
                return true;
            return false;
        }

        /// <summary>
        /// c1 < c2 
        /// </summary>
        public static bool operator <(Chi c1, Chi c2)
        {
            if (c1.CompareTo(c2) < 0)
                return true;
            return false;
        }

        /// <summary>
        /// Sap xep quan bai trong tay cua 1 chi
        /// Sap xep theo dang bui
        /// </summary>
        public List<int> SapXep()
        {
            // The copy is sorted high to low, so cardList itself keeps its order. Every branch
            // below then reorders this descending copy.
            List<int> CopyCard = new List<int>(cardList);
            CopyCard.Sort();
            CopyCard.Reverse();
            List<int> Slot = new List<int>();
            switch (this.pairType)
            {
                case PairType.SANH:
                case PairType.THUNG_PHA_SANH:
                    // The highest card is moved to the end when it is above 52 and the lowest is
                    // below 9. Example: 54,20,15,12,7 has ranks 14,5,4,3,2 and becomes
                    // 20,15,12,7,54, so the hand is compared from rank 5.
                    if (CopyCard[0] > 52 && CopyCard[4] < 9)
                        Slot = new List<int>() { CopyCard[1], CopyCard[2], CopyCard[3], CopyCard[4], CopyCard[0] };
                    else
                        Slot = CopyCard;
                    break;
                case PairType.TU_QUY:
                    // When the top four share a rank, the leftover card is already last. Otherwise
                    // the single highest card is the leftover, and it is moved behind the four.
                    if ((int)Math.Ceiling(CopyCard[0] / 4f) == (int)Math.Ceiling(CopyCard[3] / 4f))
                        Slot = CopyCard;
                    else
                        Slot = new List<int>() { CopyCard[1], CopyCard[2], CopyCard[3], CopyCard[4], CopyCard[0] };
                    break;
                case PairType.CU_LU:
                    // When the top three match, the triple is already first. Otherwise the pair is
                    // higher, so the triple at positions 2–4 is put ahead of it.
                    if ((int)Math.Ceiling(CopyCard[0] / 4f) == (int)Math.Ceiling(CopyCard[2] / 4f))
                        Slot = CopyCard;
                    else
                        Slot = new List<int>() { CopyCard[2], CopyCard[3], CopyCard[4], CopyCard[0], CopyCard[1] };
                    break;
                case PairType.THUNG:
                    Slot = CopyCard;
                    break;
                case PairType.SAM_CO:

                    // A three-card segment is the triple itself. In five cards the triple sits at
                    // positions 0–2, 1–3 or 2–4, and the two leftover cards follow it in
                    // descending order.
                    if (CopyCard.Count == 3)
                        Slot = CopyCard;
                    else if ((int)Math.Ceiling(CopyCard[0] / 4f) == (int)Math.Ceiling(CopyCard[2] / 4f))
                        Slot = CopyCard;
                    else
                    {
                        if ((int)Math.Ceiling(CopyCard[1] / 4f) == (int)Math.Ceiling(CopyCard[3] / 4f))
                            Slot = new List<int>() { CopyCard[1], CopyCard[2], CopyCard[3], CopyCard[0], CopyCard[4] };
                        else
                            Slot = new List<int>() { CopyCard[2], CopyCard[3], CopyCard[4], CopyCard[0], CopyCard[1] };
                    }
                    break;
                case PairType.THU:
                    // Two pairs can leave the single card at position 4, 2 or 0. Each layout
                    // yields the higher pair, then the lower pair, then the single card.
                    if ((int)Math.Ceiling(CopyCard[0] / 4f) == (int)Math.Ceiling(CopyCard[1] / 4f) && (int)Math.Ceiling(CopyCard[2] / 4f) == (int)Math.Ceiling(CopyCard[3] / 4f))
                    {
                        if (CopyCard[0] > CopyCard[2])
                            Slot = CopyCard;
                        else
                            Slot = new List<int>() { CopyCard[2], CopyCard[3], CopyCard[0], CopyCard[1], CopyCard[4] };
                    }
                    else if ((int)Math.Ceiling(CopyCard[0] / 4f) == (int)Math.Ceiling(CopyCard[1] / 4f) && (int)Math.Ceiling(CopyCard[3] / 4f) == (int)Math.Ceiling(CopyCard[4] / 4f))
                    {
                        if (CopyCard[0] > CopyCard[3])
                            Slot = new List<int>() { CopyCard[0], CopyCard[1], CopyCard[3], CopyCard[4], CopyCard[2] };
                        else
                            Slot = new List<int>() { CopyCard[3], CopyCard[4], CopyCard[0], CopyCard[1], CopyCard[2] };
                    }
                    else
                    {
                        if (CopyCard[1] > CopyCard[3])
                            Slot = new List<int>() { CopyCard[1], CopyCard[2], CopyCard[3], CopyCard[4], CopyCard[0] };
                        else
                            Slot = new List<int>() { CopyCard[3], CopyCard[4], CopyCard[1], CopyCard[2], CopyCard[0] };
                    }
                    break;
                case PairType.DOI:
                    // The pair is moved to the front and the other cards follow it high to low.
                    // The five-card path reads index 4, so it expects five cards.
                    if (CopyCard.Count == 3)
                    {
                        if ((int)Math.Ceiling(CopyCard[0] / 4f) == (int)Math.Ceiling(CopyCard[1] / 4f))
                            Slot = CopyCard;
                        else
                            Slot = new List<int>() { CopyCard[1], CopyCard[2], CopyCard[0] };
                    }
                    else
                    {
                        if ((int)Math.Ceiling(CopyCard[0] / 4f) == (int)Math.Ceiling(CopyCard[1] / 4f))
                            Slot = CopyCard;
                        else if ((int)Math.Ceiling(CopyCard[1] / 4f) == (int)Math.Ceiling(CopyCard[2] / 4f))
                            Slot = new List<int>() { CopyCard[1], CopyCard[2], CopyCard[0], CopyCard[3], CopyCard[4] };
                        else if ((int)Math.Ceiling(CopyCard[2] / 4f) == (int)Math.Ceiling(CopyCard[3] / 4f))
                            Slot = new List<int>() { CopyCard[2], CopyCard[3], CopyCard[0], CopyCard[1], CopyCard[4] };
                        else
                            Slot = new List<int>() { CopyCard[3], CopyCard[4], CopyCard[0], CopyCard[1], CopyCard[2] };
                    }
                    break;
                case PairType.MAU_THAU:
                    Slot = CopyCard;
                    break;
            }
            // Cases that read index 3 or 4 need five cards, and any pair type without a case
            // returns an empty list.
            return Slot;
        }

    }



}
