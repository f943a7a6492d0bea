/*
 * Groups one side's Phe value, its Tuong and an array of fifteen QuanCo slots.
 */
using UnityEngine;

namespace Casino.CoUp{
	public class cPhe   {
		public ePhe Phe;
		public Tuong qTuong;
		public QuanCo[] qCo = new QuanCo[15];	//max # of chess
		
		public cPhe(){
			
		}
	}
	
	
}
