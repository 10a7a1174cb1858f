/*
 * A skill tab for the PostBox user that rebuilds skill points from that user's worn items and
 * redraws the skill list on each Init.
 */
using BM;
using BMNet;
using UnityEngine;

public class RevengeSkillTabControl : SkillTabControl
{
    private PostBox post;

    public override void Wake()
    {
        post = UnityEngine.Object.FindObjectOfType<PostBox>();

        base.Wake();
    }

    public override void Init()
    {
        base.Init();
        skill_info.Init();
        skill_info.SetData(post.User.wear_item);

        // Cleared before the loop so that points from an earlier Init are not kept. Each worn item
        // then updates the same dictionary by ref.
        skills_point.Clear();
        for (int i = 0, max = post.User.wear_item.Count; i < max; ++i)
        {
            WearItemData wear = post.User.wear_item[i];
            AbilityCalculator.GetSkillPoint(wear, ref skills_point);
        }
        SetSkillList();
    }

    public override void Select()
    {
        post.SetInformation();
        base.Select();
    }
}
