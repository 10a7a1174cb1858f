/*
 * Acts as an invisible sensor for the CannonController on its parent. About every half second it
 * checks a sphere of radius detectDistance for colliders on hostile layers. It sets the cannon's
 * OpenFire flag from that check.
 */
using UnityEngine;

using Com.Noodle;

public class SpotController : MoveController
{
    public float detectDistance = 3.0f;
    
    private CannonController cannon;
    private float scanTargetTime;

    protected override void Init()
    {
        cachedTransform = transform;
        gm = Util.GetGameManager();
    }

    /// <summary>
    /// The parent's cannon is looked up on every Reset, and the sensor's own renderer is hidden.
    /// </summary>
    protected override void Reset()
    {
        cannon = GetComponentInParent<CannonController>();
        if (renderer != null)
        {
            renderer.enabled = false;
        }
    }

    protected override void Update ()
    {

    }

    protected override void FixedUpdate()
    {
        if (cannon == null)
            return;

        // Inside FixedUpdate, Time.deltaTime gives the fixed step. The scan runs once the total
        // passes 0.5 s, then the timer resets.
        scanTargetTime += Time.deltaTime;
        if (scanTargetTime > 0.5f)
        {
            var layer = GetHostileLayers();
            var colliders = Physics.OverlapSphere(cachedTransform.position, detectDistance, layer);
            if (colliders.Length > 0)
            {
                cannon.OpenFire = true;
            }
            else
            {
                cannon.OpenFire = false;
            }
            scanTargetTime = 0f;
        }
    }

    public override void OnDamage(Affect_Damage affect)
    {
    }

    public override void OnDie(Affect_Damage affect)
    {
    }
    
    /// 補足する対象のレイヤーを返す。
    public override int GetHostileLayers()
    {
        var layer = 0;
        switch (LayerMask.LayerToName(gameObject.layer))
        {
            case "dummy":
            {
                layer = 1 << LayerMask.NameToLayer("player");
                layer |= 1 << (LayerMask.NameToLayer("nightmare") & 0x1f);
                layer |= 1 << (LayerMask.NameToLayer("fallen") & 0x1f);
                layer |= 1 << (LayerMask.NameToLayer("giant") & 0x1f);
                layer |= 1 << (LayerMask.NameToLayer("breakable") & 0x1f);
            }
            break;
        }

        return layer;
    }
    
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(cachedTransform.position, detectDistance);
    }
}
