/*
 * Builds one tile per DailyRewardsDB entry and runs a roulette-like highlight across them. Each
 * tile's animation end calls OnContainerAnimationFinished, which moves on to the next available
 * tile, wrapping at the end. After StopOnReward, each step adds 0.02 to the tween duration. Once a
 * full lap has passed since then, the roulette stops on the target reward or when the added
 * duration reaches 0.5. It ends by playing the target tile, filling finalReward and showing the
 * reward panel.
 */
using System;
using System.Collections.Generic;
using SelroVan.GameData;

public class DailyRewardsListUI : UnityEngine.MonoBehaviour
{
    public DailyRewardContainerUI containerPrefab;
    public UIGridCentered rewardsGrid;
    public UnityEngine.GameObject button;

    public UIPanel rewardPanel;
    public DailyRewardContainerUI finalReward;
    /// <summary>
    /// Extra tween duration added per step once stopping has begun.
    /// </summary>
    private const float TWEEN_DURATION_INCREMENT = 0.02f;
    /// <summary>
    /// Once the added duration reaches this, the roulette stops at the end of a full lap even if it
    /// is not on the target; about 25 steps after StopOnReward.
    /// </summary>
    private const float TWEEN_DURATION_BREAK = 0.5f;


    private List<DailyRewardContainerUI> _containers = new List<DailyRewardContainerUI>();
    private bool _startStopping = false;
    private bool _firstRoundEnded = false;
    /// <summary>
    /// Index reached when stopping began; -1 until then.
    /// </summary>
    private int _startStoppingContainerIndex;
    private int _stopOnRewardWithId;
    private float _tweenDuration = 0f;

    public void Init(AccountData account)
    {
        if (account == null)
        {
            return;
        }

        if (_containers != null)
        {
            // Tiles from an earlier Init are destroyed and all roulette state is reset, so Init
            // can be called again.
            _containers.ForEach(obj => UnityEngine.Object.DestroyImmediate(obj.gameObject));
            _containers.Clear();
        }

        _startStopping = false;
        _firstRoundEnded = false;
        _startStoppingContainerIndex = -1;
        _stopOnRewardWithId = -1;
        _tweenDuration = 0f;

        foreach (DailyRewardData reward in DailyRewardsDB.Iterator())
        {
            DailyRewardContainerUI reward_instance = UnityEngine.Object.Instantiate(containerPrefab);
            reward_instance.gameObject.ParentTo(rewardsGrid.transform);
            reward_instance.name = "reward_container_" + reward.id;
            reward_instance.Setup(reward, account);
            _containers.Add(reward_instance);
        }

        rewardsGrid.repositionNow = true;
    }

    public void Close()
    {
        UIUtils.SetActive(gameObject, false);
        UIUtils.SetActive(rewardPanel.gameObject, false);
    }

    public void RunAnimation()
    {
        // A null container is not in the list, so FindIndex gives -1 and the roulette starts from
        // the first available tile.
        OnContainerAnimationFinished(null);
        if (button != null)
        {
            UIUtils.SetActive(button, false);
        }
    }

    public void StopOnReward(int rewardId)
    {
        // Only the first call sets the target; later calls are ignored until Init resets the
        // state.
        if (_startStopping) {
            return;
        }

        _startStopping = true;
        _stopOnRewardWithId = rewardId;
        _tweenDuration = 0f;
    }

    private void OnContainerAnimationFinished(DailyRewardContainerUI container)
    {
        if (_containers != null)
        {
            // With one tile or none, nothing is animated.
            if (_containers.Count > 1)
            {
                int currentContainerIndex = _containers.FindIndex(o => o == container);
                int nextContainerIndex = 0;
                int loopsCount = 0;
                nextContainerIndex = currentContainerIndex + 1;
                // Skips unavailable tiles and wraps to 0 past the end. The count caps the search
                // at 100 steps, so with no available tile the index ends on an unavailable one.
                while(nextContainerIndex < 0 || nextContainerIndex >= _containers.Count || !_containers[nextContainerIndex].IsAvailable())
                {
                    nextContainerIndex++;
                    if(nextContainerIndex >= _containers.Count)
                    {
                        nextContainerIndex = 0;
                    }
                    if(nextContainerIndex < 0)
                    {
                        nextContainerIndex = _containers.Count - 1;
                    }
                    loopsCount++;
                    if (loopsCount > 100) {
                        break;
                    }
                }
                
                // Checked before the index is recorded below, so a lap counts only when the
                // roulette comes back to where stopping began.
                if (!_firstRoundEnded && _startStoppingContainerIndex != -1 && _startStoppingContainerIndex == nextContainerIndex)
                {
                    _firstRoundEnded = true;
                }

                if (_startStopping && _startStoppingContainerIndex == -1)
                {
                    _startStoppingContainerIndex = nextContainerIndex;
                }

                if(nextContainerIndex >= 0 && nextContainerIndex < _containers.Count)
                {
                    // Since && binds tighter than ||, the roulette goes on while the lap is not
                    // done, or while the tile is not the target and the added duration is still
                    // below 0.5.
                    if (!_firstRoundEnded || _containers[nextContainerIndex].GetRewardId() != _stopOnRewardWithId && _tweenDuration < TWEEN_DURATION_BREAK)
                    {
                        if (_startStopping)
                        {
                            _tweenDuration += TWEEN_DURATION_INCREMENT;
                        }
                        // The tile adds the current _tweenDuration to its own tween duration, so
                        // the steps slow down.
                        _containers[nextContainerIndex].RunAnimation(OnContainerAnimationFinished, _tweenDuration);
                        return;
                    }
                    else
                    {
                        nextContainerIndex = _containers.FindIndex(r => r.GetRewardId() == _stopOnRewardWithId);
                        // A missing target gives -1, which is clamped to the first tile.
                        nextContainerIndex = GameUtils.Clamp(nextContainerIndex, 0, _containers.Count);
                        // No callback is passed, so the chain of steps ends here.
                        _containers[nextContainerIndex].RunAnimation();

                        finalReward.Setup(DailyRewardsDB.Get(_stopOnRewardWithId), ServerRequest.account);
                        TweenPosition tweenPos = finalReward.GetComponent<TweenPosition>();
                        if (tweenPos != null)
                        {
                            // finalReward's tween starts from the landing tile's position.
                            tweenPos.from = _containers[nextContainerIndex].transform.localPosition;
                        }
                        UIUtils.SetActive(rewardPanel.gameObject, true);
                    }
                }
            }
        }
    }
}
