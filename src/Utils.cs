using UnityEngine;

using System.IO;
using System.Collections;
using System.Collections.Generic;

using SelroVan;
using System;
using static SelroVan.ServerUnit;
using System.Linq;
using System.Globalization;
using UI.Windows.MatchMaking;
using SelroVan.GameData;
using SelroVan.QuestEvents;


public static class Utils
{
    public const string ACCOUNT_FILE_NAME = "account";

    public static AccountData LoadAccount()
    {
        AccountData account = null;
        if (!Constants.IS_OFFLINE_BUILD)
        {
            account = new AccountData();

            int[] initialCash = OperationsCalculator.CreateCashArray(
                GameParameters.accountCash0,
                GameParameters.accountCash1,
                GameParameters.accountCash2,
                GameParameters.accountCash3);

            RewardItemData[] ccReward = RewardsDB.GetRewards(12);
            foreach (RewardItemData item in ccReward)
            {
                if (item.IsCash())
                    initialCash[item.GetCashIndex()] -= item.value;
            }

            account.cash = new int[5];
            account.SetCash(initialCash);
            account.level = 1;
        }
        else
        {
            Stream stream = OpenPersistentFileInput(ACCOUNT_FILE_NAME);
            if (stream == null)
            {
                stream = LoadBinary("/Export/fake_account_data");
            }
            if (stream != null)
            {
                account = new AccountData(stream);
                stream.Close();
            }
        }
        return account;
    }

    public static void SaveAccount()
    {
        bool allowSaveAccount = Constants.IS_OFFLINE_BUILD;
        if (allowSaveAccount)
            SaveAccount(Utils.OpenPersistentFileOutput(ACCOUNT_FILE_NAME));
    }

    public static void SaveAccount(System.IO.Stream stream, bool testAccount = false)
    {
        bool allowSaveAccount = Constants.IS_OFFLINE_BUILD || testAccount;
        if (allowSaveAccount && ServerRequest.account.name != null)
        {
            ServerRequest.account.Write(stream);
            stream.Close();
        }
        else if (stream != null)
        {
            stream.Close();
        }
    }

