/*
 * Drives a unit's on-screen UI. A highlight renderer is turned toward the main camera every frame.
 * A floating stats panel is instantiated in Awake and parented under GameUI. OnUnitSetup creates
 * two entries in GameUI: an info panel and a turn-queue entry. The Update methods pass refreshes
 * to whichever of these three exist. OnEnable and OnDisable show and hide the stats, and disabling
 * also asks GameUI to remove the unit's info UI. OnUnitSetup reads _owner without a null check, so
 * Awake must have found a Unit first.
 */
using UnityEngine;

/// <summary>
/// Responsible for displaying unit HUD (stats display and highlighting)
/// </summary>
public class UnitHUD : MonoBehaviour
{
    #region Fields
    public GameObject highlight;
    public UnitStatsUI statsUiPrefab;
    public Vector3 statsOffset;
    public Vector3 statsMinScale;
    public Vector3 statsMaxScale;
    
    private UnitStatsUI _statsInstance;
    private Unit _owner;
    private UnitInfoUI _unitInfoInGameUI;
    private UnitInfoUI _unitInfoInQueue;
    private GameUI _gameUI;
    
    #endregion
    
    #region Unity
    
    private void Awake()
    {
        _owner = GetComponent<Unit>();
        if (_owner == null)
        {
            // Without a Unit, the component turns itself off and creates no UI.
            enabled = false;
            return;
        }

        SetHighlightVisible(false);

        GameUI gameUI = GetGameUI();
        if (statsUiPrefab != null && gameUI != null)
        {
            // The panel is copied from the prefab and placed under GameUI's transform, not under
            // the unit. That is why OnDestroy destroys it explicitly.
            _statsInstance = Instantiate(statsUiPrefab.gameObject).GetComponent<UnitStatsUI>();
            _statsInstance.SetOwner(_owner);
            _statsInstance.offset = statsOffset;
            _statsInstance.minScale = statsMinScale;
            _statsInstance.maxScale = statsMaxScale;
            Utils.ParentTo(_statsInstance.gameObject, gameUI.transform);
        }

        // Temp hack
        if (highlight != null && highlight.GetComponent<Renderer>().sharedMaterial.renderQueue == 3000)
        {
            highlight.GetComponent<Renderer>().sharedMaterial.renderQueue += 1; 
        }
    }

    private GameUI GetGameUI()
    {
        // FindObjectOfType searches the whole scene, so the result is cached. If nothing is found
        // the field stays null and the search is repeated on the next call.
        if (_gameUI == null)
        {
            _gameUI = (GameUI) FindObjectOfType(typeof(GameUI));
        }

        return _gameUI;
    }

    public void OnUnitSetup()
    {
        GameUI gameUI = GetGameUI();
        if (gameUI == null)
            return;

        // The slot order is 0 for the main hero and i + 1 for a mate found at position i in the
        // selected mates. For example, a unit whose type is selectedMates[1] gets 2. A unit not in
        // the list keeps 100.
        int index = 100;
        if (_owner.IsMainHero())
        {
            index = 0;
        }
        else
        {
            SelroVan.GameData.AccountData.PlayerUnits[] types = ServerRequest.account.selectedMates;
            for (int i = 0; i < types.Length; i++)
            {
                if (_owner.GetServerUnit().playerUnitType == types[i])
                {
                    index = i + 1;
                    break;
                }
            }
        }

        // Only units not controlled by AI get an info panel. Enemies pass side 1 and allies pass
        // side 0. Every unit gets a queue entry.
        if (!_owner.IsControllerByAi())
        {
            _unitInfoInGameUI = gameUI.CreateUnitInfoUI(_owner.IsEnemy() ? 1 : 0, index, _owner.name);
            if (_unitInfoInGameUI != null)
            {
                _unitInfoInGameUI.SetIsCurrentUnit(false);
                _unitInfoInGameUI.Setup(_owner);
            }
        }

        _unitInfoInQueue = gameUI.CreateUnitInQueue(index, _owner.name);
        if (_unitInfoInQueue != null)
        {
            _unitInfoInQueue.SetIsCurrentUnit(false);
            _unitInfoInQueue.Setup(_owner);
        }

    }

