/*
 * Quest kinds: story kinds 0–2, pledge kinds 10–12 whose names match ItemType 500–502, and sparse
 * values from 20 upward.
 */
namespace BMNet {
    public enum QuestType {
        None = -1,
        Quest = 0,
        Episode,
        Prologue,

        // 서약
        SalvationJudge = 10,
        SalvationRetry,
        SalvationRevenge,

        // 클라이언트에서 쓰는 이름
        ALTEO = 20,
        Arena = 21,
        Dungeon = 22,
        DungeonHard = 23,
        legacy = 26,
        MONSTER_LANTING = 27,
        VERYEASY = 29,
    }
}
