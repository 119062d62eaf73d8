/*
 * Drives the scene's camera rig, player health and two-thumb foot control. Awake stores the single
 * instance used by the static health, damage and shake methods, and it computes the ground-plane
 * offsets that Update relies on. FixedUpdate pairs each touch with the left or right slot from the
 * previous step and turns it into walking, stomping or kicking on the two CmpFeet objects. Walking
 * moves the target z in m_posZwalk. Update eases the rig toward that target, drains health, blinks
 * the move-on hint when progress stalls, and sends clipping z values to LevelGenerator.update.
 * Every health change is clamped to 0–100 and pushed to GuiGame as health/100. ScoreTweenData only
 * holds the values for a score animation.
 */
using UnityEngine;


public class MasterControl : MonoBehaviour
{
	[HideInInspector]
    public static MasterControl instance = null;
    public const int LAYER_FX = 9;
    public CmpFeet _Feet0, _Feet1;
    public Camera camMain, camFx, camFinger;
    public Transform nodeShake;
	public float shakeConstant = 0f;
    public LinkedSpriteManager sprManager;
    /// <summary>
    /// camAngle is the X pitch given to all three cameras. camHeight is the rig height that Update
    /// eases back to after fnTiltLegWheight lowers the rig by 18.
    /// </summary>
    public float camAngle = 60 , camHeight = 580;
    public GameObject finishLine;


    [HideInInspector]
    public static Vector3 playerPos = new Vector3(0, 0, 0);
    /// <summary>
    /// These three offsets come from BuildProjectionRays. The first is measured from the rig z; the
    /// two clip offsets are measured from the player ground point.
    /// </summary>
    float m_playerPosOffsetZ = 0;
    float m_clipZPosAOffset = 0;
    float m_clipZPosBOffset = 0;
    [HideInInspector]
    public float clipZPosA = 0;
    [HideInInspector]
    public float clipZPosB = 0;
    [HideInInspector]
    public float clipZPosC = 0; //for fx - burst removal...
    [HideInInspector]
    public float bufferZ = 0;
    [HideInInspector]
    public float health = 100f;

    public GameObject dbgFingA;
    public GameObject dbgFingB;

    InputIOSFingers m_cachedInput;

    Ray m_ray0, m_ray1, m_ray2;
    RaycastHit m_rayHit0, m_rayHit1, m_rayHit2;
    float m_rayLengthA;
    float m_rayLengthB;

    /// <summary>
    /// Damage window for bullet roars. Hits inside a 4 s window are counted, and a roar plays once
    /// the count exceeds 8.
    /// </summary>
    float m_damageCountTimeRange = 4f;
    float m_damageCountTime = 0f;
    int m_damageCountAmountRange = 8;
    int m_damageCountAmount = 0;

    GameObject m_iTweenShakeNode;

    /// <summary>
    /// Move-on hint state. Every 10 s the furthest progress is stamped. Until the player gets 80
    /// past that stamp, the hint blinks.
    /// </summary>
    float m_moveOnTimeStamp = 0;
    float m_moveOnTimeInterval = 10;
    float m_moveOnZ_Stamp = 0;
    bool m_moveOnActive = false;

    public static void addHealth()
    {
        SfxManager.play("health");
        // Adds 25 health, capped at 100. For example, 90 becomes 100 and not 115.
        instance.health = Mathf.Min(100f, instance.health+25f);
        GuiGame.instance.setEnergy(instance.health / 100f);
    }

    public static void addHealthDestoyedHuman()
    {
        instance.health = Mathf.Min(100f, instance.health+0.3f);
        GuiGame.instance.setEnergy(instance.health / 100f);
    }

    public static void addHealthDestoyedCar()
    {
        instance.health = Mathf.Min(100f, instance.health + 0.5f);
        GuiGame.instance.setEnergy(instance.health / 100f);
    }

    public static void addHealthDestoyedTank()
    {
        instance.health = Mathf.Min(100f, instance.health + 2f);
        GuiGame.instance.setEnergy(instance.health / 100f);
    }

    public static void addHealthDestoyedBuilding()
    {
        instance.health = Mathf.Min(100f, instance.health + 1.3f);
        GuiGame.instance.setEnergy(instance.health / 100f);
    }

    /// <summary>
    /// In debug mode nothing happens. Otherwise health drops by 25 (strong) or 15, floored at 0, so
    /// 20 with a strong hit gives 0. The roar always plays, and the bullet damage window is pushed
    /// 4 s ahead.
    /// </summary>
    public static void hitTrap(Vector3 pos, bool strongDamage)
    {
        if (!Constants.debug)
        {
            if (Time.time > instance.m_damageCountTime)
            {
                instance.m_damageCountTime = Time.time + instance.m_damageCountTimeRange;
                instance.m_damageCountAmount = 0;
            }

            if (strongDamage)
            {
                instance.health = Mathf.Max(0, instance.health - 25);
            }
            else
            {
                instance.health = Mathf.Max(0, instance.health - 15);
            }

            SfxManager.play("roar");

            instance.m_damageCountTime = Time.time + instance.m_damageCountTimeRange;
            GuiGame.instance.setEnergy(instance.health / 100f);
        }
    }

