/*
 * Shows one daily reward tile and plays its highlight animation. Setup decides from the account's
 * days in game whether the tile is available, and shows the amount and icon of the first non-zero
 * reward kind. RunAnimation plays the tile's tweens and stores a callback, which
 * OnAnimationFinished hands back to the caller, as DailyRewardsListUI uses to step through its
 * tiles. Update replays the animation if the tweener stops while a callback is still pending.
 */
using System;
using SelroVan.GameData;

public class DailyRewardContainerUI : UnityEngine.MonoBehaviour {

    public UILabel rewardText;
    public UILabel loginNumText;
    public UnityEngine.GameObject iconCredits;
    public UnityEngine.GameObject iconParts;
    public UnityEngine.GameObject iconReviveRunes;
    public UnityEngine.GameObject iconCraftRunes;
    public UnityEngine.GameObject iconBoosters;
    public UnityEngine.GameObject unavailableOverlay;

    private int _rewardId = 0;
    private Action<DailyRewardContainerUI> _onAnimationFinished;
    private UITweener _tweener;
    private bool _isAvailable = true;

    void Awake()
    {
        _tweener = GetComponent<UITweener>();
        if (_tweener == null)
        {
            // Without a tweener the component is disabled, so Update never runs.
            this.enabled = false;
            Log.Error("Missing tweener");
        }
    }

    void Update()
    {
        if (_tweener == null)
        {
            this.enabled = false;
            return;
        }
        // The tweener stopped while the callback was still pending, so the animation is played
        // again with the same callback.
        if (_onAnimationFinished != null && !_tweener.enabled)
        {
            Action<DailyRewardContainerUI> animationFinishedHandler = _onAnimationFinished;
            _onAnimationFinished = null;
            RunAnimation(animationFinishedHandler);
        }
    }

    public void Setup(DailyRewardData rewardData, AccountData account)
    {
        if(account == null || rewardData == null)
        {
            // A tile with missing data is hidden rather than shown empty.
            this.gameObject.SetActive(false);
            Log.Debug("Null parameters: reward: " + (rewardData == null) + " account: " + (account == null));
            return;
        }

        _rewardId = rewardData.id;
        // expirationDays of 0 means no expiry. Example: requiredDays 3 and expirationDays 7 make
        // the tile available on days 3 through 6 only.
        _isAvailable = account.daysInGame >= rewardData.requiredDays 
            && (rewardData.expirationDays == 0 || account.daysInGame < rewardData.expirationDays);

        UIUtils.SetActive(unavailableOverlay, !_isAvailable);

        // All icons are hidden first so that only the chosen kind's icon is visible.
        UIUtils.SetActive(iconCredits, false);
        UIUtils.SetActive(iconParts, false);
        UIUtils.SetActive(iconReviveRunes, false);
        UIUtils.SetActive(iconCraftRunes, false);
        UIUtils.SetActive(iconBoosters, false);

        string rewardTextValue = string.Empty;
        // Only the first non-zero kind is shown, in the order credits, parts, revive runes, craft
        // runes, boosters; if all are zero the text is empty and no icon shows.
        if (rewardData.credits != 0)
        {
            rewardTextValue = rewardData.credits.ToString();
            UIUtils.SetActive(iconCredits, true);
        }
        else if (rewardData.parts != 0)
        {
            rewardTextValue = rewardData.parts.ToString();
            UIUtils.SetActive(iconParts, true);
        }
        else if (rewardData.reviveRunes != 0)
        {
            rewardTextValue = rewardData.reviveRunes.ToString();
            UIUtils.SetActive(iconReviveRunes, true);
        }
        else if (rewardData.craftRunes != 0)
        {
            rewardTextValue = rewardData.craftRunes.ToString();
            UIUtils.SetActive(iconCraftRunes, true);
        }
        else if (rewardData.boosters != 0)
        {
            rewardTextValue = rewardData.boosters.ToString();
            UIUtils.SetActive(iconBoosters, true);
        }
        
        rewardText.text = rewardTextValue;
        if (loginNumText != null)
        {
            loginNumText.text = LocalizationUtils.LocalizeText("label_daily_logins_num", rewardData.requiredDays);
            // The required login count is shown only on tiles that are not yet available.
            loginNumText.gameObject.SetActive(!_isAvailable);
        }
    }

    public int GetRewardId()
    {
        return _rewardId;
    }

    public bool IsAvailable()
    {
        return _isAvailable;
    }

    public void RunAnimation(Action<DailyRewardContainerUI> onAnimationFinished = null, float increaseTweenDuration = 0f)
    {
        if (_tweener != null)
        {
            // The increase adds up across calls, so each call with a positive value makes this
            // tile's tweens slower for good.
            _tweener.duration += increaseTweenDuration;
        }
        UIUtils.PlayTweens(this.gameObject);
        _onAnimationFinished = onAnimationFinished;
        UIPlaySound playSound = GetComponent<UIPlaySound>();
        if(playSound != null)
        {
            playSound.Play();
        }
    }

    public void OnAnimationFinished()
    {
        // The handler is cleared before the call, so a handler that calls RunAnimation again on
        // this tile (the only one available) keeps its new callback.
        if (_onAnimationFinished != null)
        {
            Action<DailyRewardContainerUI> handler = _onAnimationFinished;
            _onAnimationFinished = null;
            handler(this);
        }
    }
}
