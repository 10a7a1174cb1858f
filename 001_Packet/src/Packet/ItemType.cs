namespace BMNet {
    public enum ItemCategory {
        None = -1,
        Weapon,
        Armor,
        Accessory,
        Expendable,
        RandomBox
    }

    public enum ItemType {
        None = -1,

        // 무기
        Gauntlet = 0,
        Blade = 1,
        Lance = 2,
        Shackle = 3,

        // 방어구
        Head = 100,
        Upper,
        Lower,
        Gloves,
        Boots,

        // 장신구
        Necklace = 200,
        Ring,
        Bracelet,

        // 소모품
        Material = 300,
        WeaponUpgrade,
        ArmorUpgrade,
        Buff,
        Recovery,
        Revive,
        Shard,
        Summon,
        Hide,

        // 랜덤
        Box = 400,
        Gem,
        Gold,
        Bone,

        // 서약
        SalvationJudge = 500,
        SalvationRetry,
        SalvationRevenge
    }
}