    public static void hitBullet(Vector3 pos, bool strongDamage)
    {
        if (!Constants.debug)
        {
            // A new window starts only when the previous one has expired. Hits inside a live
            // window keep adding to the same count.
            if (Time.time > instance.m_damageCountTime)
            {
                instance.m_damageCountTime = Time.time + instance.m_damageCountTimeRange;
                instance.m_damageCountAmount = 0;
            }

            // Strong hits cost 2.5 health and count 2; weak hits cost 0.3 and count 1. Five strong
            // hits in one window count 2, 4, 6, 8, 10, so the fifth hit roars and the count
            // resets.
            if (strongDamage)
            {
                instance.health = Mathf.Max(0, instance.health - 2.5f);
                instance.m_damageCountAmount += 2;
            }
            else
            {
                instance.health = Mathf.Max(0, instance.health - 0.3f);
                instance.m_damageCountAmount++;
            }

            if (instance.m_damageCountAmount > instance.m_damageCountAmountRange)
            {
                SfxManager.play("roar");

                instance.m_damageCountTime = Time.time + instance.m_damageCountTimeRange;
                instance.m_damageCountAmount = 0;
            }
            GuiGame.instance.setEnergy(instance.health / 100f);
        }
    }

    /// <summary>
    /// Shake size and length both scale with strength. Strength 2 gives an amount of 12 on each
    /// axis over 3 s. iTween moves the hidden node, and the update callback copies that node's
    /// offset into nodeShake.
    /// </summary>
    public static void doShakeCamera(float strength)
    {
        float amountMult = 6.0f * strength;
        float timeMult = strength * 1.5f;
        iTween.ShakePosition(instance.m_iTweenShakeNode.gameObject, iTween.Hash("amount", Vector3.one*amountMult, "time", timeMult, "oncompletetarget", instance.gameObject, "oncomplete", "doShakeCameraDone", "onupdatetarget", instance.gameObject, "onupdate", "doShakeCameraUpdate"));
    }

    /// <summary>
    /// When the tween ends, the tween offset is dropped and only the constant jitter remains.
    /// </summary>
    public void doShakeCameraDone()
    {
		nodeShake.localPosition = getRandomConstantVector3();
    }

    public void doShakeCameraUpdate()
    {
		// The shake node sits at the origin, so its world position is exactly the shake offset.
		nodeShake.localPosition = m_iTweenShakeNode.transform.position + getRandomConstantVector3();
    }

    Vector3 getRandomConstantVector3()
    {
		// Returns an independent random offset in ±shakeConstant on each axis, or zero when
		// shakeConstant is 0 or negative.
		if (shakeConstant > 0)
		{
			return new Vector3(Random.Range(-shakeConstant, shakeConstant), Random.Range(-shakeConstant, shakeConstant), Random.Range(-shakeConstant, shakeConstant));
		}
		return Vector3.zero;
    }

    void Awake ()
    {
        instance = this;

        Constants.initScene();

        // The cameras are rotated before the rays are built, because the ray offsets depend on
        // camMain's final pitch.
        InitializeCameras();
        BuildProjectionRays();
        // The finger markers are only visible in debug mode; fnProcessThumbs toggles them per
        // touch after this.
        dbgFingA.renderer.enabled = dbgFingB.renderer.enabled = Constants.debug;

        // A bare node at the origin for iTween to shake, kept separate so the shake never moves
        // the rig itself.
        m_iTweenShakeNode = new GameObject();
        m_iTweenShakeNode.name = "iTweenShake";
        m_iTweenShakeNode.transform.position = Vector3.zero;
    }

    public void reset()
    {
        bufferZ = 180;
        float xOffset = 0;
        Vector3 p;

        // With bufferZ at 180, the start z is 180 - 150 + 40 = 70. Both clip values, the walk
        // target and the max all start at 70, so Update doesn't pull the rig anywhere on the first
        // frame.
        p = new Vector3(xOffset, this.transform.position.y, bufferZ - 150f + 40);
        this.transform.position = p;
        clipZPosA = clipZPosB = p.z;
        clipZPosC = 0;
        health = 100;

        m_posZwalk = m_posZwalkMax = p.z;

        // Clearing the stamps lets the move-on timer fire on the next Update, which re-stamps from
        // the current progress.
        m_moveOnTimeStamp = 0;
        m_moveOnZ_Stamp = 0;
        m_moveOnActive = false;
    }

    void InitializeCameras ()
    {
        // All three cameras share one pitch so the finger and fx views line up with the main view.
        Quaternion camRot = Quaternion.Euler(camAngle, 0, 0);
        camFinger.transform.rotation = camRot;
        camFx.transform.rotation = camRot;
        camMain.transform.rotation = camRot;

        Vector3 pos = this.transform.position;
        pos.y = camHeight;
        this.transform.position = pos;
    }