    void OnDestroy()
    {
        if (_statsInstance != null)
        {
            Destroy(_statsInstance.gameObject);
        }
    }

    void Update()
    {
        if (highlight == null || Camera.main == null)
        {
            // Nothing to face the camera this frame; the component stays on, since disabling it
            // would hide the stats and remove the unit's info panel.
            return;
        }

        Vector3 cameraLocation = Camera.main.transform.position;
        Quaternion pointingRotation = Utils.GetRotation(highlight.transform, cameraLocation);
        // The rotation is recomputed every frame from the camera's current position, so the
        // highlight keeps facing the camera as it moves.
        highlight.transform.rotation = pointingRotation;
    }

    void OnEnable()
    {
        SetStatsVisible(true);
    }

    void OnDisable()
    {
        SetStatsVisible(false);

        GameUI gameUI = GetGameUI();
        if (gameUI != null && _owner != null)
        {
            gameUI.KillUnitInfoUI(_owner);
        }
    }

    #endregion

    #region Functions
    public void SetHighlightVisible(bool visible)
    {
        if (highlight == null)
            return;

        // When MaterialManager exists, the material is switched to the enemy or ally version. When
        // it does not exist, the current material is kept. Visibility is set through the renderer,
        // not the object, so Update still turns the hidden highlight.
        if (MaterialManager.IsExists() && _owner != null)
        {
            Material material = _owner.IsEnemy() ? MaterialManager.Instance().highlightEnemy : MaterialManager.Instance().highlightAlly;
            if (material != null)
            {
                highlight.GetComponent<Renderer>().sharedMaterial = material;
            }
            else
            {
                Log.Error("Missing material for highlight current unit!");
            }
        }
        highlight.GetComponent<Renderer>().enabled = visible;
    }

    public void SetIsCurrentUnit(bool val)
    {
        if (_statsInstance != null)
            _statsInstance.SetIsCurrentUnit(val);

        if (_unitInfoInGameUI != null)
            _unitInfoInGameUI.SetIsCurrentUnit(val);

        if (_unitInfoInQueue != null)
            _unitInfoInQueue.SetIsCurrentUnit(val);
    }

    public void SetStatsVisible(bool visible)
    {
        if (_owner == null)
            return;

        if (_statsInstance != null)
            _statsInstance.SetVisible(visible);
    }

    public UnitStatsUI GetStatsInstance()
    {
        return _statsInstance;
    }

    public void UpdateAll()
    {
        // The stats panel's enemy flag is refreshed before any of the values.
        UpdateIsEnemy();

        UpdateHealth();
        UpdateEffort();
        UpdateCards();
        UpdateDefence();
        UpdateEffects();
    }

    /// <summary>
    /// Effort goes to the stats panel and the queue entry, but not the info panel. Health, below,
    /// goes to all three. Cards, defence and effects reach only the stats panel.
    /// </summary>
    public void UpdateEffort()
    {
        if (_statsInstance != null)
            _statsInstance.UpdateEffort();

        if (_unitInfoInQueue != null)
            _unitInfoInQueue.UpdateEffort();
    }

    public void UpdateHealth()
    {
        if (_statsInstance != null)
            _statsInstance.UpdateHealth();

        if (_unitInfoInGameUI != null)
            _unitInfoInGameUI.UpdateHealth();

        if (_unitInfoInQueue != null)
            _unitInfoInQueue.UpdateHealth();
    }

    public void UpdateCards()
    {
        if (_statsInstance == null)
            return;

        _statsInstance.UpdateCards();
    }

    public void UpdateDefence()
    {
        if (_statsInstance == null)
            return;

        _statsInstance.UpdateDefence();
    }

    public void UpdateEffects()
    {
        if (_statsInstance == null)
            return;

        _statsInstance.UpdateEffects();
    }

    #region Private functions

    private void UpdateIsEnemy()
    {
        if (_statsInstance == null || _owner == null)
            return;

        _statsInstance.SetIsEnemy(_owner.IsEnemy());
    }

    private bool IsOwnerMovable()
    {
        return _owner != null ? _owner.IsMovable() : false;
    }

    #endregion

    #endregion
}
