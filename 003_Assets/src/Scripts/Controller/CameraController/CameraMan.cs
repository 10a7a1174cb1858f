/*
 * Keeps the main camera following the player at a fixed offset. It biases the look point toward a
 * locked monster and can play a zoom in, hold and zoom out sequence. Reset must run first, because
 * it binds the player and the camera transform. Before that, FixedUpdate's lock state is None and
 * LateUpdate returns early. FixedUpdate picks, keeps or drops the locked monster every half
 * second. LateUpdate reads that lock through GetOffset, applies the zoom offset, and eases the
 * camera toward the result. Lock, UnLock and ZoomIn are the outside controls.
 */
using UnityEngine;

public class CameraMan : MonoBehaviour
{
    /// <summary>
    /// Idle auto-locks the closest hostile. Lock keeps a target until it dies, is deactivated or
    /// strays beyond unFocusDistance. Unlock blocks auto-locking until no hostile remains within
    /// unFocusDistance. None is the default before Reset and makes FixedUpdate do nothing.
    /// </summary>
    private enum LockState
    {
        None,
        Idle,
        Lock,
        Unlock
    }

    /// <summary>
    /// ZoomIn can only start a zoom from None. In eases toward destOffset, Hold stays there until
    /// OnEndZoom fires, and Out eases back to initOffset.
    /// </summary>
    private enum ZoomState
    {
        None,
        In,
        Hold,
        Out
    }

    public float fov = 40f;

    /// <summary>
    /// Search radius for the Idle auto-lock and for Lock().
    /// </summary>
    public float focusDistance = 6.0f;
    /// <summary>
    /// A locked monster farther than this is dropped, and Unlock lasts until no hostile is within
    /// this radius.
    /// </summary>
    public float unFocusDistance = 6.0f;
    /// <summary>
    /// Share of the player-to-monster vector added to the look point; 0.5 aims at the midpoint
    /// between them.
    /// </summary>
    public float distanceRatio = 0.5f;

    /// <summary>
    /// Smoothing time for SmoothDamp; cameraVelocity holds SmoothDamp's running state and must
    /// persist between frames.
    /// </summary>
    private float cameraSmoothing = 0.05f;

    private Vector3 cameraVelocity = Vector3.zero;

    public bool forceTopView;

    /// <summary>
    /// Default offset and rotation. The rotation is set only in Reset, so afterwards the camera
    /// only translates.
    /// </summary>
    private Vector3 pos = new Vector3(0, 8, -10);
    private Vector3 eulerAngle = new Vector3(35, 0, 0);

    private Camera mainCamera;
    private Transform mainCameraTransform;

    /// <summary>
    /// initOffset is the resting offset measured in Reset, destOffset is the zoomed offset, and
    /// curOffset is the eased value between them.
    /// </summary>
    private Vector3 initOffset;
    private Vector3 destOffset;
    private Vector3 curOffset;
    private Vector3 curFocusPoint = Vector3.zero;

    private PlayerController player;
    private MonsterController monster;

    private LockState lockState;

    private ZoomState zoomState = ZoomState.None;

    private float zoomInSpeed;
    private float zoomOutSpeed;
    private float zoomHoldTime;
    private bool zoomFocusPlayer;

    public MonsterController FocusedMonster { get { return monster; } }

    // 검색 함수가 다소 무거우니 늦게 실행시킨다.
    private float delaySearch = 0.5f;

    /// <summary>
    /// Binds the player and resets the lock and zoom state. Bloom and the Fog child are destroyed
    /// when the GameCore flags turn them off, and the camera's AudioListener is removed in every
    /// case.
    /// </summary>
    public void Reset(PlayerController controller)
    {
        player = controller;

        mainCamera = Camera.main;
        mainCamera.fieldOfView = fov;

        mainCameraTransform = mainCamera.transform;

        MobileBloom bloom = mainCamera.GetComponent<MobileBloom>();

        if (!GameCore.useBloom)
        {
            if (bloom != null)
            {
                Destroy(bloom);
            }
        }

        if (!GameCore.useFog)
        {
            Transform fog = mainCamera.transform.FindChild("Fog");
            if (fog != null)
            {
                Destroy(fog.gameObject);
            }
        }

        AudioListener listener = mainCamera.GetComponent<AudioListener>();
        if (listener != null)
        {
            Destroy(listener);
        }

        // forceTopView puts the camera pos.y straight above the player, looking down. The offset
        // is read back after placement, so with the defaults it is (0, 8, -10).
        if (forceTopView)
        {
            mainCameraTransform.position = new Vector3(0, pos.y, 0) + player.CachedTransform.position;
            mainCameraTransform.rotation = Quaternion.Euler(90, 0, 0);
        }
        else
        {
            mainCameraTransform.position = pos + player.CachedTransform.position;
            mainCameraTransform.rotation = Quaternion.Euler(eulerAngle);
        }
        
        initOffset = mainCameraTransform.position - player.CachedTransform.position;
        curFocusPoint = player.CachedTransform.position;

        monster = null;
        lockState = LockState.Idle;

        zoomHoldTime = 0f;
        zoomInSpeed = 0f;
        zoomOutSpeed = 0f;
        zoomState = ZoomState.None;
        zoomFocusPlayer = false;
        curOffset = initOffset;
        destOffset = initOffset;

        // Cancels an OnEndZoom still pending from an earlier zoom, so it cannot flip the fresh
        // state to Out.
        CancelInvoke("OnEndZoom");

        delaySearch = 0.5f;
    }