	/// <summary>
	/// Casts rays through the bottom-centre, the top-centre and the 20%-up centre of camMain's
	/// viewport onto the y = 0 plane. The results are kept as z offsets so they can later be added
	/// to a moving z without recasting.
	/// </summary>
	void BuildProjectionRays()
    {
        Plane hPlane = new Plane(Vector3.up, Vector3.zero);

        //cornerRaysA:
        m_ray0 = camMain.ViewportPointToRay(new Vector3(0.5f, 0f, 0f));
        m_ray1 = camMain.ViewportPointToRay(new Vector3(0.5f, 1f, 0f));

        hPlane.Raycast(m_ray0, out m_rayLengthA);
        hPlane.Raycast(m_ray1, out m_rayLengthB);
        Vector3 pOut0 = m_ray0.GetPoint(m_rayLengthA);
        Vector3 pOut1 = m_ray1.GetPoint(m_rayLengthB);


        //playerRay:
        m_ray2 = camMain.ViewportPointToRay(new Vector3(0.5f, 0.2f, 0f));
        float rayLenP;

        hPlane.Raycast(m_ray2, out rayLenP);
        Vector3 pOut = m_ray2.GetPoint(rayLenP);
        playerPos = pOut;

		//calc player pos
		m_playerPosOffsetZ = pOut.z-this.transform.position.z;

        // A is the far (top) view edge relative to the player point; B is the near (bottom) edge
        // relative to it.
        m_clipZPosAOffset = pOut1.z - pOut.z;
        m_clipZPosBOffset = pOut0.z - pOut.z;
    }

    /// <summary>
    /// Tilt targets set by fnTiltLegWheight; Update eases the rig's yaw and roll toward them.
    /// </summary>
    float m_TweenToTiltY;
    float m_TweenToTiltZ;

    /// <summary>
    /// m_posZwalk is the walk target z and m_posZwalkMax the farthest rig z reached. m_walk_playerZ
    /// is the target when the current drag began, and m_walk_dirLast is the last walking foot (-1
    /// left, 1 right).
    /// </summary>
    float m_posZwalk = 0;
    float m_posZwalkMax = 0;
    float m_walk_playerZ = 0;
    int m_walk_dirLast = 0;

