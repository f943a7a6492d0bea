using UnityEngine;

namespace Casino.VongQuayMM
{
    // Một ô trên vòng quay
    public class FortuneOption
    {
        public int id;
        public string type;
        public string name;
        public int qty;
        public Sprite sprite;
    }
}
