/*
 * Tracks the player's achievement progress as one AchievementSet per achievement index, built in
 * Init by matching server records against the static achievement rows. Game events (quest end,
 * monster kills, gold and bone totals, friends, upgrades, manufacturing) raise or overwrite the
 * value of each in-progress set whose subject matches. The stages that changed are collected and
 * passed to the web controller. The server's reply comes back through UpdateAchievements, which
 * runs completion handling for the current scene and the Google Play games service. Rewards go
 * through RequestReward and ReceiveReward, which show a toast, apply the reward and refresh the
 * camp achievement section.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class AchievementMgr
{
    #region -- Private variables --

    /// <summary>
    /// Keyed by achievement index, so every lookup below goes through this key. Init creates at
    /// most one set per index, so a later duplicate index in the server list is skipped.
    /// </summary>
    private Dictionary<int, AchievementSet> achievementSets = new Dictionary<int, AchievementSet>();

    #endregion //-- Private variables --


    #region -- Public methods --

    // 생성자
    public AchievementMgr()
    {
    }

    // 초기화
    public void Init(List<BMNet.MyAchievementData> myachievements_info)
    {
        // Clear list
        achievementSets.Clear();

        // Records whose index has no static achievement rows (a null or empty list) are dropped,
        // so the manager holds no set without a description.
        foreach(BMNet.MyAchievementData myAchievementData in myachievements_info)
        {
            List<SDataAchievement> list = SystemDataMgr.Instance.AchievementMgr.Find(myAchievementData.index);
            if(list != null && list.Count > 0)
            {
                if(!achievementSets.ContainsKey(myAchievementData.index))
                {
                    AchievementSet achievementSet = new AchievementSet();
                    achievementSet.Init(myAchievementData, list);
                    achievementSets.Add(myAchievementData.index, achievementSet);
                }
            }
        }

        // Listeners are added only when an SNS session exists. LoadAchievements then dispatches
        // the loaded event handled by OnAchievementsLoaded, which asks to remove its own listener
        // before doing any work.
        if(GameCore.IsSNSConnected())
        {
             // add custom listeners
            SA_Singleton<GooglePlayManager>.instance.addEventListener("achievement_updated", new UnionAssets.FLE.DataEventHandlerFunction(this.OnAchievementUpdated));
            // All achievements loaded event handler.
            // This event will be dispatched after you load achievements by calling GooglePlayManager.instance.LoadAchievements(); method
            SA_Singleton<GooglePlayManager>.instance.addEventListener("achievements_loaded", new UnionAssets.FLE.DataEventHandlerFunction(this.OnAchievementsLoaded));

            SA_Singleton<GooglePlayManager>.instance.LoadAchievements();
        }
    }

    /// <summary>
    /// Comparison for List.Sort. It orders first by ascending state value, then by descending
    /// Normalized progress, then by ascending Index. Example: two stages in the same state with
    /// Normalized 0.8 and 0.5 put 0.8 first; with equal progress, index 3 comes before index 7.
    /// </summary>
    private int SortAchievements(Achievement achievement1, Achievement achievement2)
    {
        int state1 = (int)achievement1.GetState();
        int state2 = (int)achievement2.GetState();

        if(state1 < state2)
            return -1;

        if(state1 > state2)
            return 1;

        if(achievement1.Normalized < achievement2.Normalized)
            return 1;

        if(achievement1.Normalized > achievement2.Normalized)
            return -1;

        if(achievement1.Normalized == achievement2.Normalized && achievement1.Index < achievement2.Index)
            return -1;

        if(achievement1.Index == achievement2.Index)
            return 0;

        // achievement1.Normalized == achievement2.Normalized && achievement1.Index > achievement2.Index
        return 1;
    }

    /// <summary>
    /// Returns the current stage of each set of the given type, skipping sets whose
    /// GetCurAchievement is null. The result is ordered by SortAchievements, so lower state values
    /// come first.
    /// </summary>
    public List<Achievement> GetAllAchievements(BMNet.AchievementType type)
    {
        List<Achievement> list = new List<Achievement>();
        foreach(AchievementSet achievementSet in achievementSets.Values)
        {
            if(achievementSet.Type == type)
            {
                Achievement achievement = achievementSet.GetCurAchievement();
                if(achievement != null)
                    list.Add(achievement);
            }
        }

        list.Sort(SortAchievements); // 정렬

        return list;
    }

    /// <summary>
    /// Unlike the other getters, this ignores type and state and collects whatever
    /// GetEndAchievement returns for every set.
    /// </summary>
    public List<Achievement> GetEndAchievements()
    {
        List<Achievement> list = new List<Achievement>();
        foreach(AchievementSet achievementSet in achievementSets.Values)
        {
            Achievement achievement = achievementSet.GetEndAchievement();
            if(achievement != null)
                list.Add(achievement);
        }

        return list;
    }

    /// <summary>
    /// Only sets whose current stage reports Complete are listed. The order follows dictionary
    /// enumeration; SortAchievements is not applied.
    /// </summary>
    public List<Achievement> GetCompleteAchievements()
    {
        List<Achievement> list = new List<Achievement>();
        foreach(AchievementSet achievementSet in achievementSets.Values)
        {
            Achievement achievement = achievementSet.GetCurAchievement();
            if(achievement != null && achievement.GetState() == AchievementState.Complete)
                list.Add(achievement);
        }

        return list;
    }

    /// <summary>
    /// Shared filter behind every value update. A set qualifies only when its subject matches and
    /// its current stage is non-null and in progress, so sets past that point are not touched.
    /// </summary>
    private List<AchievementSet> GetInprogressAchievementSets(AchievementSubject subject)
    {
        List<AchievementSet> list = new List<AchievementSet>();
        foreach(AchievementSet achievementSet in achievementSets.Values)
        {
            if(achievementSet.Subject == subject)
            {
                Achievement achievement = achievementSet.GetCurAchievement();
                if(achievement != null && achievement.IsInProgress())
                    list.Add(achievementSet);
            }
        }

        return list;
    }

    /// <summary>
    /// Collects current stages without changing any value. OnEndQuest uses it so the HaveGold,
    /// HaveBone and similar stages appear in its result as they stand.
    /// </summary>
    private List<Achievement> GetInprogressAchievements(AchievementSubject subject)
    {
        List<Achievement> list = new List<Achievement>();

        List<AchievementSet> setList = GetInprogressAchievementSets(subject);
        if(setList.Count > 0)
        {
            foreach(AchievementSet achievementSet in setList)
            {
                Achievement achievement = achievementSet.GetCurAchievement();
                if(achievement != null && achievement.IsInProgress())
                    list.Add(achievement);
            }
        }

        return list;
    }

    /// <summary>
    /// Overwrites each qualifying set's value through AchievementSet.SetValue, using value or the
    /// default 0. Only the non-null stages it returns are kept, and those are what callers pass to
    /// SendAchievements.
    /// </summary>
    private List<Achievement> SetAchievementsValue(AchievementSubject subject, int value = 0)
    {
        List<Achievement> list = new List<Achievement>();

        List<AchievementSet> setList = GetInprogressAchievementSets(subject);
        if(setList.Count > 0)
        {
            foreach(AchievementSet achievementSet in setList)
            {
                Achievement achievement = achievementSet.SetValue(value);
                if(achievement != null)
                    list.Add(achievement);
            }
        }

        return list;
    }

    /// <summary>
    /// Like SetAchievementsValue, but it increments by value (1 by default). OnUpgradeItem passes
    /// the stone count, so using 3 stones adds 3 to every in-progress Upgrade set.
    /// </summary>
    private List<Achievement> AddAchievementsValue(AchievementSubject subject, int value = 1)
    {
        List<Achievement> list = new List<Achievement>();

        List<AchievementSet> setList = GetInprogressAchievementSets(subject);
        if(setList.Count > 0)
        {
            foreach(AchievementSet achievementSet in setList)
            {
                Achievement achievement = achievementSet.AddValue(value);
                if(achievement != null)
                    list.Add(achievement);
            }
        }

        return list;
    }

    /// <summary>
    /// No request is made when the web controller is missing or the list is empty. The reply
    /// arrives in ReceiveAchievements.
    /// </summary>
    private void SendAchievements(List<Achievement> achievements)
    {
        if (WebController.Instance == null) return;

        // send to the server
        if(achievements.Count > 0)
        {
            WebController.Instance.SendAchievements(achievements, ReceiveAchievements);
        }
    }

    /// <summary>
    /// Applies the server's returned records before refreshing, so the alarm and the section list
    /// read the updated sets.
    /// </summary>
    private void ReceiveAchievements(object data)
    {
        Res_UpdateAchieve res = data as Res_UpdateAchieve;
        UpdateAchievements(res.achieves);

        RefreshAchievementSection();
    }

    /// <summary>
    /// Records whose index is not in achievementSets are ignored. Each known set absorbs its
    /// record, and a record flagged completed passes the set's stage, as it stands after
    /// UpdateData, to OnComplete.
    /// </summary>
    public void UpdateAchievements(List<MyAchievementData> update_datas)
    {
        foreach(MyAchievementData update_data in update_datas)
        {
            int index = update_data.index;
            if(achievementSets.ContainsKey(index))
            {
                AchievementSet achievementSet = achievementSets[index];
                if(achievementSet != null)
                {
                    achievementSet.UpdateData(update_data);

                    // ver beta 2 - 업적 달성 보상 - 완료 콜백 추가
                    // 업적 조건을 달성함
                    if(update_data.completed == true)
                        OnComplete(achievementSet.GetCurAchievement());
                }
            }
        }
    }
    
    // ver beta 2 - 업적 달성 보상 - 완료 콜백 추가
    private void OnComplete(Achievement achievement)
    {
        // 캠프중일 때
        if(SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp)
            CampMgr.Instance.AchievementComplete(achievement);
        
        // 게임중일 때
        else if(SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
            PlayerHUD.Instance.AchievementComplete(achievement);
        
        // 구글 플레이 게임서비스 业绩完成
        CompleteAchievement(achievement);
    }
    
    /// <summary>
    /// Asks the server for a reward only when the set's current stage is Complete and the web
    /// controller exists. The answer is handled by ReceiveReward.
    /// </summary>
    public void RequestReward(int index)
    {
        if(achievementSets.ContainsKey(index))
        {
            AchievementSet achievementSet = achievementSets[index];
            if(achievementSet != null)
            {
                Achievement achievement = achievementSet.GetCurAchievement();
                if(achievement != null && achievement.GetState() == AchievementState.Complete)
                {
                    if(WebController.Instance != null)
                        WebController.Instance.RequestAchievementReward(achievement, ReceiveReward);
                }
            }
        }
    }
    
    /// <summary>
    /// Handles the server's reward reply for the achievement index it names. An index not held
    /// locally is ignored.
    /// </summary>
    private void ReceiveReward(object data)
    {
        Res_GetAchieveReward res = data as Res_GetAchieveReward;

        int index = res.achieve_data.index;
        if(achievementSets.ContainsKey(index))
        {
            AchievementSet achievementSet = achievementSets[index];
            if(achievementSet != null)
            {
                Achievement achievement = achievementSet.GetCurAchievement();

                // 보상지급 알림
                switch(achievement.AchievementData.RewardType)
                {
                // Gold, Bone and Gem rewards name the upper-cased reward type through the
                // localized name table. Item rewards use the reward index as the name key. Both
                // append the amount formatted with COUNT inside the GETREWARD text.
                case RewardType.Gold:
                case RewardType.Bone:
                case RewardType.Gem:
                    CampMgr.Instance.AddToast
                        (string.Format(Util.LocalizedContentsString("GETREWARD"), Util.AppendString(
                            Util.LocalizedNameString(achievement.AchievementData.RewardType.ToString().ToUpper()),
                            string.Format(Util.LocalizedContentsString("COUNT"), achievement.AchievementData.RewardAmount))));
                    break;
                case RewardType.Item:
                    CampMgr.Instance.AddToast
                        (string.Format(Util.LocalizedContentsString("GETREWARD"), Util.AppendString(
                            Util.LocalizedNameString(achievement.AchievementData.RewardIndex.ToString()),
                            string.Format(Util.LocalizedContentsString("COUNT"), achievement.AchievementData.RewardAmount))));
                    break;
                }
                
                // GetReward's result decides the rest. Only when it returns true are the camp
                // section, player data and count resets updated.
                if(achievementSet.GetReward(res.achieve_data))
                {
                    RefreshAchievementSection();

                    // Update Player Data
                    CampMgr.Instance.SetPlayerData();

                    // 보상 받은 후에 0.로 VALUE 초기화
                    switch(achievementSet.Subject)
                    {
                    // The reset covers every in-progress set of the rewarded set's subject, not
                    // only the rewarded set. The changed stages go to the server in one request.
                    case AchievementSubject.AchieveNormalCompleteCount:
                    case AchievementSubject.AchieveTrophyCompleteCount:
                        {
                            // singleton vaue
                            List<Achievement> list = SetAchievementsValue(achievementSet.Subject, 0);

                            // send to the server
                            SendAchievements(list);
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when CampMgr.Instance is null. Inside the camp the alarm is updated every time,
    /// while the list is rebuilt only when the current section is an AchievementSection.
    /// </summary>
    private void RefreshAchievementSection()
    {
        // refresh achievement list
        if(CampMgr.Instance != null)
        {
            CampMgr.Instance.SetAlram();

            // 업적섹션이 열려있을 경우 목록갱신
            AchievementSection achievementSection = CampMgr.Instance.CurSection as AchievementSection;
            if(achievementSection != null)
                achievementSection.ResetList();
        }
    }

    // 퀘스트 종료
    public List<Achievement> OnEndQuest(QuestRecorder recorder, QuestType quest_type, bool is_success)
    {
        List<Achievement> list = new List<Achievement>();

        // The list is returned to the caller rather than sent here. A successful normal quest
        // snapshots the held-resource, judgement and kill stages, calls SetValue with 0 on
        // NoDeathConsecutiveClear and counts one success; a failure only counts QuestFail.
        switch(quest_type)
        {
        case QuestType.Quest:
            {
                if(is_success == true)
                {
                    list.AddRange(GetInprogressAchievements(AchievementSubject.HaveGold));
                    list.AddRange(GetInprogressAchievements(AchievementSubject.HaveBone));
                    list.AddRange(GetInprogressAchievements(AchievementSubject.SalvationJudgeSuccess));
                    list.AddRange(GetInprogressAchievements(AchievementSubject.PlayerKillCount2));
                    list.AddRange(SetAchievementsValue(AchievementSubject.NoDeathConsecutiveClear, 0));
                    // A quest finished with Damage 0 adds 1 to NoDamage. Any positive damage, such
                    // as 0.5, skips it.
                    if(recorder.Damage <= 0f)
                        list.AddRange(AddAchievementsValue(AchievementSubject.NoDamage));
                    list.AddRange(AddAchievementsValue(AchievementSubject.QuestSuccess));
                }
                else
                {
                    list.AddRange(AddAchievementsValue(AchievementSubject.QuestFail));
                }
            }
            break;
        // A successful prologue only touches NoDeathConsecutiveClear; a failed one adds nothing.
        case QuestType.Prologue:
            {
                if(is_success == true)
                {
                    list.AddRange(SetAchievementsValue(AchievementSubject.NoDeathConsecutiveClear, 0));
                }
            }
            break;
        // Normal and hard dungeons share this branch and its counters.
        case QuestType.Dungeon:
        case QuestType.DungeonHard:
            {
                if(is_success == true)
                {
                    list.AddRange(GetInprogressAchievements(AchievementSubject.HaveGold));
                    list.AddRange(GetInprogressAchievements(AchievementSubject.HaveBone));
                    list.AddRange(GetInprogressAchievements(AchievementSubject.SalvationJudgeSuccess));
                    list.AddRange(AddAchievementsValue(AchievementSubject.DungeonQuestClearCount));
                }
                else
                {
                    list.AddRange(AddAchievementsValue(AchievementSubject.DungeonQuestFailDeath));
                }
            }
            break;
        // Arena mirrors the dungeon branch with its own clear and fail counters.
        case QuestType.Arena:
            {
                if(is_success == true)
                {
                    list.AddRange(GetInprogressAchievements(AchievementSubject.HaveGold));
                    list.AddRange(GetInprogressAchievements(AchievementSubject.HaveBone));
                    list.AddRange(GetInprogressAchievements(AchievementSubject.SalvationJudgeSuccess));
                    list.AddRange(AddAchievementsValue(AchievementSubject.ArenaQuestClearCount));
                }
                else
                {
                    list.AddRange(AddAchievementsValue(AchievementSubject.ArenaQuestFailDeath));
                }
            }
            break;
        }

        // Quest types without a case return an empty list.
        return list;
    }

    /// <summary>
    /// HaveGold receives the absolute gold total rather than an increment, so repeated calls with
    /// the same total do not add up.
    /// </summary>
    public void OnHaveGold()
    {
        List<Achievement> list = SetAchievementsValue(AchievementSubject.HaveGold, Player.Instance.Gold);

        // send to the server
        SendAchievements(list);
    }
    
    public void OnHaveBone()
    {
        List<Achievement> list = SetAchievementsValue(AchievementSubject.HaveBone, Player.Instance.Bone);

        // send to the server
        SendAchievements(list);
    }
    
    /// <summary>
    /// Friends likewise takes the friend count as an absolute value.
    /// </summary>
    public void OnGetFriendList(int count)
    {
        List<Achievement> list = SetAchievementsValue(AchievementSubject.Friends, count);

        // send to the server
        SendAchievements(list);
    }

    // 17. 업적-강화 x회 달성 (소진한 강화석 갯수로)
    public void OnUpgradeItem(int used_stone)
    {
        // After adding the stones used, it also calls SetValue with the default 0 on the all,
        // normal and trophy completion-count subjects. Every changed stage goes out in a single
        // request.
        List<Achievement> list = AddAchievementsValue(AchievementSubject.Upgrade, used_stone);
        list.AddRange(SetAchievementsValue(AchievementSubject.AchieveAllCompleteCount)); // 21. 업적-업적달성: 모든 업적 달성하기
        list.AddRange(SetAchievementsValue(AchievementSubject.AchieveNormalCompleteCount)); // 18. 업적-일반 업적 모두 달성
        list.AddRange(SetAchievementsValue(AchievementSubject.AchieveTrophyCompleteCount)); // 19. 업적-트로피 업적 모두 달성

        // send to the server
        SendAchievements(list);
    }
    
    // 17. 업적-제조 x회 달성
    public void OnManufactureItem()
    {
        // Adds 1 per manufactured item and, in the same request, calls SetValue with 0 on the
        // set-equipment and completion-count subjects.
        List<Achievement> list = AddAchievementsValue(AchievementSubject.Manufacture, 1);
        list.AddRange(SetAchievementsValue(AchievementSubject.ItemPackageCompleteCount)); // 20. 업적-세트 장비 x회 이상 갖추기
        list.AddRange(SetAchievementsValue(AchievementSubject.AchieveNormalCompleteCount)); // 18. 업적-일반 업적 모두 달성
        list.AddRange(SetAchievementsValue(AchievementSubject.AchieveTrophyCompleteCount)); // 19. 업적-트로피 업적 모두 달성

        // send to the server
        SendAchievements(list);
    }
    
    /// <summary>
    /// Kills during a prologue quest do not count. An unknown monster index sends nothing.
    /// </summary>
    public void OnKillMonster(int monster_index)
    {
        GameMgr gameManager = Util.GetGameManager();
        if(gameManager != null && GameMgr.quest_data.QuestType == QuestType.Prologue)
            return;

        SecureSDataMonster monsterData = SystemDataMgr.Instance.MonsterMgr.Find(monster_index);
        if(monsterData != null)
        {
            List<Achievement> list = new List<Achievement>();

            // 몬스터 종류, 몬스터 처치
            List<AchievementSet> setList = GetInprogressAchievementSets(AchievementSubject.KillMonster);
            if(setList.Count > 0)
            {
                foreach(AchievementSet achievementSet in setList)
                {
                    Achievement achievement = achievementSet.GetCurAchievement();
                    // A KillMonster set advances only when its current stage's SubjectGroup equals
                    // the monster's Group. For example, a stage with SubjectGroup 2 ignores a kill
                    // of a group-5 monster.
                    if(achievement != null && achievement.SubjectGroup == monsterData.Group)
                    {
                        Achievement result = achievementSet.AddValue(1);
                        if(result != null)
                            list.Add(result);
                    }
                }
            }

            // send to the server
            SendAchievements(list);
        }
    }

    /// <summary>
    /// Adds 1 to any subject, with the same prologue exclusion as OnKillMonster.
    /// </summary>
    public void AddAchievementCount(AchievementSubject subject)
    {
        GameMgr gameManager = Util.GetGameManager();
        if(gameManager != null && GameMgr.quest_data.QuestType == QuestType.Prologue)
            return;

        List<Achievement> list = AddAchievementsValue(subject, 1);

        // send to the server
        SendAchievements(list);
    }

    // 구글 플레이 게임서비스
    public void ShowAchievementUI()
    {
        // Opens the remote achievement UI only while an SNS session exists.
        if (!GameCore.IsSNSConnected()) return;

        SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI();
    }
    
    /// <summary>
    /// Unlocks the finished achievement on the remote service and reveals the next one. An empty ID
    /// or NextID skips that call.
    /// </summary>
    private void CompleteAchievement(Achievement achievement)
    {
        if (!GameCore.IsSNSConnected()) return;

        string achievementId = achievement.AchievementData.ID;
        if(achievementId != string.Empty)
            SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(achievementId);
        string nextAchievementId = achievement.AchievementData.NextID;
        if(nextAchievementId != string.Empty)
            SA_Singleton<GooglePlayManager>.instance.RevealAchievementById(nextAchievementId);
    }

    #endregion //-- Public methods --

    #region -- Events --

    // 구글 플레이 게임서비스 데이터 이벤트
    private void OnAchievementProgress(UnionAssets.FLE.CEvent e)
    {
        if (!GameCore.IsSNSConnected()) return;

        ISN_AcheivmentProgressResult result = e.data as ISN_AcheivmentProgressResult;
    
        if(result.IsSucceeded)
        {
            AchievementTemplate achievement = result.info;
        }
    }
    
    // 구글 플레이 게임서비스 데이터 이벤트
    private void OnAchievementUpdated(UnionAssets.FLE.CEvent e)
    {
        GP_GamesResult result = e.data as GP_GamesResult;
    }
    
    // GameCenter uversal handler
    private void OnAchievementsLoaded(ISN_Result result)
    {
        // Detaches itself from GameCenterManager first, so it runs once per subscription. It then
        // submits 100 percent for each remote entry below 100 whose local counterpart has
        // Normalized exactly 1.
        GameCenterManager.OnAchievementsLoaded -= OnAchievementsLoaded;

        if(result.IsSucceeded)
        {
            foreach(AchievementTemplate t in GameCenterManager.achievements)
            {
                Achievement achievement = GetAchievementByID(t.id);
                if(achievement != null && achievement.Normalized == 1f && t.progress < 100f)
                {
                    GameCenterManager.submitAchievement(100f, t.id);
                }
            }
        }
    }
    
    // 구글 플레이 게임서비스 데이터 이벤트
    private void OnAchievementsLoaded(UnionAssets.FLE.CEvent e)
    {
        // Removes its listener before processing. Then, for each loaded remote achievement whose
        // local match has Normalized exactly 1, it calls CompleteAchievement when the remote side
        // is not finished.
        SA_Singleton<GooglePlayManager>.instance.removeEventListener("achievements_loaded", new UnionAssets.FLE.DataEventHandlerFunction(this.OnAchievementsLoaded));
    
        GooglePlayResult result = e.data as GooglePlayResult;
    
        if(result.isSuccess)
        {
            // Traversing all loaded achievements
            foreach(string id in SA_Singleton<GooglePlayManager>.instance.achievements.Keys)
            {
                GPAchievement achievement = SA_Singleton<GooglePlayManager>.instance.GetAchievement(id);
                if(achievement != null)
                {
                    Achievement myAchievement = GetAchievementByID(achievement.id);
                    if(myAchievement != null && myAchievement.Normalized == 1f)
                    {
                        // A totalSteps below 0 always passes this test. Otherwise the steps
                        // decide: 3 of 5 steps triggers the unlock, while 5 of 5 does not.
                        if(achievement.totalSteps < 0 || achievement.currentSteps < achievement.totalSteps)
                        {
                            CompleteAchievement(myAchievement);
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Linear search over all sets. The first set that recognises the ID wins, and null means no
    /// local achievement carries it.
    /// </summary>
    private Achievement GetAchievementByID(string id)
    {
        foreach(AchievementSet achievementSet in achievementSets.Values)
        {
            Achievement achievement = achievementSet.GetAchievementByID(id);
            if(achievement != null)
                return achievement;
        }

        return null;
    }

    #endregion //-- Events --
}