    void Update ()
    {
        // Nothing moves or drains while paused or before Constants reports it is initialized.
        if (Constants.pause || !Constants.initialized) return;

        {
            // Pitch is forced to 0. Yaw and roll turn toward their targets by the shortest signed
            // gap times 6·dt, so a yaw read as 359.5 toward -0.8 turns by -0.3, not by -360.3.
            Vector3 angles = this.transform.eulerAngles;
            angles.x = 0;
            angles.y += fnGetShortAngleBetween2(m_TweenToTiltY, angles.y) * 6f * Time.deltaTime;
            angles.z += fnGetShortAngleBetween2(m_TweenToTiltZ, angles.z) * 6f * Time.deltaTime;
            this.transform.eulerAngles = angles;
        }

        // Height closes 2·dt of its gap to camHeight each frame. At 562 with dt 0.02 it becomes
        // 562 + 18·2·0.02 = 562.72.
        float moveYVector = transform.position.y + (camHeight - transform.position.y) *2f *Time.deltaTime;
        float moveZVector = 0;

        {
            float speedMult = 30f;
            float maxSpeedMult = 0.5f;
            // Near a block, the follow rate blends from 30 down to 0.5 as the walk target plus
            // z_blockDistanceTarget nears blockZ. A gap of 150 gives aberr 0.5 and a rate of 30 +
            // (0.5 - 30)·0.5 = 15.25. A gap of 300 or more snaps to the target.
            if (StopControl.blockZ != -1)
            {
                float aberr = (1f - Mathf.Abs((m_posZwalk + Constants.z_blockDistanceTarget) - StopControl.blockZ) / 300f);
                aberr = Mathf.Max(0f, Mathf.Min(1f, aberr));
                if (aberr > 0f)
                {
                    moveZVector = transform.position.z + ((m_posZwalk - transform.position.z) * (speedMult + (maxSpeedMult - speedMult) * aberr) * Time.deltaTime);
                }
                else
                {
                    moveZVector = m_posZwalk;
                }
            }
            else if (StopControl.blockTime + 2f > Time.time)
            {
                float aberr = (1f - ((Time.time - StopControl.blockTime) / 2f));
                aberr = Mathf.Max(0f, Mathf.Min(1f, aberr));
                if (aberr > 0f)
                {
                    moveZVector = transform.position.z + ((m_posZwalk - transform.position.z) * (speedMult + (maxSpeedMult - speedMult) * aberr) * Time.deltaTime);
                }
                else
                {
                    moveZVector = m_posZwalk;
                }
            }
            else if(m_posZwalk >= transform.position.z)
            {
                moveZVector = m_posZwalk;
            }
            else
            {
                moveZVector = transform.position.z + ((m_posZwalk - transform.position.z) * 3f * Time.deltaTime);
            }
        }

        // Under special power the easing result is ignored and the rig jumps to the walk target.
        // Both branches pin x to 0.
        if (Constants.specialPower)
        {
            this.transform.position = new Vector3(0, moveYVector, m_posZwalk);
        }
        else
        {
            this.transform.position = new Vector3(0, moveYVector, moveZVector);
        }

        playerPos = new Vector3(0, camHeight, transform.position.z + m_playerPosOffsetZ);

        // A distanceGoal of -1 disables this end condition.
        if ((int)playerPos.z > Level.level.distanceGoal && Level.level.distanceGoal != -1)
        {
            InitGameOver.trigger("distance");
        }

        // Health drains 1 per second, down to 0.
        MasterControl.instance.health = Mathf.Max(0, Mathf.Min(100f, MasterControl.instance.health-1f * Time.deltaTime));
        GuiGame.instance.setEnergy(MasterControl.instance.health / 100f);

        // The stamp only ever grows, because it takes the max with current progress.
        if (Time.time > m_moveOnTimeStamp + m_moveOnTimeInterval)
        {
            m_moveOnTimeStamp = Time.time;
            m_moveOnZ_Stamp = Mathf.Max(playerPos.z, m_moveOnZ_Stamp);
        }

        // fnGetSinLoop(0.5) has a 0.5 s period. The sine is above 0.5 between phases of 30° and
        // 150°, so the hint shows for about a third of each blink.
        if (playerPos.z < (m_moveOnZ_Stamp + 80))
        {
            m_moveOnActive = true;
            float t = fnGetSinLoop(0.5f);
            GuiGame.instance.setMoveOnVisibility((t > 0.5f));
        }
        else
        {
            // Once the player clears the stamp, the 10 s timer restarts from now.
            if (m_moveOnActive)
            {
                m_moveOnActive = false;
                m_moveOnTimeStamp = Time.time;
            }
            GuiGame.instance.setMoveOnVisibility(false);
        }

        {
            nodeShake.localPosition = getRandomConstantVector3();
        }

        //update clipping hole...
        clipZPosA = playerPos.z + m_clipZPosAOffset + 10;
        clipZPosB = m_posZwalkMax + m_playerPosOffsetZ + m_clipZPosBOffset - bufferZ;
        clipZPosC = playerPos.z + m_clipZPosBOffset;

        LevelGenerator.update(clipZPosA, clipZPosB);
    }

    /// <summary>
    /// Touch input is handled here, then playerPos is set from the walk target rather than from the
    /// eased rig z used in Update.
    /// </summary>
    void FixedUpdate ()
    {
        if (Constants.pause || !Constants.initialized) return;

        fnProcessThumbs();
        MasterControl.playerPos = new Vector3(0, camHeight, m_posZwalk + m_playerPosOffsetZ);
    }

