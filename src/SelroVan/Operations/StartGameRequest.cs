/*
 * Starts a mission locally. It validates the armor and mates against the account, then stores the
 * difficulty and the MissionData on ServerRequest and loads the mission's scene. The state must be
 * set before LoadScene, which reads it while the scene builds the game.
 */
using System;
using SelroVan.GameData;
using SelroVan.Utils;


namespace SelroVan.Operations
{
  class StartGameRequest : AbstractOperation
  {
    [Data(code = 0)]
    public int missionId;

    [Data(code = 1)]
    public bool isPvp;

    [Data(code = 2)]
    public AccountData.PlayerUnits[] selectedMates;

    [Data(code = 3)]
    public AccountData.ArmorType selectedArmor;

    [Data(code = 4)]
    public int difficulty;

    public StartGameRequest() : base(OperationCodes.StartGame)
    {
    }

    protected override void ExecuteImpl()
    {
      // Validation runs first, so a rejected request throws before any shared ServerRequest state
      // or scene changes.
      CheckInput(account, missionId, selectedMates, selectedArmor, isPvp);

      MissionData missionData = MissionsDB.Get(missionId);
      // the local game, made as the scene loads, is played at the chosen difficulty, for this mission (its forced mate), not the
      // one an earlier battle left
      ServerRequest.difficulty = difficulty;
      ServerRequest.missionData = missionData;
      SceneLoaderLogic.LoadScene(missionData.sceneName);
    }

    /// <summary>
    /// Throws on the first rule broken. The armor must be unlocked. Outside PvP, the mate count
    /// must not exceed the mission's count, for example selecting 3 mates when the mission allows 2
    /// throws. Every mate must be Mate1 or above and unlocked, and outside PvP also rested.
    /// </summary>
    public static void CheckInput(AccountData account, int missionId, AccountData.PlayerUnits[] selectedMates, AccountData.ArmorType selectedArmor, bool isPvp)
    {
      if (!account.IsArmorUnlocked(selectedArmor))
      {
        throw new Exception("Selected armor is not unlocked: " + selectedArmor);
      }

      if (!isPvp)
      {
        int missionMatesCount = GameUtils.GetMissionMatesCount(MissionsDB.Get(missionId));
        if (selectedMates.Length > missionMatesCount)
        {
          throw new Exception("To many mates selected: " + selectedMates.Length + " > " + missionMatesCount);
        }
      }

      foreach (AccountData.PlayerUnits selectedMate in selectedMates)
      {
        if (selectedMate < AccountData.PlayerUnits.Mate1)
        {
          throw new Exception("Invalid selected mate: " + selectedMate);
        }
        if (!account.IsMateUnlocked(selectedMate))
        {
          throw new Exception("Mate is not unlocked: " + selectedMate);
        }
        if (!isPvp && !account.GetMateData(selectedMate).IsRested())
        {
          throw new Exception("Mate is not rested: " + selectedMate);
        }
      }
    }
  }
}
