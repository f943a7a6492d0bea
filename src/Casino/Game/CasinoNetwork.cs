using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Sfs2X;
using Scripts.Network;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;

namespace Casino.Game
{
    /// <summary>
    /// Thực hiện việc kiểm tra mất kết nối internet
    /// </summary>
    public class CasinoNetwork : MonoBehaviour
    {
		/// <summary>
		/// The txt network.
		/// </summary>
	    public Text txtNetwork;
		/// <summary>
		/// The img signal.
		/// </summary>
	    public Image imgSignal;
	    
		/// <summary>
		/// The sfs.
		/// </summary>
		private SmartFox sfs;
		/// <summary>
		/// The ip addr.
		/// </summary>
		private string ipAddr;
		/// <summary>
		/// The c network.
		/// </summary>
		private Coroutine cNetwork;
		/// <summary>
		/// The time interval.
		/// </summary>
		private float timeInterval;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			Application.runInBackground = true;
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
        void Start()
        {			
			timeInterval = 60;
           
			if (GameUserData.IsAppInfo())
			{
				timeInterval = 5;
            }
			if(ConnectionManager.IsInitialized)
			{
				sfs = ConnectionManager.Connection;                                
				ipAddr = Network.player.ipAddress;

                if (cNetwork != null)
                {
                    this.StopCoroutine(cNetwork);
                }
                cNetwork = StartCoroutine(CheckNetworkChange());
            }
			
           

		}       

		/// <summary>
		/// Checks the network change.
		/// </summary>
		/// <returns>The network change.</returns>
		IEnumerator CheckNetworkChange()
        {
        	while(true)
			{
				string ip = Network.player.ipAddress;
				if(string.IsNullOrEmpty(ipAddr)){
					ipAddr = ip;
				}else if(!ipAddr.Equals(ip)){//network change ->back to login
					if(sfs != null){
						sfs.Disconnect();
						sfs = null;
					}
					AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
					yield break;
				}
				yield return new WaitForSeconds(timeInterval);
			}
        }
    }
}
