/*
 * Evaluates one condition for a behaviour tree node. CanExecute reads one number about the
 * monster, its target, the player or the game, selected by Needs, and CompareValue tests that
 * number against Value using the operator in Compare. Angles come from Vector3.Angle and can be
 * widened to a clockwise 0–360 range through AngleDir and ContAngle. Animation status is reduced
 * to a STATUS code by GetStatus. Each instance belongs to a BM_NeedsBase parent, which supplies
 * TRUE_COUNT.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
public class BM_Determine
{
    public BM_Determine()
    { }
    /// <summary>
    /// Reseeds Unity's global random generator with the current second on every construction, and
    /// casts monController to MonsterController, so any other MoveController type throws here.
    /// </summary>
    public BM_Determine(BM_NeedsBase _parent, MoveController monController, NeedsNumeric needs, NeedsCompare compare, float value)
    {
        UnityEngine.Random.seed = System.DateTime.Now.Second;
        parent = _parent;
        monsterController = (MonsterController)monController;
        this.Needs = needs;
        Compare = compare;
        Value = value;
    }
    /// <summary>
    /// Shared by all instances; GetRnd turns its double in [0, 1) into a float.
    /// </summary>
    private static System.Random rnd = new System.Random();
    public static float GetRnd() { return GlobalParser.Parse<float>(rnd.NextDouble(), 0f); }
    public NeedsNumeric Needs;
    public NeedsCompare Compare;
    public float Value;
    protected DateTime coolTimeTimer = DateTime.Now.AddMinutes(-60);

    protected MonsterController monsterController;
    protected BM_NeedsBase parent;

    /// <summary>
    /// Codes returned by GetStatus for MY_STATUS and TARGET_STATUS, so a Value of 102 with EQUAL
    /// tests for moving; 6 and 9 to 100 are not used.
    /// </summary>
    enum STATUS
    {
        NONE = 0,
        HIT_1 = 1,
        HIT_2 = 2,
        HIT_3 = 3,
        STUN = 4,
        USE_POTION = 5,

        ATTACK = 7,
        SKILL = 8,

        IDLE = 101,
        MOVE = 102,
        GUARD = 103,
        GAZE = 104
    }
    /// <summary>
    /// Most cases that need a target return false when there is none, but FOUND_TARGET,
    /// PLAYER_DISTANCE, TARGET_LEVEL and TARGET_STATUS compare 0 instead, so PLAYER_DISTANCE with
    /// LESS 5 passes when no player is found. Unknown Needs values pass.
    /// </summary>
    public bool CanExecute()
    {
        // Refreshes the target first so every case below sees the current one.
        monsterController.SearchTargetController();
        switch (Needs)
        {
            case NeedsNumeric.NONE:
                return true;
            case NeedsNumeric.TARGET_DISTANCE:
                return CompareValue(monsterController.GetTargetDistance());
            case NeedsNumeric.TARGET_ANGLE:
                if (monsterController.TargetController == null)
                    return false;
                Vector3 dir = (monsterController.TargetController.transform.position - monsterController.transform.position).normalized;
                // 0 to 360 degrees, measured clockwise from the monster's facing; see ContAngle.
                float angle = ContAngle(monsterController.transform.forward, dir);
                return CompareValue(angle);
            case NeedsNumeric.TARGET_ANGLE_ABS:
                if (monsterController.TargetController == null)
                    return false;
                Vector3 dir2 = (monsterController.TargetController.transform.position - monsterController.transform.position).normalized;
                // Unsigned 0 to 180, so left and right read the same.
                var angle2 = Vector3.Angle(monsterController.transform.forward, dir2);
                return CompareValue(angle2);
            case NeedsNumeric.MY_ANGLE_FROM_TARGET_ABS:
                if (monsterController.TargetController == null)
                    return false;
                // Direction from the target to the monster, measured against the target's facing:
                // 0 means the monster stands straight in front of the target and 180 means
                // straight behind it.
                Vector3 dir3 = (monsterController.transform.position - monsterController.TargetController.transform.position).normalized;
                var angle3 = Vector3.Angle(monsterController.TargetController.transform.forward, dir3);
                return CompareValue(angle3);
            case NeedsNumeric.MY_ANGLE_FROM_PLAYER_ABS:
                if (monsterController.SearchPlayer() == null)
                    return false;
                Vector3 dir4 = (monsterController.transform.position - monsterController.SearchPlayer().transform.position).normalized;
                var angle4 = Vector3.Angle(monsterController.SearchPlayer().transform.forward, dir4);
                return CompareValue(angle4);
            case NeedsNumeric.MY_HP:
                return CompareValue(monsterController.HP.health);
            case NeedsNumeric.TARGET_HP:
                if (monsterController.TargetController == null)
                    return false;
                return CompareValue(monsterController.TargetController.HP.health);
            case NeedsNumeric.MY_HP_PER:
                // Health as a percentage of maxHealth, forced to 0 once health is at or below
                // zero.
                float hp = monsterController.HP.health <= 0 ? 0 : (monsterController.HP.health / monsterController.HP.maxHealth) * 100f;
                return CompareValue(hp);
            case NeedsNumeric.TARGET_HP_PER:
                if (monsterController.TargetController == null)
                    return false;
                return CompareValue(monsterController.TargetController.HP.health / monsterController.TargetController.HP.maxHealth * 100.0f);
            case NeedsNumeric.RANDOM_FLOAT_1:
                // The value lies in [0, 1), so LESS with a Value of 0.3 passes about 30 percent of
                // the time.
                return CompareValue(GetRnd());
            case NeedsNumeric.AM_I_FRIEND:
                return CompareValue(monsterController.IsFriend ? 1 : 0);
            case NeedsNumeric.FOUND_TARGET:
                if (monsterController.TargetController == null)
                    return CompareValue(0);
                // Heights are flattened to 0 so only horizontal distance counts; the result is 1
                // within DetectDistance and 0 otherwise, including when there is no target.
                Vector3 myPos = monsterController.transform.position; myPos = new Vector3(myPos.x, 0, monsterController.transform.position.z);
                Vector3 tPos = monsterController.TargetController.transform.position; tPos = new Vector3(tPos.x, 0, monsterController.TargetController.transform.position.z);
                var dis = Vector3.Distance(myPos, tPos);
                var f_result = dis <= monsterController.DetectDistance ? 1 : 0;
                return CompareValue(f_result);
            case NeedsNumeric.PLAYER_DISTANCE:
                if (monsterController.SearchPlayer() == null)
                    return CompareValue(0);
                // Uses the same flattening for the player; with no player the reading is 0.
                Vector3 myPos_ = monsterController.transform.position; myPos_ = new Vector3(myPos_.x, 0, monsterController.transform.position.z);
                Vector3 tPos_ = monsterController.SearchPlayer().transform.position; tPos_ = new Vector3(tPos_.x, 0, monsterController.SearchPlayer().transform.position.z);
                var dis_ = Vector3.Distance(myPos_, tPos_);
                return CompareValue(dis_);
            case NeedsNumeric.MY_LEVEL:
                return CompareValue(monsterController.Level);
            case NeedsNumeric.TARGET_LEVEL:
                return CompareValue(monsterController.TargetController == null ? 0 : monsterController.TargetController.Level);
            case NeedsNumeric.MY_STATUS:
                return CompareValue(GetStatus(monsterController));
            case NeedsNumeric.TARGET_STATUS:
                return CompareValue(monsterController.TargetController == null ? 0 : GetStatus(monsterController.TargetController));
            case NeedsNumeric.TARGET_IS_CHARACTER:
                if (monsterController.TargetController == null)
                    return false;
                // 1 when the target is a ComradeController or a PlayerController, otherwise 0.
                return CompareValue(monsterController.TargetController == null ? 0 : (monsterController.TargetController is ComradeController || monsterController.TargetController is PlayerController) ? 1 : 0);
			case NeedsNumeric.MY_STANCE:
				float curStance = 0;
				// Monsters without a lance animation read as stance 0.
				if((monsterController.CharacterAnimation as LanceComradeAnimation) != null)
				{
					curStance = ((LanceComradeAnimation)monsterController.CharacterAnimation).curStanceTo;
				}
				return CompareValue(curStance);
            case NeedsNumeric.IS_GAME_END:
                // Looks up the object named "GameMgr" on every call; the reading is 1 only when
                // the current process equals End.
                var w_gameMgr = GameObject.Find("GameMgr").GetComponent<GameMgr>();
                return CompareValue(GlobalParser.Parse<int>(w_gameMgr.CurProcess, 0) != (int)GameMgr.GameProcess.End ? 0 : 1);
            case NeedsNumeric.GAME_PROCESS:
                var w_gameMgr2 = GameObject.Find("GameMgr").GetComponent<GameMgr>();
                return CompareValue(GlobalParser.Parse<int>(w_gameMgr2.CurProcess, 0));
			case NeedsNumeric.TRUE_COUNT:
				return CompareValue(parent.TrueCount);
            default:
                return true;
        }
    }

    /// <summary>
    /// srcValue stands on the left, so LESS means srcValue &lt; Value. EQUAL and NOT_EQUAL compare
    /// floats exactly, which suits whole-number readings such as flags, levels and status codes. An
    /// unknown operator fails.
    /// </summary>
    public bool CompareValue(float srcValue)
    {
        switch (Compare)
        {
            case NeedsCompare.EQUAL: return srcValue == Value ? true : false;
            case NeedsCompare.LESS: return srcValue < Value ? true : false;
            case NeedsCompare.LESS_OR_EQUAL: return srcValue <= Value ? true : false;
            case NeedsCompare.BIGGER: return srcValue > Value ? true : false;
            case NeedsCompare.BIGGER_OR_EQUAL: return srcValue >= Value ? true : false;
            case NeedsCompare.NOT_EQUAL: return srcValue != Value ? true : false;
            default: return false;
        }
    }

    /// <summary>
    /// Widens Vector3.Angle to a clockwise 0–360 range: a target 30 degrees to the right gives 30,
    /// one 30 degrees to the left gives 330, and one straight behind gives 180 because AngleDir
    /// returns 0 there.
    /// </summary>
    public float ContAngle(Vector3 fwd, Vector3 targetDir)
    {
        float theta = Vector3.Angle(fwd, targetDir);
        if (AngleDir(fwd, targetDir, Vector3.up) == -1)
        {
            theta = 360 - theta; // Angle is positive
            // A left angle of almost zero would land just under 360; it is pulled back below zero,
            // so 0.00001 becomes 359.99999 and then -0.00001, reading as straight ahead.
            if (theta > 359.9999f)
                theta -= 360f;
            return theta;
        }
        else
        {
            return theta;
        }
    }
    /// <summary>
    /// 1 when targetDir is clockwise from fwd seen from above, -1 when counter-clockwise, 0 when
    /// parallel or opposite.
    /// </summary>
    public int AngleDir(UnityEngine.Vector3 fwd, UnityEngine.Vector3 targetDir, UnityEngine.Vector3 up)
    {
        UnityEngine.Vector3 perp = UnityEngine.Vector3.Cross(fwd, targetDir);
        float dir = UnityEngine.Vector3.Dot(perp, up);

        if (dir > 0.0f)
        {
            return 1;
        }
        else if (dir < 0.0f)
        {
            return -1;
        }
        else
        {
            return 0;
        }

    }
    /// <summary>
    /// Classifies the controller's current layer-0 animator state as a STATUS code, returned as an
    /// int.
    /// </summary>
    private int GetStatus(MoveController moveController)
    {
        STATUS curStatus = STATUS.NONE;


        Animator ani = moveController.GetComponentInChildren<Animator>();
        if (ani == null)
        {
            // No Animator in the children counts as IDLE (101).
            return GlobalParser.Parse<int>(STATUS.IDLE, 0);
        }
        AnimatorStateInfo curState = ani.GetCurrentAnimatorStateInfo(0);
        float speed = ani.GetFloat("Speed");
        // The order of these checks decides overlaps. Idle, hit, stun and potion states win even
        // while Speed is above 0. Any other state with a positive Speed counts as MOVE. Skill and
        // guard states are recognised only when Speed is 0 or below.
        if (curState.nameHash == global::BehaviorTree.idle_State)
        {
            curStatus = STATUS.IDLE;
        }
        else if (curState.nameHash == global::BehaviorTree.hit1_State)
        {
            curStatus = STATUS.HIT_1;
        }
        else if (curState.nameHash == global::BehaviorTree.hit2_State)
        {
            curStatus = STATUS.HIT_2;
        }
        else if (curState.nameHash == global::BehaviorTree.hit3_State)
        {
            curStatus = STATUS.HIT_3;
        }
        else if (curState.nameHash == global::BehaviorTree.stunHash_state)
        {
            curStatus = STATUS.STUN;
        }
        else if (curState.nameHash == global::BehaviorTree.usePortion_State)
        {
            curStatus = STATUS.USE_POTION;
        }
        else if (speed > 0)
        {
            curStatus = STATUS.MOVE;
        }
        else if (curState.nameHash == global::BehaviorTree.skill1_state
            || curState.nameHash == global::BehaviorTree.skill2_state
            || curState.nameHash == global::BehaviorTree.skill3_state
            || curState.nameHash == global::BehaviorTree.skill4_state
            || curState.nameHash == global::BehaviorTree.skill5_state
            || curState.nameHash == global::BehaviorTree.skill6_state)
        {
            curStatus = STATUS.SKILL;
        }
        else if (curState.nameHash == global::BehaviorTree.guard_state)
        {
            curStatus = STATUS.GUARD;
        }
        else if (moveController.GetComponent<global::BehaviorTree>() != null && moveController.GetComponent<global::BehaviorTree>().IsGazing)
        {
            curStatus = STATUS.GAZE;
        }
        else
        {
            // Every other state falls through to ATTACK (7), so an unrecognised animation with no
            // speed reads as an attack.
            curStatus = STATUS.ATTACK;
        }
        return GlobalParser.Parse<int>(curStatus, 0);

    }
}
}
