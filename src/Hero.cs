/*
 * Moves and animates the player character. FixedUpdate reads left, right and jump input from
 * IngameUI, probes the rock layers with short linecasts from the feet and head, and sets the
 * Rigidbody2D velocity. UpdatePlayer, which is called from outside, picks the animation clip and
 * the facing from the state of the last physics step. InitPlayer must run before play, because it
 * loads the character data, the collider size, the probe offsets and the animation library. Skills
 * change through SetActiveSkill, which ends the previous skill before it starts the next one; fly
 * and teleport replace walking with kinematic motion toward a target rock. Being caught between
 * floor and rock leads to death, or, with the rebirth skill, to a zombie state that revives after
 * timed animations.
 */
using UnityEngine;

public class Hero : MonoBehaviour
{
    public GameObject skillEffectObject;
    public GameObject dustObject;
    public GameObject safeObject;
    public GameObject flyTargetObject;

    float jumpDuration;

    // 최고 이동속도.
    private float maxWalkSpeed = 7f;
    /// <summary>
    /// Horizontal speed while airborne. InitPlayer overwrites both this and maxWalkSpeed from the
    /// player's speed stat.
    /// </summary>
    private float maxFlySpeed = 6f;
    // 이동속도.
    private float moveVel;

    // 점프를 위한 상승력.
    private float jumpForce = 580f;
    // 점프.
    private bool isJump;
    // 이동 방향.
    private float h;

    // 점프시 플레이어와 땅의 체크.
    private bool isGrounded;
    // 아래로 떨어지는 방향의 상승력 정도.
    private float GRAVITY_SCALE = 4f;
    // 스킬 이동 속도.
    private float skillFlySpeed = 10f;
    /// <summary>
    /// Speed along the straight line to the teleport target. skillFlySpeed plays the same role for
    /// the fly skill.
    /// </summary>
    private float skillTeleportSpeed = 25f;

    // 머리 체크.
    private bool isHeadHit;

    private float maxSpeed;

    /// <summary>
    /// Offsets from the transform position, set in UpdateByID from the collider size. FixedUpdate
    /// runs each linecast from the position to the position plus one of these offsets.
    /// </summary>
    private Vector3 groundLeft;
    private Vector3 groundRight;
    private Vector3 groundCenter;
    private Vector3 headCheck;
    private Vector3 deadCheck;

    /// <summary>
    /// ST_PLAY is normal control. In ST_ZOMBIE and ST_DEAD, FixedUpdate returns early, and
    /// UpdatePlayer also stops choosing clips while in ST_ZOMBIE.
    /// </summary>
    private enum STATE {
        ST_PLAY = 0,
        ST_ZOMBIE,
        ST_DEAD
    }

    tk2dSprite playerSprite;
    tk2dSpriteAnimator playerAnimator;
    tk2dSpriteAnimator playerDustAnimator;
    tk2dSpriteAnimator playerSafeAnimator;

    tk2dSpriteAnimator skillEffectAnimator;
    tk2dSpriteAnimation skillEffectAnimation;

    /// <summary>
    /// Cached each UpdatePlayer call and returned by GetX. InitPlayer resets it to 0.
    /// </summary>
    float lastX;

    /// <summary>
    /// The skills swap stay, move and jump to their skill variants, and EndSkill or EndPlay
    /// restores them. sitClip falls back to stayClip.
    /// </summary>
    tk2dSpriteAnimationClip sitClip;
    tk2dSpriteAnimationClip moveClip;
    tk2dSpriteAnimationClip jumpClip;
    tk2dSpriteAnimationClip stayClip;

    STATE state;
    /// <summary>
    /// Multiplies the walking and air speed. SetSpeedUp sets it to 2.5 and ending the speed skill
    /// sets it back to 1.
    /// </summary>
    float speedRate = 1.0f;

    /// <summary>
    /// -1 means no skill is active. currentID holds the player ID given to InitPlayer.
    /// </summary>
    int activeSkillID = -1;
    int currentID = -1;
    PlayerData data; 

    GameObject skillBG;
    GameObject skillBGPrefab;
    /// <summary>
    /// Set once UpdateByID has run. Until then EndPlay does nothing, because playerAnimator is not
    /// yet cached.
    /// </summary>
    bool isLoaded;
    /// <summary>
    /// While true, UpdatePlayer leaves the current clip alone, so a skill transition animation is
    /// not overridden by the stay, move or jump clips.
    /// </summary>
    bool isSkillClip;

    /// <summary>
    /// isTeleport covers the whole teleport sequence, from the first effect clip to the last.
    /// isTeleportMoving covers only the moving phase between them.
    /// </summary>
    bool isTeleport;
    bool isTeleportMoving;

    /// <summary>
    /// Counts target hops in the current teleport. FixedUpdate ends the move on the arrival after
    /// the count reaches 2.
    /// </summary>
    int teleportCount;

