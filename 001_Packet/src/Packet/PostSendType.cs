namespace BMNet {
    public enum PostSendType {
        None = 0,
        Attend = 1,     // 출석
        Companion = 2,  // 보조자(동료) 사망
        Corrupt = 3,    // 변절자 처치
        RankReward = 4, // 랭킹 보상
        Revenge = 5,    // 복수 성공
        Other = 9,

        // 클라이언트에서 쓰는 이름
        REVENGEQUEST_CHALLENGE_FAIL = 7,
    }


    public enum PostAttachType {
        None = 0,
        Gem = 1,
        Gold = 2,
        Bone = 3,
        Item = 4
    }
}
