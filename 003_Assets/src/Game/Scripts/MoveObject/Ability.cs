/*
 * Serializable plain stat block for a moving object: 32 skill values, attack, element and abnormal
 * power, defense, critical rate and four resistances.
 */
using UnityEngine;
using System;


[Serializable]
public class Ability
{
	public float[] SkillValues = new float[32];

	public float AttackPower = 0.0f;
	public float ElementPower = 0.0f;
	public float AbnormalPower = 0.0f;

	public float DefensePower = 0.0f;
	public int DefenseLevel = 0;

	public int CriticalRate = 0;

	public int FireResist = 0;
	public int WindResist = 0;
	public int ElectronicResist = 0;
	public int DarknessResist = 0;
}
