using System.Collections.Generic;

namespace Casino.TaLa
{
    /// <summary>
    /// Một cách xếp bài: các phỏm, các cạ (2 lá chờ thành phỏm) và bài lẻ.
    /// </summary>
    public class CardSort
    {
        public List<List<int>> Phom = new List<List<int>>();
        public List<List<int>> Ca = new List<List<int>>();
        public List<int> Le = new List<int>();
    }
}
