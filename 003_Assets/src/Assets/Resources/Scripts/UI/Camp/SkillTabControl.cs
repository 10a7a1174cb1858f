/*
 * The base for skill tabs. A subclass fills skills_point, then SetSkillList makes one prefab per
 * SkillType. SetSkills binds each prefab to skill data and shows its points. Selecting a skill
 * shows its Frame child, hides the previous one and passes the skill to skill_info.
 */
using System.Collections.Generic;
using BM;
using BMNet;
using UnityEngine;

public abstract class SkillTabControl : TabControl
{
    public dfScrollPanel skill_panel;
    public SkillInformation skill_info;

    /// <summary>
    /// Points per skill type. SetSkills reads a missing key as zero.
    /// </summary>
    protected Dictionary<SkillType, int> skills_point = new Dictionary<SkillType, int>();
    protected Dictionary<SkillType, dfControl> skill_list;
    /// <summary>
    /// The highlighted skill. It is null until SetSkills or a click selects one, and Clear does not
    /// reset it.
    /// </summary>
    protected SecureSDataSkill select_skill;

    protected void SetSkillList()
    {
        skill_list = new Dictionary<SkillType, dfControl>();

        GameObject source = ResourcesMgr.LoadResource("UI/Camp/Skill") as GameObject;
        // Walks SkillType values upward from AddMaxHP while the raw value is below 32, adding one
        // prefab per value with its Frame hidden.
        for (SkillType j = SkillType.AddMaxHP; (int)j < 32; ++j)
        {
            dfControl child = skill_panel.AddPrefab(source);
            skill_list.Add(j, child);
            for (int i = 0; i < child.Controls.Count; ++i)
            {
                dfControl child2 = child.Controls[i];
                if (child2.name == "Frame")
                    child2.IsVisible = false;
            }
        }
    }

    public void SetSkills()
    {
        foreach (KeyValuePair<SkillType, dfControl> item in skill_list)
        {
            // 버튼 바인딩
            ButtonDataBinding button = item.Value.GetComponent<ButtonDataBinding>();
            button.binding = SelectSkill;

            // 포인트가 0 이면 해당 스킬을 사용안한걸로 간주한다.
            int point = 0;
            // If FindByPoint returns null, the button falls back to Find with the type and 1, so
            // unused skills can still be clicked and inspected.
            skills_point.TryGetValue(item.Key, out point);
            SecureSDataSkill skill = SystemDataMgr.Instance.PlayerSkillMgr.FindByPoint(item.Key, point);
            if (skill != null)
            {
                button.data = skill;
            }
            else
            {
                button.data = SystemDataMgr.Instance.PlayerSkillMgr.Find(item.Key, 1);

            }

            // When nothing is selected yet, only the first entry reached in dictionary order is
            // auto-selected.
            if (select_skill == null)
                SelectSkill(button.data);

            // 스킬 정보 표시
            for (int i = 0, max2 = item.Value.Controls.Count; i < max2; ++i)
            {
                dfControl child = item.Value.Controls[i];
                switch (child.name)
                {
                case "Sprite":
                    dfSprite sprite = child as dfSprite;
                    sprite.SpriteName = item.Key.ToString();
                    if (skill != null)
                        sprite.Color = Color.white;
                    else
                        sprite.Color = new Color32(50, 50, 50, 255);
                    break;
                case "Point":
                    dfLabel level = child as dfLabel;
                    level.Text = point.ToString();
                    break;
                }
            }
        }
    }

    public void UnSelectSkill(SkillType type)
    {
        // The dictionary indexer throws if the type has no entry, for example before SetSkillList
        // has run.
        dfControl group = skill_list[type].GetComponent<dfControl>();
        for (int i = 0; i < group.Controls.Count; ++i)
        {
            dfControl child = group.Controls[i];
            if (child.name == "Frame")
                child.IsVisible = false;
        }
    }

    public void SelectSkill<T>(T data)
    {
        // The previous Frame is hidden first so that only one entry shows as selected.
        if (select_skill != null)
            UnSelectSkill(select_skill.Type);

        SecureSDataSkill skill = data as SecureSDataSkill;
        select_skill = skill;
        dfControl group = skill_list[skill.Type].GetComponent<dfControl>();
        for (int i = 0; i < group.Controls.Count; ++i)
        {
            dfControl child = group.Controls[i];
            if (child.name == "Frame")
                child.IsVisible = true;
        }
        skill_info.SelectSkill(skill);
    }

    public override void Unselect()
    {
    }

    public override void Clear()
    {
        Util.AllRemoveChildControl(skill_panel);
        skills_point.Clear();
        skill_info.Clear();

        base.Clear();
    }
}
