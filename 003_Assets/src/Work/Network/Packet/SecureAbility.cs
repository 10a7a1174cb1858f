/// <summary>
/// Holds the same stats as Ability, but in the anti-cheat library's ObscuredFloat and ObscuredInt
/// types. Init copies every value from an Ability or another SecureAbility. Clear zeroes the
/// values, and Add and Remove sum or subtract another SecureAbility field by field. GetSkillValue
/// reads one SkillValues slot indexed by a SkillType.
/// </summary>
public class SecureAbility
{
	/// <summary>
	/// Fixed at 32 slots; every method loops over exactly 32 indices, so a source array shorter
	/// than that throws partway, after earlier slots were overwritten.
	/// </summary>
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat[] SkillValues = new CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat[32];

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat AttackPower = 0.0f;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat ElementPower = 0.0f;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat AbnormalPower = 0.0f;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat DefensePower = 0.0f;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt DefenseLevel = 0;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt CriticalRate = 0;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt FireResist = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt WindResist = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ElectronicResist = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt DarknessResist = 0;

	/// <summary>
	/// Plain values become obscured ones through implicit conversion on assignment; a null info
	/// throws before any field changes.
	/// </summary>
	public void Init(Ability info)
	{
		for (int i = 0; i < 32; ++i)
			SkillValues[i] = info.SkillValues[i];

		AttackPower = info.AttackPower;
		ElementPower = info.ElementPower;
		AbnormalPower = info.AbnormalPower;

		DefensePower = info.DefensePower;
		DefenseLevel = info.DefenseLevel;

		CriticalRate = info.CriticalRate;

		FireResist = info.FireResist;
		WindResist = info.WindResist;
		ElectronicResist = info.ElectronicResist;
		DarknessResist = info.DarknessResist;
	}

	/// <summary>
	/// The SkillValues array itself is kept; only its 32 elements are overwritten.
	/// </summary>
	public void Init(SecureAbility info)
	{
		for (int i = 0; i < 32; ++i)
			SkillValues[i] = info.SkillValues[i];

		AttackPower = info.AttackPower;
		ElementPower = info.ElementPower;
		AbnormalPower = info.AbnormalPower;

		DefensePower = info.DefensePower;
		DefenseLevel = info.DefenseLevel;

		CriticalRate = info.CriticalRate;

		FireResist = info.FireResist;
		WindResist = info.WindResist;
		ElectronicResist = info.ElectronicResist;
		DarknessResist = info.DarknessResist;

	}

	public void Clear()
	{
		for (int i = 0; i < 32; ++i)
			SkillValues[i] = 0.0f;

		AttackPower = 0.0f;
		ElementPower = 0.0f;
		AbnormalPower = 0.0f;

		DefensePower = 0.0f;
		DefenseLevel = 0;

		CriticalRate = 0;

		FireResist = 0;
		WindResist = 0;
		ElectronicResist = 0;
		DarknessResist = 0;
	}

	/// <summary>
	/// For example, AttackPower 10 plus an info with AttackPower 2.5 gives 12.5.
	/// </summary>
	public void Add(SecureAbility info)
	{
		for (int i = 0; i < 32; ++i)
			SkillValues[i] += info.SkillValues[i];

		AttackPower += info.AttackPower;
		ElementPower += info.ElementPower;
		AbnormalPower += info.AbnormalPower;

		DefensePower += info.DefensePower;
		DefenseLevel += info.DefenseLevel;

		CriticalRate += info.CriticalRate;

		FireResist += info.FireResist;
		WindResist += info.WindResist;
		ElectronicResist += info.ElectronicResist;
		DarknessResist += info.DarknessResist;
	}

	/// <summary>
	/// Undoes Add: adding then removing the same info restores int fields exactly, while float
	/// fields may drift by rounding.
	/// </summary>
	public void Remove(SecureAbility info)
	{
		for (int i = 0; i < 32; ++i)
			SkillValues[i] -= info.SkillValues[i];

		AttackPower -= info.AttackPower;
		ElementPower -= info.ElementPower;
		AbnormalPower -= info.AbnormalPower;

		DefensePower -= info.DefensePower;
		DefenseLevel -= info.DefenseLevel;

		CriticalRate -= info.CriticalRate;

		FireResist -= info.FireResist;
		WindResist -= info.WindResist;
		ElectronicResist -= info.ElectronicResist;
		DarknessResist -= info.DarknessResist;
	}

	/// <summary>
	/// A SkillType whose int value lies outside 0 to 31 throws IndexOutOfRangeException.
	/// </summary>
	public float GetSkillValue(SkillType type)
	{
		return SkillValues[(int)type];
	}
}