    /// <summary>
    /// Returns a - b wrapped into (-180, 180] degrees. For example, a = 10 and b = 350 give 20.
    /// </summary>
    float fnGetShortAngleBetween2(float a, float b)
    {
        a = a * Mathf.Deg2Rad;
        b = b * Mathf.Deg2Rad;

        return Mathf.Atan2(Mathf.Sin(a - b), Mathf.Cos(a - b)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// The left leg sets yaw -0.8 and roll 1.1, and the right leg flips both signs. The rig also
    /// drops 18 below camHeight, and Update eases it back up, which gives each step a bob.
    /// </summary>
    void fnTiltLegWheight(bool isLeftLeg)
    {
        float legMult = 1f;
        if (!isLeftLeg)
        {
            legMult = -1f;
        }
        m_TweenToTiltY = -0.8f * legMult;
        m_TweenToTiltZ = 1.1f * legMult;

        Vector3 pos = this.transform.position;
        pos.y = camHeight - 18f;
        this.transform.position = pos;
    }

    /// <summary>
    /// cA and cB hold last step's left and right touches; tA and tB are built for this step. A
    /// fingerId of -1 is treated as no touch.
    /// </summary>
    TouchWrap cA = new TouchWrap(), cB = new TouchWrap();
    TouchWrap tA = new TouchWrap(), tB = new TouchWrap();

    void fnProcessThumbs()
    {
        // The slots are cleared each step, so a finger that lifts leaves its slot empty.
        tA = new TouchWrap();
        tB = new TouchWrap();

        if (Input.touchCount == 1)
        {
            TouchWrap tNow = new TouchWrap(Input.GetTouch(0));

            // A lone touch keeps the slot whose finger id it had last step; only a new finger is
            // placed by screen half.
            if(cA.fingerId!=-1 && tNow.fingerId==cA.fingerId)
            {
                tA = tNow;
            }
            else if(cB.fingerId!=-1 && tNow.fingerId==cB.fingerId)
            {
                tB = tNow;
            }
            else
            {
                //just asign to the side
                fnScreenSideAssignInput(tNow);
            }
        }
        else if (Input.touchCount >= 2)
        {
            TouchWrap tNow0 = new TouchWrap(Input.GetTouch(0));
            TouchWrap tNow1 = new TouchWrap(Input.GetTouch(1));

            if (cA.fingerId != -1 && tNow0.fingerId == cA.fingerId)
            {
                tA = tNow0;
            }
            else if (cB.fingerId != -1 && tNow0.fingerId == cB.fingerId)
            {
                tB = tNow0;
            }

            if (cA.fingerId != -1 && tNow1.fingerId == cA.fingerId)
            {
                tA = tNow1;
            }
            else if (cB.fingerId != -1 && tNow1.fingerId == cB.fingerId)
            {
                tB = tNow1;
            }

            // If only one touch matched, the other touch fills the empty slot whatever its screen
            // side.
            if(tA.fingerId==-1 && tB.fingerId!=-1)
            {
                if(tNow0.fingerId!=tB.fingerId)
                {
                    tA = tNow0;
                }
                else if (tNow1.fingerId != tB.fingerId)
                {
                    tA = tNow1;
                }
            }
            else if(tB.fingerId==-1 && tA.fingerId!=-1)
            {
                if (tNow0.fingerId != tA.fingerId)
                {
                    tB = tNow0;
                }
                else if (tNow1.fingerId != tA.fingerId)
                {
                    tB = tNow1;
                }
            }

            // With no matches, both touches go by screen half. If both are on the same half, the
            // second overwrites the first and the other slot stays empty.
            if(tA.fingerId==-1 && tB.fingerId==-1)
            {
                //just asign to the side
                fnScreenSideAssignInput(tNow0);
                fnScreenSideAssignInput(tNow1);
            }
        }

        // The left slot drives _Feet0 and the right slot drives _Feet1. Empty slots go through the
        // release path.
        fnProcessSingleThumb(_Feet0, tA, cA, fnIsTouchValid(tA), true);
        fnProcessSingleThumb(_Feet1, tB, cB, fnIsTouchValid(tB), false);

        if (Constants.debug)
        {
            if (fnIsTouchValid(tA))
            {
                dbgFingA.transform.position = getFeetFromScreenPos(new Vector2(tA.position.x, tA.position.y));
                dbgFingA.renderer.enabled = true;
            }
            else
            {
                dbgFingA.renderer.enabled = false;
            }

            if (fnIsTouchValid(tB))
            {
                dbgFingB.transform.position = getFeetFromScreenPos(new Vector2(tB.position.x, tB.position.y));
                dbgFingB.renderer.enabled = true;
            }
            else
            {
                dbgFingB.renderer.enabled = false;
            }
        }

        // Kept for finger-id matching in the next step.
        cA = tA;
        cB = tB;
    }

    /// <summary>
    /// Screen position where the current walking drag was anchored.
    /// </summary>
    Vector2 m_walk_A = Vector2.zero;

    void fnProcessWalking(Vector2 finger2dPos, bool isLeft, CmpFeet feet, TouchWrap touch)
    {
        int dirNow = isLeft ? -1 : 1;
        // The drag is re-anchored on a new touch, on a switch of foot, or while the foot is not
        // yet in stomp. That last case covers the first frame, because fnProcessSingleThumb
        // switches the foot to stomp only after this call.
        if (touch.phase == TouchPhase.Began || dirNow != m_walk_dirLast || feet.switchMode != CmpFeet.e_switchModes.stomp)
        {
            m_walk_dirLast = dirNow;
            m_walk_A = finger2dPos;
            m_walk_playerZ = m_posZwalk;
        }

        if (touch.phase == TouchPhase.Moved)
        {
            // Dragging down the screen walks forward. With GuiTools.scale at 1, a 100 px downward
            // drag adds 185 to the start z.
            m_posZwalk = m_walk_playerZ - (finger2dPos - m_walk_A).y * GuiTools.scale * 1.85f;
            // The target can't fall more than bufferZ behind the farthest point, and it can't pass
            // the block minus z_blockDistanceTarget.
            m_posZwalk = Mathf.Max(m_posZwalk, m_posZwalkMax - bufferZ);

            if (StopControl.blockZ != -1)
            {
                m_posZwalk = Mathf.Min(m_posZwalk, StopControl.blockZ - Constants.z_blockDistanceTarget);
            }

            m_posZwalkMax = Mathf.Max(this.transform.position.z, m_posZwalkMax);
        }
    }

    void fnProcessSingleThumb(CmpFeet feet, TouchWrap tNow, TouchWrap tOld, bool isActive, bool isLeftFeet)
    {
        float areaMarginMult = 0.88f;

        // Touches in the top 12% of the screen are ignored entirely, so the foot keeps whatever
        // state it already had.
        if (tNow.position.y > Screen.height * areaMarginMult)
        {
            return;
        }
        Vector2 finger2dPos = new Vector2(tNow.position.x, Mathf.Min(Screen.height * areaMarginMult, tNow.position.y));

        if (isActive)
        {
            Vector3 finger3dPos = getFeetFromScreenPos(finger2dPos);

            // With one finger down, the touch walks. The foot is planted under the finger, and the
            // stamp and stomp sound play once per plant, guarded by isRestingLeg.
            if (Input.touchCount == 1)
            {
                //walking mode
                fnProcessWalking(finger2dPos, isLeftFeet, feet, tNow);

                if (feet.switchMode != CmpFeet.e_switchModes.stomp)
                {
                    feet.SwitchMode(CmpFeet.e_switchModes.stomp, finger2dPos);
                    feet.transform.position = getFeetFromScreenPos(finger2dPos);

                    fnSetRestingLegAndStamp(feet);
                    SfxManager.play("stomp", feet.transform.position);
                }
                else if (!feet.isRestingLeg)
                {
                    fnSetRestingLegAndStamp(feet);
                    SfxManager.play("stomp", feet.transform.position);
                }
            }
            else
            {
                // First contact of a two-finger touch records the anchor point and time that the
                // hold and kick tests measure from.
                if (!feet.isConnectedGround)
                {
                    feet.isConnectedGround = true;
                    feet.pos2FeetFirstSet = finger3dPos;
                    feet.pos2FeetFirstSetTime = Time.time;

                    feet.transform.localScale = new Vector3(1, 1, 1);
                }

                if (!feet.isKicking)
                {
                    if (!feet.isRestingLeg)
                    {
                        float dScreen = (finger3dPos - feet.pos2FeetFirstSet).magnitude;

                        // dScreen is a world distance on the ground plane. Staying within 12 of
                        // the anchor past t_feetHoldAndPlaceAction plants the foot.
                        if (dScreen <= 12f && Time.time > feet.pos2FeetFirstSetTime + Constants.t_feetHoldAndPlaceAction)
                        {
                            //stomping the foor on the ground only
                            feet.SwitchMode(CmpFeet.e_switchModes.stomp, finger2dPos);
                            feet.isRestingLeg = true;
                            FingerFxGenerator.stampFx(feet.transform.position, feet.isLeft);
                            SfxManager.play("stomp", feet.transform.position);
                            fnTiltLegWheight(feet.feetSide == CmpFeet.e_feetSide.left);
                        }
                        else
                        {
                            // Until the foot is planted or kicks, it sits halfway between the
                            // anchor and the finger.
                            feet.transform.position = (finger3dPos + feet.pos2FeetFirstSet) / 2f;
                            // Moving more than 8·GuiTools.scale before t_feetSwipeActionGate
                            // starts a kick. After that gate a swipe can no longer kick.
                            if (dScreen > 8.0f*GuiTools.scale && Time.time < feet.pos2FeetFirstSetTime + Constants.t_feetSwipeActionGate)
                            {
                                //kicking forward...
                                feet.isKicking = true;
                                feet.SwitchMode(CmpFeet.e_switchModes.kick, finger2dPos);

                                feet.assignKickScale(fnGetKickScale(dScreen));

                                //play sfx
                                SfxManager.play("whoosh", feet.transform.position);

                                //rotate foot to the dir it's facing...
                                float x = finger3dPos.x - feet.pos2FeetFirstSet.x;
                                // Atan2(x, z) gives yaw from +z, so a swipe straight ahead is 0°
                                // and a swipe toward +x is 90°.
                                float z = finger3dPos.z - feet.pos2FeetFirstSet.z;
                                float forwardAtan = Mathf.Atan2(x, z);
                                float atanDeg = forwardAtan * Mathf.Rad2Deg;

                                feet.transform.rotation = Quaternion.Euler(0, atanDeg, 0);
                            }
                        }

                    }
                }
                else
                {
                    // During a kick the foot follows the finger, and its scale and facing keep
                    // updating from the anchor.
                    feet.transform.position = finger3dPos;

                    float dScreen = (finger3dPos - feet.pos2FeetFirstSet).magnitude;
                    feet.assignKickScale(fnGetKickScale(dScreen));

                    //rotate foot to the dir it's facing...
                    float x = finger3dPos.x - feet.pos2FeetFirstSet.x;
                    float z = finger3dPos.z - feet.pos2FeetFirstSet.z;
                    float forwardAtan = Mathf.Atan2(x, z);
                    float atanDeg = forwardAtan * Mathf.Rad2Deg;

                    feet.transform.rotation = Quaternion.Euler(0, atanDeg, 0);
                }
            }
        }
        else
        {
            // On release, a stomping foot that was not yet planted plants now with stamp, sound
            // and tilt. A kick just ends, and every visible foot is then hidden and its flags
            // cleared.
            feet.isConnectedGround = false;
            if (feet.switchMode != CmpFeet.e_switchModes.hidden)
            {
                if (feet.switchMode == CmpFeet.e_switchModes.kick)
                {
                }
                else if (!feet.isRestingLeg)
                {
                    FingerFxGenerator.stampFx(feet.transform.position, feet.isLeft);
                    SfxManager.play("stomp", feet.transform.position);
                    fnTiltLegWheight(feet.feetSide == CmpFeet.e_feetSide.left);
                }

                feet.SwitchMode(CmpFeet.e_switchModes.hidden, finger2dPos);
                feet.isRestingLeg = false;
                feet.isKicking = false;
            }
            else
            {
                feet.isKicking = false;
                feet.isRestingLeg = false;
            }
        }
    }

    float fnGetKickScale(float dScreen)
    {
        // Linear in distance: 0.1 at 2, rising 1.5 per 180. For example, 92 gives 0.1 + 0.75 =
        // 0.85.
        return 0.1f + ((dScreen - 2.0f) / 180f * 1.5f);
    }

    /// <summary>
    /// Marks the foot planted, ends any kick, then stamps and tilts. The caller plays the stomp
    /// sound.
    /// </summary>
    void fnSetRestingLegAndStamp(CmpFeet feet)
    {
        feet.isRestingLeg = true;
        feet.isKicking = false;
        FingerFxGenerator.stampFx(feet.transform.position, feet.isLeft);
        fnTiltLegWheight(feet.feetSide == CmpFeet.e_feetSide.left);
    }

    #region utils

    bool fnIsTouchValid(TouchWrap t)
    {
        return (t.fingerId == -1) ? false : true;
    }

    bool fnIsLeftSide(Vector2 inp)
    {
        // Strictly left of the centre counts as left, so a touch exactly at half width goes to the
        // right slot.
        return ((inp.x < (Screen.width * 0.5f)) ? true : false);
    }

    void fnScreenSideAssignInput(TouchWrap inp)
    {
        if (fnIsLeftSide(inp.position))
        {
            tA = inp;
        }
        else
        {
            tB = inp;
        }
    }

    /// <summary>
    /// Index 0 writes tA and 1 writes tB. It returns false only for -1, so any other index returns
    /// true without writing a slot.
    /// </summary>
    bool fnSortAssignInput(int closestCacheInp, TouchWrap inp)
    {
        if (closestCacheInp != -1)
        {
            if (closestCacheInp == 0)
            {
                tA = inp;
            }
            else if (closestCacheInp == 1)
            {
                tB = inp;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scores how well a touch continues each previous touch and returns 0 for A, 1 for B, or -1 on
    /// a tie. The distance threshold is 2, or 4 with two touches down, or 12 with one.
    /// </summary>
    int fnGetClosestCacheInput(TouchWrap to)
    {
        float distanceThreshold = 2;
        //establish if is beginning of a gesture from the pos of the second finger
        if (Input.touchCount == 2)
        {
            distanceThreshold = 4;
            //meaning that one of the input can be a gesture that is starting but not a second finger already touching the screen
        }
        else if (Input.touchCount == 1)
        {
            distanceThreshold = 12;
        }

        float deltaA = (to.position - cA.position).magnitude;
        float deltaB = (to.position - cB.position).magnitude;

        // A cached touch whose x is exactly 0 is treated as empty for the direction and
        // screen-half scores.
        bool isValidA = (cA.position.x == 0) ? false : true;
        bool isValidB = (cB.position.x == 0) ? false : true;

        //first select which points are aligned within view delta look ahead - depends on the delta length
        int resScoreA = 0;
        int resScoreB = 0;

        float bearingThreshold = 5.625f;
        // Direction only counts for touches that moved more than the threshold. Only the
        // better-aligned cached touch can earn +2, and equal angles earn neither.
        if (to.deltaPosition.magnitude > distanceThreshold)
        {
            float deltaAngleA = Mathf.Abs(fnGetRadAngleDiff(fnGetRadAngle(cA.deltaPosition), fnGetRadAngle(to.deltaPosition)));
            float deltaAngleB = Mathf.Abs(fnGetRadAngleDiff(fnGetRadAngle(cB.deltaPosition), fnGetRadAngle(to.deltaPosition)));

            if (isValidA && deltaAngleA < deltaAngleB)
            {
                if (deltaAngleA * Mathf.Rad2Deg <= bearingThreshold)
                {
                    resScoreA += 2;
                }
            }
            if (isValidB && deltaAngleA > deltaAngleB)
            {
                if (deltaAngleB * Mathf.Rad2Deg <= bearingThreshold)
                {
                    resScoreB += 2;
                }
            }
        }

        // A mostly vertical move earns +1 for a cached touch on the same screen half.
        if (Mathf.Abs(to.deltaPosition.y) > Mathf.Abs(to.deltaPosition.x))
        {
            if (isValidA && cA.position.x < Screen.width / 2f && to.position.x < Screen.width / 2f)
            {
                resScoreA += 1;
            }

            if (isValidB && cB.position.x > Screen.width / 2f && to.position.x > Screen.width / 2f)
            {
                resScoreB += 1;
            }
        }

        // If both cached touches are within the threshold, the nearer one gets +3. With one touch
        // down, being 3 from A and 10 from B (threshold 12) gives A the +3.
        if (deltaA <= distanceThreshold && deltaB <= distanceThreshold)
        {
            if (deltaA < deltaB)
            {
                resScoreA += 3;
            }
            else
            {
                resScoreB += 3;
            }
        }
        else
        {
            if (deltaA <= distanceThreshold)
            {
                resScoreA += 1;
            }
            if (deltaB <= distanceThreshold)
            {
                resScoreB += 1;
            }
        }

        if (resScoreA > resScoreB)
        {
            return 0;
        }
        else if (resScoreA < resScoreB)
        {
            return 1;
        }
        return -1;
    }

    float fnGetRadAngleDiff(float rad1, float rad2)
    {
        // Wraps the difference into (-π, π] radians.
        return Mathf.Atan2(Mathf.Sin(rad1 - rad2), Mathf.Cos(rad1 - rad2));
    }

    float fnGetRadAngle(Vector2 delta)
    {
        return Mathf.Atan2(delta.y, delta.x);
    }

    Vector3 getFeetFromScreenPos(Vector2 posScreen)
    {
        Plane hPlane = new Plane(Vector3.up, Vector3.zero);
        // Pixels become viewport coordinates by dividing by the screen size. The ray meets the y =
        // 0 plane, and y is forced to 0 in the result.
        Ray ray = camMain.ViewportPointToRay(new Vector3(posScreen.x / Screen.width, posScreen.y / Screen.height, 0f));
        float distPF;
        hPlane.Raycast(ray, out distPF);
        Vector3 resFeetPos = ray.GetPoint(distPF);
        return new Vector3(resFeetPos.x, 0, resFeetPos.z);
    }

    float fnGetSinLoop(float intTime)
    {
        // The phase runs from 0 to 1 within each intTime period, so the sine completes one full
        // cycle per period.
        return (Mathf.Sin((Time.time % intTime) / intTime * Mathf.PI * 2));
    }

    #endregion


    #region debugging

    /// <summary>
    /// Editor lines: magenta marks clip A, yellow the near edge of the current view, and green the
    /// near edge at the farthest reached point. A second green line marks that edge moved bufferZ
    /// back, which is clip B. Any exception is swallowed so gizmo drawing can't fail.
    /// </summary>
    void OnDrawGizmos ()
    {
        try
        {
            //------clip- calcs
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(new Vector3(-250, 0, clipZPosA), new Vector3(250, 0, clipZPosA));

            Gizmos.color = Color.yellow;
            float w = 240;
            float posBZ0 = playerPos.z + m_clipZPosBOffset;
            Gizmos.DrawLine(new Vector3(-w, 0, posBZ0), new Vector3(w, 0, posBZ0));

            Gizmos.color = Color.green;
            float posBZ1 = m_posZwalkMax + m_playerPosOffsetZ + m_clipZPosBOffset;
            Gizmos.DrawLine(new Vector3(-100, 0, posBZ1), new Vector3(100, 0, posBZ1));
            Gizmos.DrawCube(new Vector3(0, 0, posBZ1), Vector3.one * 8f);
            Gizmos.DrawLine(new Vector3(-w, 0, posBZ1 - bufferZ), new Vector3(w, 0, posBZ1 - bufferZ));
        }
        catch
        {
        }
    }
    #endregion
}

/// <summary>
/// Plain data holder; nothing here runs the animation.
/// </summary>
public class ScoreTweenData
{
    public Vector3 posA;
    public Vector3 posB;
    public Vector3 scaleA;
    public Vector3 scaleB;
    public float timeA;
    public float timeB;
    public float timeD;
    public Transform transform;
    public PlanePlain plane;
    /// <summary>
    /// Sets the data for the score animation.
    /// </summary>
    /// <param name="tr">Our current animations transform.</param>
    /// <param name="pl">Our plane.</param>
    /// <param name="tA">Time set for end of first animation</param>
    /// <param name="tB">Time set for end of second animation</param>
    /// <param name="pA">The animations initial(current) position.</param>
    /// <param name="pB">The animations end position.</param>
    /// <param name="sA">The initial scale.</param>
    /// <param name="sB">The final scale.</param>
    public ScoreTweenData(Transform tr, PlanePlain pl, float tA, float tB, Vector3 pA, Vector3 pB, Vector3 sA, Vector3 sB)
    {
        transform = tr;
        plane = pl;
        timeA = tA;
        timeB = tB;
        // Length of the second stage. tA 1.0 and tB 1.5 give 0.5.
        timeD = tB - tA;
        posA = pA;
        posB = pB;
        scaleA = sA;
        scaleB = sB;
    }
}
