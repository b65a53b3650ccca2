/*
 * Defines a cross-scene singleton whose public methods are entry points for showing ads and
 * handling ad provider callbacks. Every method body in this class is empty except
 * SPCheckUserAccount, which returns true. Calling any of these methods therefore has no effect.
 */
using UnityEngine;
using SelroVan.GameData;
using SelroVan;
using SelroVan.Operations;

public class AdsHelper : SingletonCrossScene<AdsHelper> 
{

    void Start () 
    {
	
	}
	
	void Update ()
    {
	
	}

    private void Awake()
    {
       
    }

    public void OnPlayerExitsLevel(bool isPvp , bool isUserWin)
    {
       
    }

    

    public void InitSP()
    {
       
    }

    public void ShowSPAds()
    {
        
    }

    public void ShowCBAds()
    {

    }

    public void OnReceiveADVResponse(AbstractResponse response)
    {
    }

    public void ShowAds(bool isPvp , bool isUserWin)
    {
    }

    public void OnAppPurchase()
    {
    }

    public void ShowFyberInterstitial()
    {
    }



    /// <summary>
    /// Always returns true; it takes no input and reads no state.
    /// </summary>
    private bool SPCheckUserAccount()
    {
        return true;
    }
    
    public void OnSPInterstitialResponseReceived(bool adsAvailable)
    {
    }

    public void OnSPInterstitialErrorReceived(string errorMessage)
    {
       
    }


    public void OnSPInterstitialStatusCloseReceived(string closeReason)
    {
    }

    public void OnSPInterstitialStatusErrorReceived(string errorMessage)
    {
       

    }
    

    private void OnSPException(string message)
    {
      
    }
	
}