    public static void DestroyChildren(Transform transform)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in transform)
        {
            children.Add(child.gameObject);
        }

        children.ForEach(child => UnityEngine.Object.DestroyImmediate(child));
    }

    public static IEnumerator PlayIntroMovie(bool fromLobby, UITexture moviePlayerTexture, AudioSource movieAudio, GameObject moviePlayer, GameObject ui, Action callback)
    {
        yield return null;
        yield return null;

        var introMovie = Resources.Load<MovieTexture>("intro");
        if (introMovie != null)
        {
            moviePlayerTexture.mainTexture = introMovie;
            movieAudio.clip = introMovie.audioClip;
            movieAudio.volume = SettingsUI.GetVolume(SettingsUI.SoundType.Master);

            UIUtils.SetActive(moviePlayer, true);
            UIUtils.SetActive(ui, false);

            introMovie.Play();
            while (introMovie.isPlaying)
            {
                yield return null;
            }
            introMovie.Stop();

            UIUtils.SetActive(ui, true);
            UIUtils.SetActive(moviePlayer, false);
        }

        callback();
    }

    public static void RunWhenNoGlitches(MonoBehaviour o, Action callback)
    {
        o.StartCoroutine(WaitWhileGlitches(callback));
    }

    private static IEnumerator WaitWhileGlitches(Action callback)
    {
        yield return null;

        float waitingTime = 0.0f;
        while (Time.deltaTime > 0.05f) // while there are some glitches
        {
            waitingTime += Time.deltaTime;
            if (waitingTime > 1.0f)
                break;
            
            yield return null;
        }
        callback();
    }

    public static string CreateObjectivesText(QuestEventManager mgr, bool victoryQuest, bool useConditionText=true)
    {
        string text = string.Empty;

        QuestEvent eventWithConditions = null;
        if (victoryQuest)
            eventWithConditions = mgr.GetEvents().Find(o => o.IsVictoryQuest());
        else
        {
            foreach (QuestEvent eve in mgr.GetEvents())
            {
                if (!eve.isActive || !eve.isShowAsObjective)
                    continue;

                if (eve.isReusable && eve.IsComplete())
                    continue;

                eventWithConditions = eve;
                break;
            }
        }

        if (eventWithConditions == null)
            return text;

        if (useConditionText)
        {
            foreach (QuestCondition con in eventWithConditions.GetConditions())
            {
                if (string.IsNullOrEmpty(con.GetTextId()))
                    continue;

                text = LocalizationUtils.LocalizeQuestCondition(con, mgr);
                break;
            }
        }
        else
        {
            text = eventWithConditions.GetTextId();
        }

        return text;
    }

    public static string CreateInMissionObjectiveText(SelroVan.QuestEvents.QuestEvent questEvent, SelroVan.QuestEvents.QuestEventManager qManager)
    {
        string text = string.Empty;
        if (questEvent == null)
            return text;

        foreach (QuestCondition con in questEvent.GetConditions())
        {
            if (string.IsNullOrEmpty(con.GetTextId()))
                continue;

            text = LocalizationUtils.LocalizeQuestCondition(con, qManager);
            break;
        }
        return text;
    }

    public static string CreateMissionObjectiveForMissionInfo(QuestEventManager questEventManager)
    {
        return Utils.CreateObjectivesText(questEventManager, questEventManager.IsArena() || questEventManager.IsSkullsArena(), false);
    }

    public static Stream GetMissionQuestData(string sceneName)
    {
        string fileName = "/Export/" + sceneName + "_events";
        return Utils.LoadBinary(fileName);
    }

    public static Stream LoadBinary(string filePath)
    {
        if (filePath.Length == 0)
            return null;

        Stream stream = null;
        if ((filePath[0] == '/') || (filePath[0] == '\\'))
            filePath = filePath.Substring(1);

        TextAsset asset = (TextAsset)Resources.Load(filePath);
        if (asset != null)
        {
            stream = new MemoryStream(asset.bytes);
            Resources.UnloadAsset(asset);
        }
        return stream;
    }

    public static Quaternion GetRotation(Transform src, Vector3 pos)
    {
        if (src == null)
        {
            Debug.LogException(new System.ArgumentNullException());
            return Quaternion.identity;
        }

        Vector3 pos1 = pos;
        pos1.y = src.position.y;

        Quaternion rot = src.rotation;
        src.LookAt(pos1);
        Quaternion rot1 = src.rotation;
        src.rotation = rot;
        return rot1;
    }

    public static int GetDamageSide(Unit damager, Unit target)
    {
        int targetAngle = ConvertDirationToClockwise(target.GetDirection());
        int damagerAngle = ConvertDirationToClockwise(damager.GetDirection());

        int angle = 0;

        if (targetAngle == damagerAngle)
            angle = 2;
        else if (Mathf.Abs(targetAngle - damagerAngle) == 2)
            angle = 0;
        else if (
            (((damagerAngle != 0) && (targetAngle < damagerAngle)) ||
             ((damagerAngle == 0) && (targetAngle == 3))) &&
            !((damagerAngle == 3) && (targetAngle == 0)))  // right
            angle = 3;
        else if ((damagerAngle != 3 && (damagerAngle < targetAngle)) ||
                 ((damagerAngle == 3) && (targetAngle == 0)))
            angle = 1; // left
        return angle;
    }

    public static float ConvertDamageSideToAngle(int damageSide)
    {
        switch (damageSide)
        {
            case 0: return 0;
            case 1: return 270;
            case 2: return 180;
            case 3: return 90;
            default: return 0;
        }
    }

    private static int ConvertDirationToClockwise(Direction direction)
    {
        if (direction == Direction.Down)
            return 2;
        if (direction == Direction.Right)
            return 1;
        return (int)direction;
    }

    public static Vector3 ScreenPointToWorld(Vector2 screenPoint, Camera camera)
    {
        if (camera == null)
            return Vector3.zero;
        Ray ray = camera.ScreenPointToRay(screenPoint);
        float distance = camera.transform.parent != null ? camera.transform.parent.position.y : 0;
        Plane plane = new Plane(Vector3.up, Vector3.up * distance);
        float hitDist = 0.0f;
        Vector3 point = Vector3.zero;
        if (plane.Raycast(ray, out hitDist))
            point = ray.GetPoint(hitDist);
        return point;
    }

    public static GameObject GetGameObjectUnderCursor(int layerMask = -5)
    {
        Vector2 screenPos = SingletonOneScene<InputManager>.Instance().GetPosition();
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0.0f));
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            return hit.collider.gameObject;
        return null;
    }

    public static float ClampAngle(float angle)
    {
        if (angle > 360.0f)
            angle -= 360.0f;
        else if (angle < 0.0f)
            angle = 360.0f + angle;
        return angle;
    }

    public static Stream OpenPersistentFileInput(string fileName)
    {
        string filePath = Application.persistentDataPath + "/" + fileName;
        FileStream stream = null;
        if (File.Exists(filePath))
            stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        return stream;
    }

    public static Stream OpenPersistentFileOutput(string fileName)
    {
        string filePath = Application.persistentDataPath + "/" + fileName;

        FileStream stream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write);
        return stream;
    }

    public static void DeleteAllPersistentFiles()
    {
        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(Application.persistentDataPath);

        if (!di.Exists)
            return;

        foreach (FileInfo file in di.GetFiles())
            file.Delete();
    }

    public static void DeletePersistentFile(string fileName)
    {
        string filePath = Application.persistentDataPath + "/" + fileName;
        System.IO.File.Delete(filePath);
    }

    public static Direction GetDirection(Unit unit)
    {
        float angle = unit.transform.rotation.eulerAngles.y + 45.0f;

        while (angle > 360.0f)
            angle -= 360.0f;

        while (angle < 0.0f)
            angle += 360.0f;

        if (angle < 90.0f)
            return Direction.Up;
        if (angle < 180.0f)
            return Direction.Right;
        if (angle < 270.0f)
            return Direction.Down;
        return Direction.Left;
    }

    public static void SetDirection(ref Quaternion q, Direction direction)
    {
        Vector3 angles = q.eulerAngles;
        switch (direction)
        {
            case Direction.Up: angles.y = 0.0f; break;
            case Direction.Right: angles.y = 90.0f; break;
            case Direction.Down: angles.y = 180.0f; break;
            case Direction.Left: angles.y = 270.0f; break;
        }
        q.eulerAngles = angles;
    }

    public static void ParentTo(this GameObject obj, Transform parent)
    {
        if ((obj == null) || (parent == null))
            return;

        obj.transform.parent = parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
    }

    public static T InstatiateAndParent<T>(T obj, Transform parent, bool activate) where T : MonoBehaviour
    {
        T inst = GameObject.Instantiate(obj) as T;
        ParentTo(inst.gameObject, parent);
        inst.gameObject.SetActive(activate);
        return inst;
    }

    /// <summary>The copy keeps the original's own active state.</summary>
    public static T InstatiateAndParent<T>(T obj, Transform parent) where T : MonoBehaviour
    {
        return InstatiateAndParent(obj, parent, obj.gameObject.activeSelf);
    }

    public static GameObject InstatiateAndParentGO(GameObject obj, Transform parent, bool activate = false)
    {
        GameObject inst = GameObject.Instantiate(obj) as GameObject;
        ParentTo(inst.gameObject, parent);
        inst.gameObject.SetActive(activate);
        return inst;
    }

    public static Dictionary<int, List<int>> FindAllUpgrades(UpgradeData.TargetType targetType)
    {
        Dictionary<int, List<int>> upgrades = new Dictionary<int, List<int>>();

        foreach (var upgrade in UpgradesDB.Iterator())
        {
            UpgradeData data = (UpgradeData)upgrade;
            if (data.targetType != targetType)
                continue;

            List<int> list;
            if (!upgrades.TryGetValue(data.slotIndex, out list))
            {
                list = new List<int>();
                upgrades[data.slotIndex] = list;
            }
            list.Add(data.id);
        }

        return upgrades;
    }

    public static Vector3 GetHitPointPosition(Unit unit, Unit target)
    {
        if ((unit == null) || (target == null))
            return Vector3.zero;

        Weapon weapon = unit.GetWeapon();

        Vector3 pos;
        if (target.GetHitPoint() != null)
        {
            pos = target.GetHitPoint().position;
        }
        else
        {
            pos = target.GetTransform().position;
            Vector3 shift = Vector3.zero;
            if (weapon != null)
            {
                shift = weapon.GetSpawnBulletPoint().position - unit.GetTransform().position;
            }
            pos += shift;
        }
        return pos;
    }

    public static float GetAttackAngle(Unit unit, Unit target)
    {
        if ((unit == null) || (target == null))
            return 0;

        Vector3 src = unit.GetTransform().position;
        Vector3 dst = target.GetTransform().position;
        if ((unit.GetChestPoint() != null) && (target.GetHitPoint() != null))
        {
            src = unit.GetChestPoint().position;
            dst = target.GetHitPoint().position;
        }

        float y = dst.y - src.y;

        float d = Vector3.Distance(src, dst);

        float angle = Mathf.Asin(y / d) * Mathf.Rad2Deg;

        return angle;
    }

    public static Vector3 GetTargetDirection(Unit unit, Unit target)
    {
        if ((unit == null) || (target == null))
            return Vector3.zero;

        Weapon weapon = unit.GetWeapon();
        Vector3 src, dst, dir;

        Vector3 unitPos = unit.GetTransform().position;

        dst = target.GetHitPoint() != null ? target.GetHitPoint().position : target.GetTransform().position;

        if (weapon != null)
        {
            WeaponFxHolder holder = weapon.GetWeaponFx();
            if (holder != null)
            {
                if (holder.effectPoint != null)
                    unitPos = holder.effectPoint.transform.position;
                else if (holder.point != null)
                    unitPos = holder.point.transform.position;
            }
        }

        src = unitPos;

        dir = src - dst;
        return dir;
    }

    public static float NormalizeAttackAngleForAnimation(float angle)
    {
        return Mathf.Clamp(angle, -45.0f, 45.0f) / 45.0f;
    }

    public static float ConverAttackAngleForCamera(float angle)
    {
        return -Mathf.Clamp(angle, -30.0f, 30.0f) * 0.5f;
    }

    public static void UpdateRandomMissions(AccountData account, int completedRandomMissionIndex)
    {
        string randomMissionList = PlayerPrefs.GetString("random_missions_list");
        int[] missionIndexes = StringToIntArray(randomMissionList);

        if (missionIndexes.Length == account.randomMissions.Count)
            return;

        List<int> indexes = new List<int>(missionIndexes);
        if (completedRandomMissionIndex != -1)
            indexes.RemoveAt(completedRandomMissionIndex);
        if (account.randomMissions.Count > indexes.Count)
            indexes.AddRange(new int[account.randomMissions.Count - indexes.Count]);
        PlayerPrefs.SetString("random_missions_list", IntArrayToString(indexes.ToArray()));
        PlayerPrefs.Save();
    }

    public static int[] StringToIntArray(string source)
    {
        if (string.IsNullOrEmpty(source))
            return new int[0];

        string[] items = source.Split(":"[0]);
        int[] array = new int[items.Length];
        for (int i = 0; i < items.Length; ++i)
        {
            array[i] = int.Parse(items[i]);
        }
        return array;
    }

    public static string IntArrayToString(int[] array)
    {
        string str = string.Empty;
        foreach (int value in array)
        {
            if (str.Length > 0)
                str += ":";
            str += value;
        }
        return str;
    }

    private static string[] CASH_SYMBOLS = new string[] { "†", "§", "‰", "†", string.Empty };

    public static string CashToString(int[] cash)
    {
        for (int i = 0; i < cash.Length; ++i)
        {
            if (cash[i] != 0)
                return CashToString(cash[i], i);
        }
        return LocalizationUtils.LocalizeText("price_zero_credits");
    }

    public static string CashToString(int cash, int cashIndex)
    {
        string text = string.Empty;
        if (cashIndex == 4)
        {
            if (cash == 1)
                text = LocalizationUtils.LocalizeText("booster_pack_one");
            else
                text = LocalizationUtils.LocalizeText("booster_pack_count", cash);
        }
        else
        {
            text = CASH_SYMBOLS[cashIndex] + " " + cash;
        }
        return text;
    }

    public static int StringToCash(string cashString)
    {
        if (string.IsNullOrEmpty(cashString))
            return 0;
        return int.Parse(cashString.Substring(2));
    }

    public static T GetComponentInChildren<T>(Transform parent) where T : Component
    {
        T component = parent.GetComponent<T>();
        if (component != null)
            return component;

        foreach (Transform child in parent.transform)
        {
            component = GetComponentInChildren<T>(child);
            if (component != null)
                return component;
        }

        return null;
    }

    public static T GetFirstComponentInChildren<T>(Transform parent) where T : Component
    {
        List<T> components = GetComponentsInChildren<T>(parent);
        if (components != null && components.Count > 0)
        {
            return components[0];
        }
        return null;
    }

    public static List<T> GetComponentsInChildren<T>(Transform parent) where T : Component
    {
        List<T> componentsList = new List<T>();
        CollectComponentsInChildren<T>(parent, componentsList);
        return componentsList;
    }

    public static void CollectComponentsInChildren<T>(Transform parent, List<T> componentsList) where T : Component
    {
        foreach (Transform child in parent.transform)
        {
            T component = child.GetComponent<T>();
            if (component != null)
                componentsList.Add(component);

            CollectComponentsInChildren<T>(child, componentsList);
        }
    }

    public static void SetLayerRecursively(GameObject o, int layer)
    {
        o.layer = layer;
        foreach (Transform child in o.transform)
            SetLayerRecursively(child.gameObject, layer);
    }

    public static void PrewarmObject(GameObject obj)
    {
        if (obj.GetComponent<Renderer>() != null)
        {
            foreach (Material mat in obj.GetComponent<Renderer>().sharedMaterials)
            {
                if (mat.mainTexture != null)
                {
                    int width = mat.mainTexture.width;
                    width -= width;
                }
            }
        }

        foreach (Transform child in obj.transform)
        {
            PrewarmObject(child.gameObject);
        }
    }

    static public void ScrollToChild(UIScrollView scrollView, Transform child)
    {
        if (!child.IsChildOf(scrollView.transform))
            return;

        Vector3 pos = -scrollView.transform.localPosition;
        if (!scrollView.canMoveHorizontally)
            pos.x = 0.0f;
        if (!scrollView.canMoveVertically)
            pos.y = 0.0f;

        pos = pos - child.localPosition;

        scrollView.MoveRelative(pos);
    }

    public static void UpdateUnitsVisualUpgrades(AccountData account, GameObject model, UpgradeData.TargetType targetType, Unit unit = null)
    {
        UnitAccessories accessories = model.GetComponent<UnitAccessories>();

        if (accessories == null)
            return;

        // hide all accessories
        accessories.RemoveAllAccessories();

        if (account == null || account.upgrades == null)
            return;

        // find all units stat upgrades
        foreach (int upgradeId in account.upgrades)
        {
            UpgradeData data = UpgradesDB.Get(upgradeId);

            if (data.targetType != targetType || data.visualBonus == -1)
                continue;

            accessories.EquipAccessory((UnitAccessories.Type)data.visualBonus);
        }

        bool veteran = unit != null && unit.IsEnemy() ;
        accessories.EquipVeteransAccessory(veteran);
    }

    static public Transform FindChildRecursively(Transform root, string name)
    {
        if (root == null)
            return null;

        if (root.name.Equals(name))
            return root;

        Transform result = null;
        foreach (Transform child in root)
        {
            result = FindChildRecursively(child, name);
            if (result != null)
                break;
        }
        return result;
    }

    public static int FindLastMission(AccountData account)
    {
        List<int> missionsChain = MissionsDB.GetMissionsChain();

        // search mission with max index
        int missionIndex = 0;
        foreach (int idx in missionsChain)
        {
            if (!account.IsMissionAvailable(MissionsDB.Get(idx)))
                break;
            missionIndex = idx;
        }

        return missionIndex;
    }

    public static void SetTutorialCompleted(int tutorialIndex)
    {
        GameUtils.SetTutorialCompleted(ServerRequest.account, tutorialIndex);
    }

    public static void SetTutorialPhaseCompleted(int tutorialIndex, int phaseIndex, bool complete = true)
    {
        GameUtils.SetTutorialPhaseCompleted(ServerRequest.account, tutorialIndex, phaseIndex, complete);
    }

    public static bool IsTutorialCompleted(int tutorialIndex)
    {
        if (ServerRequest.account == null)
            return true;
        return GameUtils.IsTutorialCompleted(ServerRequest.account, tutorialIndex);
    }

    public static bool IsTutorialCompletedTotally()
    {
        for (int i = 0; i < 2; i++)
        {
            if (!IsTutorialCompleted(i))
                return false;
        }

        return true;
    }

    public static bool IsTheLastTutorial(string tutorialId)
    {
        return tutorialId == "EquipDefenceAndChain";
    }

    public static bool IsTutorialPhaseCompleted(int tutorialIndex, int phaseIndex)
    {
        return GameUtils.IsTutorialPhaseCompleted(ServerRequest.account, tutorialIndex, phaseIndex);
    }

    public static List<QuestEvent> GrabQuestEventsWithChallenges(QuestEventManager questEventManager, AccountData account, bool checkIsComplete = true)
    {
        List<QuestEvent> resultEvents = new List<QuestEvent>();
        resultEvents.AddRange(questEventManager.GetEvents());
        resultEvents.RemoveAll(obj => !obj.IsChallenge());
        resultEvents = resultEvents.OrderByDescending(obj => account.IsChallengeCompleted(obj)).ToList();

        if (resultEvents.Count > 0)
        {
            if (!resultEvents[0].IsVictoryQuest() || !resultEvents[0].IsComplete())
            {
                QuestEvent victoryEvent = resultEvents.Find(obj => (obj.IsVictoryQuest() && (obj.IsComplete() || !checkIsComplete)));
                if (victoryEvent != null)
                {
                    resultEvents.Remove(victoryEvent);
                    resultEvents.Insert(0, victoryEvent);
                }
            }
        }

        return resultEvents;
    }

    static private readonly byte[] buffer = new byte[32768];

    public static void CopyStream(Stream input, Stream output)
    {
        lock (buffer)
        {
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }
    }

    static readonly string[] romanNumerals = new string[] {"0", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", 
        "XI", "XII", "XIII", "XIV", "XV", "XVI", "XVII", "XVIII", "XIX", "XX" };

    public static string NumeralToRoman(int numeral)
    {
        if (numeral < 0 || numeral >= romanNumerals.Length)
            return string.Empty;
        return romanNumerals[numeral];
    }

    public static bool IsTutorialComplete(string tutorialId)
    {
        return PlayerPrefs.GetInt(tutorialId + "_tutorial", 0) == 1;
    }

    public static void SetTutorialComplete(string tutorialId, bool value = true)
    {
        PlayerPrefs.SetInt(tutorialId + "_tutorial", value ? 1 : 0);
        PlayerPrefs.Save();
    }

    private static SelroVan.Store _store = Store.Undefined;

    public static Store GetPlatformProvider()
    {
        Store store = Store.Undefined;
        return store;
    }

    public static void UpdateTargetFPS()
    {
        Application.targetFrameRate = 60;
    }

    public static void DebugLog(string message)
    {
        #if DEBUG && !RELEASE
          Debug.Log(message);
        #endif
    }


    public static void DebugLogError(string message)
    {
        #if DEBUG && !RELEASE
          Debug.LogError(message);
        #endif
    }

    public static Vector3 Vector3FromString(string sourceString)
    {
        string temp = string.Empty;

        temp = sourceString.Substring(1, sourceString.Length - 2);
        Vector3 result = new Vector3();
        string[] partsOfVector = temp.Split(","[0]);
        float.TryParse(partsOfVector[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.x);
        float.TryParse(partsOfVector[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.y);
        float.TryParse(partsOfVector[2], NumberStyles.Float, CultureInfo.InvariantCulture, out result.z);

        return result;
    }
}