    /// <summary>
    /// Places the safe effect 1.2 units above the player's feet.
    /// </summary>
    static Vector3 safeOffset = new Vector3(0f, 1.2f, 0f);

    void Start()
    {
        
    }

    // Use this for initialization
    void Awake()
    {
        // Awake caches the effect animators and hides the effects. InitPlayer depends on
        // skillEffectAnimator and skillEffectAnimation being set here.
        playerDustAnimator = dustObject.GetComponent<tk2dSpriteAnimator>();

        playerSafeAnimator = safeObject.GetComponent<tk2dSpriteAnimator>();

        dustObject.SetActive(false);
        safeObject.SetActive(false);

        skillEffectAnimator = skillEffectObject.GetComponent<tk2dSpriteAnimator>();
        skillEffectObject.SetActive(false);
        // Keeps the effect object's own library, so InitPlayer can restore it after the skills
        // have swapped in the player's library.
        skillEffectAnimation = skillEffectAnimator.Library;

        // Singleton reference. The most recently awakened Hero wins.
        Instance = this;        
    }

    public static Hero Instance = null;

    public float GetX()
    {
        return lastX;
    }

    void UpdateDataByID()
    {

    }

    /// <summary>
    /// Sizes the collider from the player data with its center at half height, so the transform
    /// position sits at the feet. For example, a height of 2 gives center (0,1), headCheck y 1.92
    /// and deadCheck y 0.8.
    /// </summary>
    void UpdateByID(){
        BoxCollider2D collider = this.gameObject.GetComponent<BoxCollider2D>();
        collider.size = new Vector2(data.width, data.height);
        collider.center = new Vector2(0, data.height/2);

        // The foot probes sit 0.01 inside each side of the collider and reach 0.04 below the feet,
        // so touching a floor at either edge counts as grounded.
        groundLeft = new Vector3(-(collider.size.x / 2) + 0.01f, -0.04f, 0);
        groundRight = new Vector3((collider.size.x / 2 - 0.01f), -0.04f, 0);
        groundCenter = new Vector3(0, -0.04f, 0);
        // The head probe stops 0.08 short of the top. The dead probe runs from just under the feet
        // to 0.2 below half height, so an up-rock it finds has pushed far into the body.
        headCheck = new Vector3(0, collider.size.y-0.08f, 0);
        deadCheck = new Vector3(0, collider.size.y/2 - 0.2f, 0);

        playerSprite = this.GetComponent<tk2dSprite>();
        playerAnimator = this.GetComponent<tk2dSpriteAnimator>();
        playerSprite.scale = new Vector3(1, 1, 1);
        // The library is loaded from Resources by name; for example, animId 3 gives
        // "char3Animation".
        string animName = System.String.Format("char{0}Animation", data.animId);
        playerAnimator.Library = Resources.Load(animName, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
        // Drops any completion callback a previous skill left on the animator.
        playerAnimator.AnimationCompleted = null;

        this.gameObject.SetActive(true);
        moveClip = playerAnimator.GetClipByName("moveClip");
        stayClip = playerAnimator.GetClipByName("stayClip");
        jumpClip = playerAnimator.GetClipByName("jumpClip");
        sitClip = playerAnimator.GetClipByName("sitClip");
        // Characters without a sit clip stand instead.
        if (sitClip == null)
            sitClip = stayClip;
        playerAnimator.Play(stayClip);

        isLoaded = true;
        isSkillClip = false;

        isTeleport = false;
        isTeleportMoving = false;
    }

    /// <summary>
    /// Only SKILL_STOP has assets here. true instantiates its background under the map's BG panel
    /// at half the view height, and false destroys it. StartSkill and EndSkill toggle skillBG for
    /// that skill, so LoadPlayer(true) must have run first.
    /// </summary>
    void LoadPlayer(bool isLoad){
        int skillID = data.GetSkillID();
        switch(skillID){
            case PlayerData.SKILL_STOP:
                if (isLoad)
                {
                    skillBGPrefab = Resources.Load("skill0BG") as GameObject;
                    skillBG = Instantiate(skillBGPrefab) as GameObject;
                    skillBG.transform.parent = Map.Instance.BGPanel.transform;
                    skillBG.transform.localPosition = new Vector3(0, GameController.VIEW_HEIGHT/2, 0);
                }
                else
                {
                    if (skillBG != null)
                    {
                        Destroy(skillBG);
                        skillBG = null;
                    }
                }
                break;
        }
    }

    public void Show(bool show){
        gameObject.SetActive(show);
    }

    /// <summary>
    /// Resets everything for a new run. data is fetched first because UpdateByID and LoadPlayer
    /// read it.
    /// </summary>
    public void InitPlayer(int id)
    {
        data = PlayerManager.Instance.GetDataByID(id);
        int level = User.Instance.GetPlayerLevel(id);

        state = STATE.ST_PLAY;

        transform.position = new Vector3(0.5f, 6f, 0f);

        lastX = 0;

        isJump = false;

        activeSkillID = -1;

        // Scales the speed stat so that 80 gives a walking speed of 7, the field default. Fly
        // speed is 6/7 of that, so a stat of 80 gives 7 and 6.
        maxWalkSpeed = PlayerManager.Instance.GetPlayerSpeed(id, level) * 7f/80;
        maxFlySpeed = maxWalkSpeed * 6/7;
        Util.d("speed " + maxWalkSpeed + "," + maxFlySpeed);
        speedRate = 1.0f;
        h = 0;
        isHeadHit = false;

        isGrounded = false;

        // Restores a dynamic body with normal gravity in case the last run ended during fly or
        // teleport.
        rigidbody2D.isKinematic = false;
        rigidbody2D.gravityScale = GRAVITY_SCALE;
        rigidbody2D.velocity = new Vector2(0f, 0);

        // Turns back on the rock collisions that SetDead, SetZombie or the pinned handling in
        // FixedUpdate may have left ignored.
        Physics2D.IgnoreLayerCollision(Map.Instance.upRockLayer, Map.Instance.defaultLayer, false);
        Physics2D.IgnoreLayerCollision(Map.Instance.downRockLayer, Map.Instance.defaultLayer, false);

        // Puts back the effect's own library and clears the callback left by the last effect.
        skillEffectAnimator.Library = skillEffectAnimation;
        skillEffectAnimator.AnimationCompleted = null;
        skillEffectObject.SetActive(false);

        currentID = id;

        UpdateByID();
        
        UpdateDataByID();

        LoadPlayer(true);
    }

    /// <summary>
    /// Restores the base clips, which a speed, hint or shield skill may have swapped, and destroys
    /// the stop skill background.
    /// </summary>
    public void EndPlay()
    {
        if (isLoaded)
        {
            jumpClip = playerAnimator.GetClipByName("jumpClip");
            stayClip = playerAnimator.GetClipByName("stayClip");
            moveClip = playerAnimator.GetClipByName("moveClip");

            LoadPlayer(false);
        }
    }

    /// <summary>
    /// Restarts the animation only when the clip changes, so the per-frame calls from UpdatePlayer
    /// do not reset it. Leaving the jump clip marks a landing: the dust effect is placed at the
    /// feet and hides itself when it finishes.
    /// </summary>
    void PlayClip(tk2dSpriteAnimationClip clip){
        
        if (playerAnimator.CurrentClip != clip)
        {
            if (playerAnimator.CurrentClip == jumpClip)
            {
                playerDustAnimator.gameObject.transform.position = gameObject.transform.position;
                
                playerDustAnimator.gameObject.SetActive(true);
                playerDustAnimator.AnimationCompleted = DustAnimationCompleted;
                playerDustAnimator.Play();
            }            
            playerAnimator.Play(clip);
        }        
    }

    /// <summary>
    /// Runs when the speed skill's transition clip ends. Clearing isSkillClip lets UpdatePlayer
    /// pick clips again, and the speed effect is then shown.
    /// </summary>
    void SkillAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
    {
        playerAnimator.AnimationCompleted = null;
        isSkillClip = false;

        ShowSkillEffect(PlayerData.SKILL_SPEED);
    }

    void DustAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
    {
        a.gameObject.SetActive(false);
    }

    void SafeAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
    {
        a.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays the safe effect above the player. It is skipped while in zombie state.
    /// </summary>
    public void ShowSafe()
    {
        if (state == STATE.ST_ZOMBIE)
            return;

        playerSafeAnimator.gameObject.transform.position = gameObject.transform.position + safeOffset;

        playerSafeAnimator.gameObject.SetActive(true);
        playerSafeAnimator.AnimationCompleted = SafeAnimationCompleted;
        playerSafeAnimator.Play();
    }

    /// <summary>
    /// Chooses the clip from the velocity and from the grounded and head flags of the last
    /// FixedUpdate. During zombie, a skill clip or a teleport it leaves the clip alone, though
    /// during a teleport it still turns the sprite.
    /// </summary>
    public void UpdatePlayer()
    {
        lastX = gameObject.transform.position.x;

        if (state == STATE.ST_ZOMBIE || isSkillClip || isTeleport)
        {
            if(isTeleport)
                UpdateAnimDirection();
            return;
        }

        // Fully still with no input: the player sits if a rock is on its head, unless the speed or
        // shield skill is active.
        if (rigidbody2D.velocity.x == 0 && rigidbody2D.velocity.y == 0 && h == 0)
        {
            if(isHeadHit && activeSkillID != PlayerData.SKILL_SPEED && activeSkillID != PlayerData.SKILL_SHIELD)
                PlayClip(sitClip);
            else
                PlayClip(stayClip);
        }
        else
        {
            if (isGrounded)
                PlayClip(moveClip);
            else
            {
                // While flying, the move clip serves as the airborne pose in place of the jump
                // clip.
                if(activeSkillID == PlayerData.SKILL_FLY)
                    PlayClip(moveClip);
                else
                    PlayClip(jumpClip);
            }
        }

        UpdateAnimDirection();

        
    }

    /// <summary>
    /// Mirrors the sprite on x by the sign of the velocity. Zero horizontal velocity keeps the last
    /// facing.
    /// </summary>
    void UpdateAnimDirection()
    {
        if (rigidbody2D.velocity.x > 0)
        {
            playerSprite.scale = new Vector3(1, 1, 1);
        }
        else if (rigidbody2D.velocity.x < 0)
        {
            playerSprite.scale = new Vector3(-1, 1, 1);
        }
    }

    [HideInInspector]
    public Rock flyTargetRock;


    Vector3 flyTargetVector;

    /// <summary>
    /// Aims at the target rock's x and at a height halfway between the rock's top (center plus half
    /// its grid height) and the fixed height 0.5 + 6 * GRID_SCALE. The velocity is the unit
    /// direction times skillFlySpeed; for example, an offset of (3,4) gives (6,8). The marker
    /// object is moved to the same point.
    /// </summary>
    public void UpdateFlyTarget(Rock rock)
    {
        flyTargetRock = rock;
        float y = flyTargetRock.transform.position.y + flyTargetRock.GetGridHeight()*Map.GRID_SCALE*0.5f;
        float ty = (y + 0.5f + 12f * Map.GRID_SCALE*0.5f) * 0.5f;

        float tx = flyTargetRock.transform.position.x - transform.position.x;
        float ty2 = ty - transform.position.y;

        flyVelX = skillFlySpeed * tx / Mathf.Sqrt(tx * tx + ty2 * ty2);
        flyVelY = skillFlySpeed * ty2 / Mathf.Sqrt(tx * tx + ty2 * ty2);

        flyTargetObject.transform.position = new Vector3(flyTargetRock.transform.position.x, ty, flyTargetRock.transform.position.z);
    }

    /// <summary>
    /// Starts at the rock right of the one Map returns and steps right at most 8 more times,
    /// stopping before a missing or inactive rock, so the target is up to 9 rocks ahead. It aims at
    /// that rock's top at skillTeleportSpeed and counts the hop.
    /// </summary>
    public void UpdateTeleportTarget()
    {
        Rock rock = Map.Instance.GetCollideRock(false);
        flyTargetRock = rock.rightRock;
        for(int i=0;i<8;i++)
        {
            if (flyTargetRock.rightRock == null || (flyTargetRock.rightRock != null && !flyTargetRock.rightRock.IsActive()))
            {
                break;
            }
            else
            {
                flyTargetRock = flyTargetRock.rightRock;
            }
        }
        

        float y = flyTargetRock.transform.position.y + flyTargetRock.GetGridHeight()*Map.GRID_SCALE*0.5f;
        float ty = y;

        float tx = flyTargetRock.transform.position.x - transform.position.x;
        float ty2 = ty - transform.position.y;

        flyTargetVector = new Vector3(flyTargetRock.transform.position.x, ty, 0);
        flyVelX = skillTeleportSpeed * tx / Mathf.Sqrt(tx * tx + ty2 * ty2);
        flyVelY = skillTeleportSpeed * ty2 / Mathf.Sqrt(tx * tx + ty2 * ty2);

        flyTargetObject.transform.position = new Vector3(flyTargetRock.transform.position.x, ty, flyTargetRock.transform.position.z);

        teleportCount++;
    }

    float flyVelX;
    float flyVelY;

    /// <summary>
    /// The flags are cleared at the start of every step, so they reflect only this step's probes,
    /// and they stay false while dead or zombie.
    /// </summary>
    void FixedUpdate()
    {
        isGrounded = false;
        isHeadHit = false;
        
        if (state == STATE.ST_DEAD || state == STATE.ST_ZOMBIE){
            return;
        }

        float fv = 0;

        // Called before any of the IngameUI input flags are read in this step.
        IngameUI.Instance.CheckMoveControl();

        if (activeSkillID == PlayerData.SKILL_FLY)
        {

            

            // In flight only right input moves the player, along the aimed vector; left or no
            // input sets h to 0, so the velocity becomes zero and the player hovers.
            if (IngameUI.Instance.isLeft)
            {
                h = 0;
            }
            else if (IngameUI.Instance.isRight)
            {

                h = 1;
            }
            else
            {
                h = 0;
            }

            if(IsOut())
            {
                SetDead();
                return;
            }

            // Once the player passes the target rock's x, it retargets to the next rock on the
            // right.
            if (flyTargetRock)
            {
                if (transform.position.x > flyTargetRock.gameObject.transform.position.x)
                {
                    UpdateFlyTarget(flyTargetRock.rightRock);
                }
            }

            rigidbody2D.velocity = new Vector2(flyVelX*h, flyVelY*h);

        }
        else
        {
            // Teleport: nothing moves until Teleport1AnimationCompleted sets isTeleportMoving.
            // Teleport aims the first hop (count 1); the first arrival aims again (count 2); the
            // second arrival ends the move with the closing animation.
            if (activeSkillID == PlayerData.SKILL_TELEPORT)
            {
                
                
                if (IsOut())
                {
                    SetDead();
                    return;
                }

                if (isTeleportMoving)
                {
                    rigidbody2D.velocity = new Vector2(flyVelX, flyVelY);

                    // Arrival is judged on x alone, and the player is snapped exactly onto the
                    // target.
                    if ((transform.position.x >= flyTargetVector.x))
                    {                        
                        transform.position = flyTargetVector;
                        
                        if(teleportCount >= 2)
                            OnTeleportMovingEnd(true);
                        else
                            UpdateTeleportTarget();
                    }
                }

            }
            else
            {
                // Walking: the player is grounded if either foot probe hits the down-rock layer.
                isGrounded = Physics2D.Linecast(transform.position, transform.position + groundLeft, 1 << Map.Instance.downRockLayer)
                || Physics2D.Linecast(transform.position, transform.position + groundRight, 1 << Map.Instance.downRockLayer);

                // Both probes test the up-rock layer. They only lead to action when the player is
                // also grounded, that is, pinned between floor and rock.
                RaycastHit2D hitHead = Physics2D.Linecast(transform.position, transform.position + headCheck, 1 << Map.Instance.upRockLayer);
                RaycastHit2D hitDead = Physics2D.Linecast(transform.position + groundCenter, transform.position + deadCheck, 1 << Map.Instance.upRockLayer);

                isHeadHit = hitHead;

                bool isOut = IsOut();

                // Deep overlap while grounded: the shield breaks the rock, drops fragments 0.5
                // left and right and 2 units up, and the step carries on. Rebirth turns the player
                // into a zombie, and any other case is death; both of those end the step.
                if (hitDead)
                {
                    if (isGrounded)
                    {
                        if (activeSkillID == PlayerData.SKILL_SHIELD)
                        {                    
                            Rock rock = hitDead.collider.gameObject.GetComponent<Rock>();
                            if (rock)
                            {
                                Util.d("demolish");
                                rock.Demolish();
                                Map.Instance.CreateRockFrag(transform.position.x - 0.5f, transform.position.y + 2);
                                Map.Instance.CreateRockFrag(transform.position.x + 0.5f, transform.position.y + 2);
                                Map.Instance.SetUpRockSlide(false);
                            }
                        }
                        else
                        {
                            if (activeSkillID == PlayerData.SKILL_REBIRTH)
                            {
                                SetZombie();
                            }
                            else
                            {
                                SetDead();
                            }
                            return;
                        }
                    }
                }
                else if (isHeadHit)
                {
                    if (isGrounded)
                    {
                        if (activeSkillID == PlayerData.SKILL_SHIELD)
                        {
                            
                            Rock rock = hitHead.collider.gameObject.GetComponent<Rock>();
                            if (rock)
                            {
                                Util.d("demolish head");
                                rock.Demolish();
                                Map.Instance.CreateRockFrag(transform.position.x - 0.5f, transform.position.y + 2);
                                Map.Instance.CreateRockFrag(transform.position.x + 0.5f, transform.position.y + 2);
                            }
                        }
                    }
                }

                // Falling below the screen is checked after the rock handling, so a crush outcome
                // takes priority in the same step.
                if (isOut)
                {
                    SetDead();
                    
                    return;
                }


                // A jump needs ground and no rock on the head. The input flag is cleared once it
                // is used, below, so one press gives one jump.
                if (!isHeadHit && isGrounded && IngameUI.Instance.isJump)
                {
                    isJump = true;
                    jumpDuration = Time.deltaTime;
                }
                else
                {
                    isJump = false;
                    jumpDuration = 0;
                }
                

                // A rock on the head blocks all horizontal movement.
                if (isHeadHit)
                {
                    h = 0;
                }
                else
                {
                    if (IngameUI.Instance.isLeft)
                    {
                        h = -1;
                    }
                    else if (IngameUI.Instance.isRight)
                    {
                        h = 1;
                    }
                    else
                    {
                        h = 0;
                    }
                }


                if (isJump)
                {
                    fv = jumpForce;
                    isJump = false;

                    IngameUI.Instance.isJump = false;
                    GameController.Instance.PlaySound(AudioManager.Instance.jump);
                }

                // In the air, maxFlySpeed applies instead of the walking speed.
                moveVel = isGrounded ? maxWalkSpeed : maxFlySpeed;

                moveVel *= speedRate;

                if (fv != 0)
                {
                    // The jump force is applied on the jump step only; after that, gravity at
                    // GRAVITY_SCALE governs the rise and fall.
                    rigidbody2D.AddForce(new Vector2(0, fv));
                }

                // Horizontal velocity is set directly each step, and vertical velocity is left to
                // the physics.
                rigidbody2D.velocity = new Vector2(moveVel * h, rigidbody2D.velocity.y);

                // While pinned, physics collisions between the up-rock layer and the default layer
                // are switched off; any other step switches them back on.
                if (isHeadHit && isGrounded)
                {
                    Physics2D.IgnoreLayerCollision(Map.Instance.upRockLayer, Map.Instance.defaultLayer, true);
                }
                else
                {
                    Physics2D.IgnoreLayerCollision(Map.Instance.upRockLayer, Map.Instance.defaultLayer, false);
                }
                
            }
        }        
    }

    /// <summary>
    /// Guarded against re-entry. It aims the first hop, holds the stay clip, plays skill1Clip from
    /// the player's library on the effect object and hides the player's renderer. Movement starts
    /// when that clip completes.
    /// </summary>
    void Teleport()
    {
        if (isTeleport)
            return;

        teleportCount = 0;
        UpdateTeleportTarget();

        Util.d("teleport");
        isTeleport = true;

        PlayClip(stayClip);

        skillEffectAnimator.gameObject.SetActive(true);
        skillEffectAnimator.Library = playerAnimator.Library;
        skillEffectAnimator.Play("skill1Clip");
        skillEffectObject.transform.localPosition = new Vector3(0, 0, 0);
        skillEffectAnimator.AnimationCompleted = Teleport1AnimationCompleted;

        renderer.enabled = false;
    }

    /// <summary>
    /// Kinematic with no gravity, so only the velocity FixedUpdate sets moves the player, in a
    /// straight line.
    /// </summary>
    void Teleport1AnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
    {
        Util.d("teleport 1 comp");
        skillEffectAnimator.gameObject.SetActive(false);
        isTeleportMoving = true;
        rigidbody2D.isKinematic = true;
        rigidbody2D.gravityScale = 0;
    }

    /// <summary>
    /// showAnim true is a natural arrival: skill2Clip plays and isTeleport stays set until it
    /// completes. false is a teleport cut short by EndSkill: the effect hides and isTeleport clears
    /// at once. Both restore a dynamic body at rest.
    /// </summary>
    void OnTeleportMovingEnd(bool showAnim)
    {
        Util.d("OnTeleportMovingEnd");
        if (showAnim)
        {
            skillEffectAnimator.gameObject.SetActive(true);
            skillEffectAnimator.Library = playerAnimator.Library;
            skillEffectAnimator.Play("skill2Clip");
            skillEffectObject.transform.localPosition = new Vector3(0, 0.5f, 0);
            skillEffectAnimator.AnimationCompleted = Teleport2AnimationCompleted;
        }
        else
        {
            skillEffectAnimator.gameObject.SetActive(false);
            isTeleport = false;
        }
    
        rigidbody2D.isKinematic = false;
        rigidbody2D.gravityScale = GRAVITY_SCALE;
        isTeleportMoving = false;
        rigidbody2D.velocity = new Vector2(0, 0);

    }

    /// <summary>
    /// Shows the player again and reports the end of the teleport skill to GameController.
    /// </summary>
    void Teleport2AnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c) {
        Util.d("teleport 2 comp");
        isTeleport = false;
        skillEffectAnimator.gameObject.SetActive(false);
        renderer.enabled = true;

        GameController.Instance.EndSkill(PlayerData.SKILL_TELEPORT);
    }

    public bool IsDead()
    {
        return state == STATE.ST_DEAD;
    }

    /// <summary>
    /// True once the player is more than half the visible screen height (screen height / camera
    /// scale / 2) below Map.baseY. If that half height is 5, a y of baseY - 5.1 is out.
    /// </summary>
    public bool IsOut()
    {
        return Map.Instance.baseY - transform.position.y > GameController.SCREEN_HEIGHT / GameController.CAMERA_SCALE / 2;
    }

    /// <summary>
    /// ST_DEAD makes FixedUpdate return at once. Motion stops and up-rock collisions are ignored.
    /// </summary>
    void SetDead()
    {
        // 죽었는지 체크.
        state = STATE.ST_DEAD;
        rigidbody2D.velocity = Vector2.zero;
        Physics2D.IgnoreLayerCollision(Map.Instance.upRockLayer, Map.Instance.defaultLayer, true);
        Util.d("DEAD");
        GameController.Instance.Vibrate();
        GameController.Instance.PlaySound(AudioManager.Instance.die, 0.5f);
    }

    /// <summary>
    /// Invoked 0.3 s after the speed skill starts. It plays the skill transition clip, swaps in the
    /// skill clips and sets the speed to 2.5 times; SkillAnimationCompleted runs when the clip
    /// ends.
    /// </summary>
    void SetSpeedUp()
    {
        PlayClip(playerAnimator.GetClipByName("skillClip"));
        isSkillClip = true;
        playerAnimator.AnimationCompleted = SkillAnimationCompleted;
        jumpClip = playerAnimator.GetClipByName("skillJumpClip");
        stayClip = playerAnimator.GetClipByName("skillStayClip");
        moveClip = playerAnimator.GetClipByName("skillMoveClip");
        SetSpeedRate(2.5f);
    }

    /// <summary>
    /// Invoked 2 s after SetZombie. It resumes the stopped skill clip, and Rebirth runs when that
    /// clip completes.
    /// </summary>
    void Rebirth0()
    {
        Util.d("Rebirth0");

        playerAnimator.Play();
        playerAnimator.AnimationCompleted = RebirthAnimationCompleted;
    }

    void RebirthAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
    {
        playerAnimator.AnimationCompleted = null;
        Rebirth();
    }

    /// <summary>
    /// Returns to play, restores rock collisions and reports the end of the rebirth skill.
    /// </summary>
    void Rebirth()
    {
        state = STATE.ST_PLAY;

        Physics2D.IgnoreLayerCollision(Map.Instance.upRockLayer, Map.Instance.defaultLayer, false);

        Util.d("ZOMBIE REBIRTH");

        GameController.Instance.EndSkill(PlayerData.SKILL_REBIRTH);
    }

    /// <summary>
    /// Acts only from play, so a second crush during zombie state does nothing. It freezes on the
    /// first frame of the skill clip, schedules Rebirth0 after 2 s and extends the map's stop by 4
    /// s.
    /// </summary>
    void SetZombie()
    {
        
        if (state == STATE.ST_PLAY)
        {
            state = STATE.ST_ZOMBIE;
            
            rigidbody2D.velocity = Vector2.zero;
            Physics2D.IgnoreLayerCollision(Map.Instance.upRockLayer, Map.Instance.defaultLayer, true);
            Util.d("DEAD ZOMBIE");
            skillEffectObject.SetActive(false);

            PlayClip(playerAnimator.GetClipByName("skillClip"));
            playerAnimator.Stop();
            Invoke("Rebirth0", 2);
            Map.Instance.SetExtraStopDuration(4f);
            Map.Instance.SetUpRockSlide(false);

            GameController.Instance.PlaySound(AudioManager.Instance.die, 0.5f);
        }
       
    }

    /// <summary>
    /// IDs of 1 and up count as active. -1 and 0 both report false.
    /// </summary>
    public bool IsSkillActive()
    {
        return activeSkillID >= 1;
    }

    public int GetActiveSkill()
    {
        return activeSkillID;
    }

    /// <summary>
    /// The same ID is ignored. Otherwise the old skill is ended before the new one starts, so clips
    /// and physics are restored first; passing -1 only ends the current skill.
    /// </summary>
    public void SetActiveSkill(int skillID)
    {
        if (skillID == activeSkillID)
            return;

        
        EndSkill(activeSkillID);

        activeSkillID = skillID;

        StartSkill(activeSkillID);

        Util.d("SetActiveSkill " + skillID);
    }

    /// <summary>
    /// -1 plays the generic start clip from whatever library the effect currently holds. The gem
    /// and speed effects hide themselves when done. The rebirth effect has no callback and stays
    /// visible until SetZombie hides it.
    /// </summary>
    void ShowSkillEffect(int skillID = -1)
    {
        skillEffectAnimator.gameObject.SetActive(true);

        if (skillID == -1)
        {
            skillEffectAnimator.Play("skillStartClip");
            skillEffectAnimator.AnimationCompleted = SkillEffectAnimationCompleted;
            skillEffectObject.transform.localPosition = new Vector3(0, 0.4f, 0);

        }
        else if (skillID == PlayerData.SKILL_GEM)
        {
            skillEffectAnimator.Library = playerAnimator.Library;
            skillEffectAnimator.Play("skillClip");
            skillEffectAnimator.AnimationCompleted = SkillEffectAnimationCompleted;
            skillEffectObject.transform.localPosition = new Vector3(0, 1.2f, 0);

        }
        else if(skillID == PlayerData.SKILL_REBIRTH)
        {
            skillEffectAnimator.Library = playerAnimator.Library;
            skillEffectAnimator.Play("skillFxClip");
            skillEffectObject.transform.localPosition = new Vector3(0, 1.1f, 0);
            skillEffectAnimator.AnimationCompleted = null;
        }
        else if(skillID == PlayerData.SKILL_SPEED)
        {
            skillEffectAnimator.Library = playerAnimator.Library;
            skillEffectAnimator.Play("skillFxClip");
            skillEffectObject.transform.localPosition = new Vector3(0, 0f, 0);
            skillEffectAnimator.AnimationCompleted = SkillEffectAnimationCompleted;
        }
        
    }

    void SkillEffectAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
    {
        a.gameObject.SetActive(false);
    }
    

    /// <summary>
    /// The skill sound plays for every ID except -1.
    /// </summary>
    void StartSkill(int skillID)
    {
        
        if (skillID != -1)
        {
            
            GameController.Instance.PlaySound(AudioManager.Instance.skill);
        }

        switch (skillID)
        {
            case -1:
                break;

            case PlayerData.SKILL_REBIRTH:
                ShowSkillEffect(skillID);
                break;
            
            case PlayerData.SKILL_HINT:
                ShowSkillEffect(-1);

            
                jumpClip = playerAnimator.GetClipByName("skillJumpClip");
                stayClip = playerAnimator.GetClipByName("skillStayClip");
                moveClip = playerAnimator.GetClipByName("skillMoveClip");

                break;
            
            case PlayerData.SKILL_STOP:
                // Needs the skillBG that LoadPlayer(true) creates, which happens only when the
                // character's skill is SKILL_STOP.
                skillBG.gameObject.SetActive(true);
                Map.Instance.Blink();
                break;
            
            case PlayerData.SKILL_SPEED:
                // Set at once so UpdatePlayer stops choosing clips during the 0.3 s before
                // SetSpeedUp.
                isSkillClip = true;
                Invoke("SetSpeedUp", 0.3f);
                break;
            
            case PlayerData.SKILL_FLY:
                ShowSkillEffect(-1);

            
                stayClip = playerAnimator.GetClipByName("skillStayClip");
                moveClip = playerAnimator.GetClipByName("skillMoveClip");
                // With the body kinematic and no gravity, the fly branch of FixedUpdate fully
                // controls the movement.
                rigidbody2D.isKinematic = true;
                rigidbody2D.gravityScale = 0;

                break;

            case PlayerData.SKILL_TELEPORT:
                Teleport();
                break;

            case PlayerData.SKILL_SHIELD:
                ShowSkillEffect(-1);

            
                jumpClip = playerAnimator.GetClipByName("skillJumpClip");
                stayClip = playerAnimator.GetClipByName("skillStayClip");
                moveClip = playerAnimator.GetClipByName("skillMoveClip");

                
                break;

            case PlayerData.SKILL_GEM:
                Util.d("skill " + skillID);
                ShowSkillEffect(skillID);
                break;
        }
    }

    /// <summary>
    /// Undoes what StartSkill changed for the previous skill. -1 and unlisted IDs change nothing.
    /// </summary>
    void EndSkill(int prevSkillID)
    {
        switch (prevSkillID)
        {
            case -1:
                break;

            case PlayerData.SKILL_HINT:
                jumpClip = playerAnimator.GetClipByName("jumpClip");
                stayClip = playerAnimator.GetClipByName("stayClip");
                moveClip = playerAnimator.GetClipByName("moveClip");
                break;

            case PlayerData.SKILL_STOP:
                skillBG.gameObject.SetActive(false);
                break;

            case PlayerData.SKILL_SPEED:
                jumpClip = playerAnimator.GetClipByName("jumpClip");
                stayClip = playerAnimator.GetClipByName("stayClip");
                moveClip = playerAnimator.GetClipByName("moveClip");
                SetSpeedRate(1.0f);
                break;

            case PlayerData.SKILL_FLY:
                stayClip = playerAnimator.GetClipByName("stayClip");
                moveClip = playerAnimator.GetClipByName("moveClip");
                rigidbody2D.gravityScale = GRAVITY_SCALE;
                rigidbody2D.isKinematic = false;

                break;

            case PlayerData.SKILL_TELEPORT:
                // A teleport cut off mid-move puts the player on its target before the physics is
                // restored without the closing animation.
                if(isTeleportMoving)
                    transform.position = flyTargetVector;
                OnTeleportMovingEnd(false);
                renderer.enabled = true;
                break;

            case PlayerData.SKILL_SHIELD:

            
                jumpClip = playerAnimator.GetClipByName("jumpClip");
                stayClip = playerAnimator.GetClipByName("stayClip");
                moveClip = playerAnimator.GetClipByName("moveClip");
                break;
        }
    }

    /// <summary>
    /// A gem counts only when its Hit returns true. Each true result adds one gem of that gem's ID
    /// and plays the pickup sound.
    /// </summary>
    void OnTriggerStay2D(Collider2D coll)
    {       
        if (coll.gameObject.tag == "GEM")
        {
            Gem gem = coll.gameObject.GetComponent<Gem>();
            if (gem && gem.Hit())
            {
                GameController.Instance.PlaySound(AudioManager.Instance.get);
                GameController.Instance.AddGem(gem.GetID(), 1);

            }
        }
    }

    /// <summary>
    /// Gems are also checked on entry. Gem boxes are hit only on entry.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll)
    {



        if (coll.gameObject.tag == "GEM")
        {
            Gem gem = coll.gameObject.GetComponent<Gem>();
            if (gem && gem.Hit())
            {
                GameController.Instance.PlaySound(AudioManager.Instance.get);
                GameController.Instance.AddGem(gem.GetID(), 1);
                
            }
        }
        else if (coll.gameObject.tag == "GEMBOX")
        {

            GemBox gemBox = coll.gameObject.GetComponent<GemBox>();
            if (gemBox)
            {
                gemBox.Hit();
            }
        }
    }

    /// <summary>
    /// Read each walking step in FixedUpdate, so a change applies from the next physics step.
    /// </summary>
    void SetSpeedRate(float speedRate)
    {
        this.speedRate = speedRate;
    }
}
