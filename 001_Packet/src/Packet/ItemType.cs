/*
 * Item classification: ItemCategory names broad groups, while ItemType numbers concrete kinds in
 * blocks of one hundred, with further values above 1000.
 */
namespace BMNet {
    public enum ItemCategory {
        None = -1,
        Weapon,
        Armor,
        Accessory,
        Expendable,
        RandomBox,

        // 클라이언트에서 쓰는 이름
        Asset = 5,
        /// <summary>
        /// Item and Equipment skip ahead to 10 and 14, leaving 6–9 and 11–13 unassigned.
        /// </summary>
        Item = 10,
        Equipment = 14,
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
        /// <summary>
        /// Implicit values count up from the block start (Upper = 101, Boots = 104). For Weapon
        /// through RandomBox the hundreds digit equals the ItemCategory value, e.g. Ring = 201
        /// gives 2 = Accessory.
        /// </summary>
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
        SalvationRevenge,

        // 클라이언트에서 쓰는 이름
        Ammo = 1004,
        Disposable = 1019,
        EagleCardPack = 1021,
        FairyCardPack = 1026,
        FairyEquipmentCardPack = 1027,
        Grenade = 1029,
        Hair = 1030,
        Legendary = 1046,
        RIDE_WINGS = 1051,
        Strong = 1055,
        Tail = 1057,
        Weapon = 1066,
    }
}