    /// <summary>
    /// Retargeting runs at most once per 0.5 s of fixed time, and the countdown restarts after each
    /// full pass even when nothing changed.
    /// </summary>
    private void FixedUpdate()
    {
        delaySearch -= Time.fixedDeltaTime;
        if (delaySearch > 0f)
        {
            return;
        }

        if (player != null && !player.HP.IsAlive)
        {
            monster = null;
            lockState = LockState.Idle;
            return;
        }

        switch (lockState)
        {
            case LockState.Idle:
                {
                    MonsterController target = GetClosestMonsterController(focusDistance);
                    if (target != null)
                    {
                        monster = target;
                        lockState = LockState.Lock;
                    }
                    else
                    {
                        monster = null;
                    }
                }
                break;
            case LockState.Lock:
                if (monster != null)
                {
                    // A dead or hidden target is swapped for the closest one in range. Only when
                    // no replacement is found does the state fall back to Idle.
                    if (!monster.HP.IsAlive || !monster.gameObject.activeSelf)
                    {
                        monster = null;

                        MonsterController target = GetClosestMonsterController(focusDistance);
                        if (target != null)
                        {
                            monster = target;
                        }
                        else
                        {
                            lockState = LockState.Idle;
                        }
                    }
                    else
                    {
                        float distance = Util.GetDistanceBetweenController(player, monster);

                        if (distance > unFocusDistance)
                        {
                            monster = null;
                            lockState = LockState.Idle;
                        }
                    }
                }
                break;
            // Stays unlocked while any targetable hostile is near, so auto-lock does not grab a
            // monster right after the player released it.
            case LockState.Unlock:
                {
                    MonsterController target = GetClosestMonsterController(unFocusDistance);
                    if (target == null)
                    {
                        monster = null;
                        lockState = LockState.Idle;
                    }
                }
                break;
        }
  
        delaySearch = 0.5f;
    }

    /// <summary>
    /// Runs after other updates, so it uses the player's final position for the frame.
    /// </summary>
    private void LateUpdate()
    {
        if (player == null)
        {
            return;
        }

        if (!player.HP.IsAlive)
        {
            return;
        }

        curFocusPoint = GetOffset();

        Vector3 focusPoint = curFocusPoint;
        Vector3 offset = initOffset;

        switch (zoomState)
        {
            case ZoomState.None:
                zoomHoldTime = 0f;
                zoomInSpeed = 0f;
                zoomOutSpeed = 0f;
                zoomFocusPlayer = false;
                break;
            case ZoomState.In:
                {
                    // The zoom can centre on the player instead of the monster-biased point, and
                    // the look point is raised one unit while zoomed.
                    if (zoomFocusPlayer)
                    {
                        focusPoint = player.CachedTransform.position;
                    }

                    focusPoint.y += 1.0f;

                    // Lerp by deltaTime times speed closes a fixed share of the remaining gap each
                    // frame; speed 5 at 60 fps closes about 8%.
                    curOffset = Vector3.Lerp(curOffset, destOffset, Time.deltaTime * zoomInSpeed);
                    offset = curOffset;

                    Vector3 diff = curOffset - destOffset;
                    // Once within 0.1 units of the zoomed offset, the state switches to Hold and
                    // OnEndZoom is scheduled zoomHoldTime seconds later.
                    if (diff.sqrMagnitude < 0.01f)
                    {
                        Invoke("OnEndZoom", zoomHoldTime);
                        zoomState = ZoomState.Hold;
                    }
                }
                break;
            case ZoomState.Hold:
                if (zoomFocusPlayer)
                {
                    focusPoint = player.CachedTransform.position;
                }

                focusPoint.y += 1.0f;

                offset = destOffset;
                break;
            case ZoomState.Out:
                curOffset = Vector3.Lerp(curOffset, initOffset, Time.deltaTime * zoomOutSpeed);
                offset = curOffset;

                // Out ends within about 0.32 units of initOffset (squared 0.1), and SmoothDamp
                // absorbs the last small jump.
                if ((curOffset - initOffset).sqrMagnitude < 0.1f)
                {
                    zoomState = ZoomState.None;
                }
                break;
        }

        Vector3 destPos = focusPoint + offset;
        mainCameraTransform.position = Vector3.SmoothDamp(mainCameraTransform.position, destPos, ref cameraVelocity, cameraSmoothing);
    }

