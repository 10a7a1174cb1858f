/*
 * A friends tab that adds nothing to the base FriendsTabControl selection.
 */
using UnityEngine;
using BM;
using BMNet;

public class SNSFriendsTabControl : FriendsTabControl
{
	public override void Select()
	{
		base.Select();
	}
}
