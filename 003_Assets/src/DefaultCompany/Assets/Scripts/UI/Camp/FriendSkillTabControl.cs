/*
 * Skill tab that lists skill points summed from the worn items of the friend held by
 * FriendsSection.
 */
using BMNet;
using Com.Noodle.Service.Api.GameJson;
using dfScriptLite;
using UnityEngine;

public class FriendSkillTabControl : SkillTabControl
{
    private FriendsSection friends;

    public override void Wake()
    {
        friends = FindObjectOfType<FriendsSection>();
        base.Wake();
    }

    public override void Init()
    {
        base.Init();

        skill_info.Init();
        skill_info.SetData(friends.Friend.wear_item);

        // Cleared first so that only this friend's items feed GetSkillPoint, which receives the
        // list by ref.
        skills_point.Clear();

        for (int i = friends.Friend.wear_item.Count, j = 0; j < i; j++)
        {
            WearItemData inventory = friends.Friend.wear_item[j];
            AbilityCalculator.GetSkillPoint(inventory, ref skills_point);
        }

        SetSkillList();
    }

    public override void Select()
    {
        friends.SetInformation();

        base.Select();
    }
}