    /// <summary>
    /// Returns the smoothed look point, not an offset. With a lock, it eases toward the point
    /// distanceRatio of the way from player to monster. Without one, it snaps to the player when
    /// within 0.8 units.
    /// </summary>
    private Vector3 GetOffset()
    {
        Vector3 offset = player.CachedTransform.position;

        if (!player.HP.IsAlive)
        {
            return offset;
        }

        if (monster != null)
        {
            Vector3 delta = monster.CachedTransform.position - player.CachedTransform.position;
            delta *= distanceRatio;

            offset += delta;

            return Vector3.Slerp(curFocusPoint, offset, Time.deltaTime * 2f);
        }
        else
        {
            float sqr_distance = (curFocusPoint - offset).sqrMagnitude;
            if (sqr_distance > 0.64f)
            {
                // The rate is 100 minus the squared gap, clamped to 4 to 100. At 1 unit it is 99,
                // so the interpolation step at 60 fps exceeds 1 and the point snaps. From 10 units
                // on, the rate is 4, which gives a slow glide.
                return Vector3.Slerp(curFocusPoint, offset, Time.deltaTime * Mathf.Clamp(100f - sqr_distance, 4f, 100f));
            }
        }

        return offset;
    }

    /// <summary>
    /// Returns the nearest targetable, non-friendly monster other than the current lock, comparing
    /// squared distances. Returns null if the player is missing or dead.
    /// </summary>
    private MonsterController GetClosestMonsterController(float radius)
    {
        if (player == null || !player.HP.IsAlive)
        {
            return null;
        }

        Collider[] colliders = GetCandidates(radius);

        float sqr_min_distance = float.MaxValue;
        MonsterController closest = null;

        foreach (Collider collider in colliders)
        {
            MonsterController controller = collider.GetComponent<MonsterController>();

            if (controller != monster && controller != null && controller.IsTargetable() && !controller.IsFriend)
            {
                float sqr_distance = (player.CachedTransform.position - controller.CachedTransform.position).sqrMagnitude;
                if (sqr_distance < sqr_min_distance)
                {
                    sqr_min_distance = sqr_distance;
                    closest = controller;
                }
            }
        }

        return closest;
    }

    /// <summary>
    /// Cycles targets for Lock(). It picks the candidate with the smallest yaw, in the range 0 to
    /// 360, of the rotation from the current direction, so one at 10 degrees beats one at 350.
    /// monster must already be set.
    /// </summary>
    private MonsterController GetNextMonsterController(float radius)
    {
        if (player == null || !player.HP.IsAlive)
        {
            return null;
        }

        Collider[] colliders = GetCandidates(radius);

        Vector3 curDir = monster.CachedTransform.position - player.CachedTransform.position;
        float angle_diff = float.MaxValue;
        MonsterController result = null;

        foreach (Collider collider in colliders)
        {
            MonsterController controller = collider.GetComponent<MonsterController>();

            if (controller != monster && controller != null && controller.IsTargetable() && !controller.IsFriend)
            {
                Vector3 nextDir = controller.CachedTransform.position - player.CachedTransform.position;

                Quaternion rotation = Quaternion.FromToRotation(curDir, nextDir);
                float angle = rotation.eulerAngles.y;

                if (angle < angle_diff)
                {
                    angle_diff = angle;
                    result = controller;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Candidates are colliders inside a sphere around the player, filtered to the player's hostile
    /// layers.
    /// </summary>
    private Collider[] GetCandidates(float radius)
    {
        int layer_mask = player.GetHostileLayers();

        return Physics.OverlapSphere(player.CachedTransform.position, radius, layer_mask);
    }

    /// <summary>
    /// With no lock, this takes the closest monster; with one, it takes the next by angle. If
    /// nothing qualifies, the current state is kept.
    /// </summary>
    public void Lock()
    {
        MonsterController target = null;

        if (monster == null)
        {
            target = GetClosestMonsterController(focusDistance);
        }
        else
        {
            target = GetNextMonsterController(focusDistance);
        }

        if (target != null)
        {
            monster = target;
            lockState = LockState.Lock;
        }
    }

    public void UnLock()
    {
        monster = null;
        lockState = LockState.Unlock;
    }

    /// <summary>
    /// The zoomed offset keeps the resting direction; with the default offset and distance 6 it is
    /// about (0, 3.75, -4.69).
    /// </summary>
    public void ZoomIn(float in_speed, float distance, float hold_time, float out_speed, bool focus_player)
    {
        if (zoomState != ZoomState.None)
        {
            return;
        }

        zoomInSpeed = in_speed;
        zoomOutSpeed = out_speed;
        zoomHoldTime = hold_time;
        zoomFocusPlayer = focus_player;

        curOffset = initOffset;
        destOffset = initOffset.normalized * distance;

        zoomState = ZoomState.In;
    }

    /// <summary>
    /// Called through Invoke after the hold time; it pins curOffset to the zoomed value and starts
    /// easing back.
    /// </summary>
    private void OnEndZoom()
    {
        curOffset = destOffset;

        zoomState = ZoomState.Out;
    }
}
