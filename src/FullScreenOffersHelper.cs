/*
 * Limits how often full-screen offers may appear. After OnFullScreenOfferShown, offers are refused
 * until 30 minutes have passed. They are also refused until the tutorial is fully completed. Awake
 * starts the clock but leaves offers allowed.
 */
using System;
using UnityEngine;

public class FullScreenOffersHelper : SingletonCrossScene<FullScreenOffersHelper> {

    private DateTime _lastOfferShownTime;
    private bool _canShowOffer = true;

    private double _minutesBetweenOffers = 30.0;

    void Awake() {
        _canShowOffer = true;
        _lastOfferShownTime = DateTime.Now;
    }

    public void OnFullScreenOfferShown() {
        _canShowOffer = false;
        _lastOfferShownTime = DateTime.Now;
    }

    public bool CanShowFullScreenOffer() {
        if (!_canShowOffer) {
            DateTime currentTime = DateTime.Now;
            TimeSpan timeSpan = currentTime.Subtract(_lastOfferShownTime);
            // Once the gap has passed, the flag stays true and the clock is not read again until
            // the next OnFullScreenOfferShown.
            _canShowOffer = timeSpan.TotalMinutes >= _minutesBetweenOffers;
        }
        return _canShowOffer && Utils.IsTutorialCompletedTotally();
    }

}
