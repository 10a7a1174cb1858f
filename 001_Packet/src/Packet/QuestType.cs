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
    }
}
