/*
 * Abstract tab base whose subclasses fill the values labels; unselecting does nothing.
 */
using BMNet;
using dfScriptLite;
using UnityEngine;

public abstract class CharacterInfoTabControl : TabControl
{
    public dfLabel[] values;

    public abstract void SetInformation();

    public override void Unselect() {}
}
