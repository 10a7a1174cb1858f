namespace BMNet {
    public enum AchievementType {
        None = 0,
        Daily = 1,
        Permanent = 2,
        Event = 3,
    }

    public enum AchievementSubject {
        None = 0,
        Summon = 1,
        Buff = 2,
        Die = 3,
        LevelUp = 4,
        QuestSuccess = 5,
        QuestFail = 6,
        SalvationJudgeSuccess = 7,
        SalvationJudgeFail = 8,
        SalvationRevengeSuccess = 9,
        SalvationRevengeFail = 10,
        KillMonster = 11,
        KillCorrupt = 12,
        BackAttack = 13,
        PartsBreak = 14,
        ObjectBreak = 15,
        UsePotion = 16,
        Revive = 17,
        UseSkill = 18,
        GetTreasureBox = 19,
        Login = 20,
        SocialLogin = 21,
        Upgrade = 22,
        Manufacture = 23,
        ShardInchant = 24,
        ShardRemove = 25,
        Friends = 26,
        HaveGold = 27,
        HaveBone = 28,
        HaveEpicEquipment = 29,
        ManufactureItem = 30,
        UpgradeItem = 31,
        CollectItem = 32,
        ClearQuest = 33,
        ClearRank = 34,
        NoDamage = 35
    }

    public enum AchievementSubjectType {
        None = 0,
        Weapon = 1,
        Armor = 2,
        Accessory = 3,
        Gauntlet = 4,
        Monster = 5,
        Quest = 6,
        Rank = 7,
        Sword = 8,
        Lance = 9
    }
}
