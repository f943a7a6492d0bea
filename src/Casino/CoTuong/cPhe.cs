using Casino.CoTuong;

namespace Casino.CoTuong
{
    public class cPhe
    {
        public ePhe Phe;//Phe Do hay Phe Den

        public Tuong qTuong;//Tuong

        public Sy[] qSy = new Sy[2];//Si

        public Tinh[] qTinh = new Tinh[2];//Tinh

        public Xe[] qXe = new Xe[2];//Xe

        public Phao[] qPhao = new Phao[2];//Phao

        public Ma[] qMa = new Ma[2];//Ma

        public Tot[] qTot = new Tot[5];//Tot

        public cPhe()
        {

        }
    };
}
