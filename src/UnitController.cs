/*
 * Drives one networked character. While it is the local player's unit, it follows the first-person
 * controller and turns input into shots, melee swings, blocking and item pickup, sending hits to
 * the target's owner by Photon RPC. While only set up for display, it cycles idle and stun
 * animations. Hits are found by a raycast or sphere cast from the camera and scored on the
 * shooter's Photon player. They are applied on the receiving client, where blocking cuts damage,
 * assists and kills go into Photon custom properties, and zero health drops the weapon, counts a
 * death, asks for a respawn and destroys the object four seconds later. Init must run before the
 * input path is used, since it sets isGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;


public class UnitController : MonoBehaviour
{
    private Animator animator;
    /// <summary>
    /// Seconds left before the display-only stun animation. Update counts it down and, at zero,
    /// starts timeStun, which in turn restarts a 10 to 20 second idle.
    /// </summary>
    private float timeIdle;
    private float timeStun;
    /// <summary>
    /// Minimum seconds between attacks: Shoot sets delay to Time.time plus this, so at 0.15 an
    /// attack at t=2.00 blocks the next until after t=2.15.
    /// </summary>
    public float shootRate = .15f;
    public float reloadTime = 1f;
    public int ammoCount = 15;
    private FP_Controller controller;
    private bool isGame;
    private bool isSetup;
    private PsychoticLab.CharacterRandomizer characterRandomizer;
    private CharacterSetupInfo info;
    public FP_Input playerInput;
    /// <summary>
    /// Value that Reload copies back into ammoCount.
    /// </summary>
    private int ammo;
    private float delay;
    private bool reloading;
    public List<GameObject> weapons;
    private WeaponType weaponType;
    private Transform cameraTransform;
    public PhotonView photonView;
    private bool isUpdate;
    /// <summary>
    /// Group given by Init; SetPoint uses it for the spawn point, while GetGroup reads
    /// unitControllerNet instead.
    /// </summary>
    private int group;
    private UnitControllerNet unitControllerNet;
    private CameraUnitController cameraUnitController;
    /// <summary>
    /// Last trigger sent through SetAnimation, so repeating the same id does nothing; triggers set
    /// directly on the animator elsewhere don't change it.
    /// </summary>
    private string curAnimationId = string.Empty;

    /// <summary>
    /// Defaults until SetHP replaces both current and maximum health.
    /// </summary>
    private int health = 20;
    private int healthMax = 20;
    private int damage = 1;

    private void Awake()
    {
        characterRandomizer = GetComponent<PsychoticLab.CharacterRandomizer>();
        // All weapon models start hidden.
        foreach(var w in weapons)
        {
            w.SetActive(false);
        }

        photonView = GetComponent<PhotonView>();
    }

    private void Start()
    {
        animator = GetComponent<Animator>();
        SetAnimation("idle");
        timeIdle = Random.Range(10f, 20f);

        unitControllerNet = GetComponent<UnitControllerNet>();

        // Registration is skipped when no UnitManager instance exists.
        if (UnitManager.instance != null)
        {
            UnitManager.instance.Add(this);
        }
    }

    /// <summary>
    /// Crouch state from the previous frame, so block animations fire only when the state flips,
    /// not on every frame it is held.
    /// </summary>
    private bool isLastBlock;

    private void Update()
    {
        if (isSetup)
        {
            if (timeIdle > 0f)
            {
                timeIdle -= Time.deltaTime;
                if (timeIdle <= 0f)
                {
                    animator.SetTrigger("stun");
                    timeStun = Random.Range(3f, 6f);
                }
            }

            if (timeStun > 0f)
            {
                timeStun -= Time.deltaTime;
                if (timeStun <= 0f)
                {
                    animator.SetTrigger("idle");
                    timeIdle = Random.Range(10f, 20f);
                }
            }
        }

        // Only the controlled, living unit handles input; once health reaches 0 this branch stops.
        if (isGame && health > 0)
        {
            // Seconds since the last hit taken, read by ApplyDamage for the assist window.
            timeLastDamage += Time.deltaTime;

            // The model sits 1 unit below the controller's origin and copies its rotation.
            transform.position = controller.transform.position - new Vector3(0f, 1f, 0f);
            transform.rotation = controller.transform.rotation;
            animator.SetFloat("speed", controller.GetSpeed());
            // The F key also attacks, alongside the input's shoot action.
            if (playerInput.Shoot() || Input.GetKey(KeyCode.F))            
            {
                if (Time.time > delay)
                {
                    // Attacking cancels crouch before the attack is made.
                    playerInput.ResetCrouch();
                    Shoot();
                }
            }

            if (playerInput.GetItem())
            {
                Debug.Log("Press get item");
                var item = ItemManager.instance.GetNearItem();
                if (item != null)
                {
                    ItemManager.instance.EquipItem(item, GetPlayer());
                }
            }

            // Crouching halves the controller's speed factor and also counts as blocking, both
            // below and in ApplyDamage.
            if (playerInput.Crouch())
            {
                controller.kSpeed = .5f;
            }
            else
            {
                controller.kSpeed = 1f;
            }

            var currentBlock = playerInput.Crouch();

            if (isLastBlock != currentBlock)
            {
                isLastBlock = currentBlock;

                if (currentBlock)
                {
                    if (weaponType == WeaponType.melee)
                    {
                        animator.SetTrigger("block_melee");
                    }
                    else
                    {
                        animator.SetTrigger("block_range");
                    }

                    // Plays the equipped weapon's first block animation on the camera rig;
                    // releasing the block plays its first idle animation.
                    var anim = ItemInfo.instance.GetItem(unitControllerNet.GetInfo().GetWeapon()).blockAnim[0];
                    cameraUnitController.Play(anim);
                }
                else
                {
                    animator.SetTrigger("idle");
                    var anim = ItemInfo.instance.GetItem(unitControllerNet.GetInfo().GetWeapon()).idleAnim[0];
                    cameraUnitController.Play(anim);
                }
            }

            MenuManager.instance.UpdateHP(health, healthMax);

            // G runs the full death path directly, without any damage.
            if(Input.GetKeyDown(KeyCode.G))
            {
                Dead();
            }
        }
    }

    /// <summary>
    /// Only items whose group is weapon change anything. The weapon type comes from ItemInfo's
    /// isRange, the body and camera rig are re-equipped from the net info, and damage is reset to
    /// the info's value.
    /// </summary>
    public void EquipItem(Item item)
    {
        var itemInfo = ItemInfo.instance.GetItem(item.id);

        if (item.id.group == "weapon")
        {
            weaponType = itemInfo.isRange ? WeaponType.range : WeaponType.melee;

            unitControllerNet.GetInfo().SetEquip(item.id, false);
            characterRandomizer.ApplyEquip(itemInfo, ItemInfo.instance.groups.Find(f=>f.id== item.id.group), unitControllerNet.GetInfo().gender == PsychoticLab.Gender.Male);

            cameraUnitController.ApplyAllEquip(unitControllerNet.GetInfo());

            SetDamage(unitControllerNet.GetInfo().GetDamage());
        }
    }

    /// <summary>
    /// Sends a trigger only when the id differs from the last one sent here.
    /// </summary>
    private void SetAnimation(string id)
    {
        if (curAnimationId != id)
        {
            Debug.Log("Set anim = " + id);
            curAnimationId = id;
            animator.SetTrigger(curAnimationId);
        }
    }

    /// <summary>
    /// Picks a random attack animation of the equipped weapon for the camera rig and plays its
    /// sound when a SoundManager exists. It then resolves a ranged or melee hit. The cooldown is
    /// set even when ammoCount is 0 and nothing is attacked.
    /// </summary>
    private void Shoot()
    {
        Debug.Log("attack");
        if (ammoCount > 0)
        {
            Debug.Log("Shoot");
            if (weaponType == WeaponType.range)
            {
                animator.SetTrigger("attack");
                var itemInfo = ItemInfo.instance.GetItem(unitControllerNet.GetInfo().GetWeapon());
                var anim = itemInfo.attackAnim[Random.Range(0, itemInfo.attackAnim.Count)];
                cameraUnitController.Play(anim);

                if (SoundManager.instance != null)
                {
                    SoundManager.instance.Play(itemInfo.attackSound);
                }

                ShootAction();
            }
            else
            {
                animator.SetTrigger("melee");
                var itemInfo = ItemInfo.instance.GetItem(unitControllerNet.GetInfo().GetWeapon());
                var anim = itemInfo.attackAnim[Random.Range(0, itemInfo.attackAnim.Count)];
                cameraUnitController.Play(anim);

                if (SoundManager.instance != null)
                {
                    SoundManager.instance.Play(itemInfo.attackSound);
                }

                MeleeAction();
            }
        }
        else
        {
            Debug.Log("Empty");
        }
        delay = Time.time + shootRate;
    }

    /// <summary>
    /// Casts a ray of unlimited length from the camera. A hit on a unit-tagged object draws the
    /// shot to the hit point; anything else, including no hit, draws it 100 units ahead.
    /// </summary>
    private void ShootAction()
    {
        bool hasHit = false;
        RaycastHit hit;
        if (Physics.Raycast(new Ray(cameraTransform.position, cameraTransform.forward), out hit))
        {
            Debug.Log("Attack hit = " + hit.transform.tag + " name=" + hit.transform.name);
            if (hit.transform.tag == "unit")
            {
                var view = hit.transform.GetComponent<PhotonView>();
                var unit = hit.transform.GetComponent<UnitController>();
                Debug.Log("Damage unit " + view.Owner.UserId);

                GameManager.instance.Shot(cameraTransform.position, hit.point);
                hasHit = true;

                // Hits on the same group draw the shot but give no score or damage.
                if (unit.GetGroup() != GetGroup())
                {
                    // Score is capped at the target's remaining health as known on this client:
                    // damage 5 on a target at 3 of 20 health gives 3/20*100 = 15 points. The RPC
                    // still sends the uncapped damage.
                    var hitDamage = damage;

                    if (hitDamage > unit.health)
                        hitDamage = unit.health;
                    var hitWorth = (int)((hitDamage / (float)unit.healthMax) * 100f);

                    GetPlayer().AddScore(hitWorth);
                    // The RPC goes only to the target's owner and carries the attacker's nickname
                    // and user id for kill and assist credit.
                    photonView.RPC("Damage", view.Owner, new object[] { damage, GetPlayer().NickName, GetPlayer().UserId });
                }
            }
        }

        if (!hasHit)
        {
            GameManager.instance.Shot(cameraTransform.position, cameraTransform.position + cameraTransform.forward.normalized * 100f);
        }
    }

    /// <summary>
    /// Melee uses a sphere cast of radius 0.1 reaching 2 units from the camera. It scores like a
    /// ranged hit but draws no shot.
    /// </summary>
    private void MeleeAction()
    {
        RaycastHit hit;
        if (Physics.SphereCast(cameraTransform.position, .1f, cameraTransform.forward, out hit, 2f))
        {
            Debug.Log("Attack hit = " + hit.transform.tag + " name=" + hit.transform.name);
            if (hit.transform.tag == "unit")
            {
                var view = hit.transform.GetComponent<PhotonView>();
                var unit = hit.transform.GetComponent<UnitController>();
                Debug.Log("Damage unit " + view.Owner.UserId);

                if (unit.GetGroup() != GetGroup())
                {
                    var hitDamage = damage;

                    if (hitDamage > unit.health)
                        hitDamage = unit.health;
                    var hitWorth = (int)((hitDamage / (float)unit.healthMax) * 100f);

                    GetPlayer().AddScore(hitWorth);
                    photonView.RPC("Damage", view.Owner, new object[] { damage, GetPlayer().NickName, GetPlayer().UserId });
                }
            }
        }
    }

    /// <summary>
    /// Runs on the hit unit's owner, which applies the damage to the unit UnitManager.GetMyUnit
    /// returns rather than to the component the call arrived on; nothing happens when that is null.
    /// </summary>
    [PunRPC]
    private void Damage(int damage, string killer, string userId)
    {
        var unit = UnitManager.instance.GetMyUnit();
        if(unit != null)
        {
            unit.ApplyDamage(damage, killer, userId);
        }
    }

    private void ApplyDamage(int damage, string killer, string userId)
    {
        // Hits are ignored once health is 0, and negative damage is ignored.
        if (health == 0) return;
        if (damage < 0) return;

        // Blocking while crouched removes the floored blockPower share of the damage: 5 damage
        // with blockPower 0.4 removes floor(2.0) = 2, leaving 3.
        var isCrouch = playerInput.Crouch();

        var blockPower = unitControllerNet.GetInfo().GetBlock();

        if(isCrouch)
        {
            damage -= Mathf.FloorToInt(damage * blockPower);
        }

        Debug.Log("received damage " + damage);

        // Отмечаем ассиста. Второй убийца ассистирует. + сколько % от хп противника
        // Only a hit within 5 s of another player's hit is an assist.
        if(timeLastDamage <= 5f && lastDamageUserId != null && lastDamageUserId != userId)
        {
            // Assist worth is the blocked damage, capped at remaining health, as a percent of
            // healthMax, and goes to the current attacker.
            var assistDamage = damage;

            if (assistDamage > health)
                assistDamage = health;

            var hitWorth = (int)((assistDamage / (float)healthMax) * 100f);

            AddScoreAssist(userId, hitWorth);
        }

        // Reset after the assist check, so the window measures time since the previous hit.
        timeLastDamage = 0;
        lastDamageUserId = userId;

        // Health is clamped to 0, so the early return above stops further hits after death.
        health -= damage;
        if (health < 0)
            health = 0;

        Debug.Log("Update hp = " + health);

        // The local HUD, all clients and the attacker are told after every hit.
        MenuManager.instance.UpdateHP(health, healthMax);
        MenuManager.instance.ShowDamage(damage, false);
        GameManager.instance.SendAllHP(PhotonNetwork.AuthValues.UserId, health, healthMax);
        GameManager.instance.SendDamageToKiller(userId, damage);

        isUpdate = true;

        if (health <= 0)
        {
            // The attacker gets the kill before the kill is announced and death runs.
            AddScoreKills(userId);

            GameManager.instance.SendAllKilled(killer, GetPlayer().NickName);

            Dead();
        }
    }

    /// <summary>
    /// Adds one to the kills custom property of the player whose UserId matches, treating a missing
    /// value as 0; nothing changes when no player matches.
    /// </summary>
    private void AddScoreKills(string userId)
    {
        foreach(var u in PhotonNetwork.PlayerList)
        {
            if (u.UserId == userId)
            {
                if (!u.CustomProperties.TryGetValue("kills", out object obj))
                {
                    obj = 0;
                }
                var totalKills = (int)obj;
                totalKills += 1;
                u.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "kills", totalKills } });
                return;
            }
        }
    }

    private float timeLastDamage;
    private string lastDamageUserId;

    /// <summary>
    /// Same lookup as AddScoreKills, but adds val to the assist property.
    /// </summary>
    private void AddScoreAssist(string userId, int val)
    {
        foreach (var u in PhotonNetwork.PlayerList)
        {
            if (u.UserId == userId)
            {
                if (!u.CustomProperties.TryGetValue("assist", out object obj))
                {
                    obj = 0;
                }
                var totalAssist = (int)obj;
                totalAssist += val;
                u.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "assist", totalAssist } });
                return;
            }
        }
    }

    /// <summary>
    /// Counts a death for the group and unregisters the unit. It drops any equipped weapon 0.2
    /// units above the body, increments the owner's dead property and requests a new unit for the
    /// same group at once. This object stays for four seconds before network destruction.
    /// </summary>
    private void Dead()
    {
        GameScores.instance.AddDead(GetGroup());

        if (UnitManager.instance != null)
        {
            UnitManager.instance.Remove(this);
        }

        var weaponId = unitControllerNet.GetInfo().GetWeapon();
        if (weaponId != null)
        {
            // Drop weapon on the floor
            ItemManager.instance.DropItem(weaponId.group, weaponId.index, transform.position + new Vector3(0f, .2f, 0f));
        }

        if (!GetPlayer().CustomProperties.TryGetValue("dead", out object obj))
        {
            obj = 0;
        }
        var dead = (int)obj;
        dead += 1;
        GetPlayer().SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "dead", dead } });

        GameManager.instance.DeadPlayer();
        Invoke("PostDead", 4f);
        Respawn();
    }

    private void PostDead()
    {
        // Network destruction also triggers OnDestroy, which plays the dead sound.
        PhotonNetwork.Destroy(gameObject);
    }

    private void Respawn()
    {
        GameManager.instance.PrepareCreateUser(GetGroup());
    }

    private void OnDestroy()
    {
        if (UnitManager.instance != null)
        {
            UnitManager.instance.Remove(this);
        }

        if (SoundManager.instance != null)
        {
            SoundManager.instance.Play("dead");
        }
    }

    /// <summary>
    /// Coroutine that sets reloading for reloadTime seconds, then refills ammoCount from ammo.
    /// </summary>
    private IEnumerator Reload()
    {
        reloading = true;
        Debug.Log("Reloading");
        yield return new WaitForSeconds(reloadTime);
        ammoCount = ammo;
        Debug.Log("Reloading Complete");
        reloading = false;
    }

    /// <summary>
    /// Init from GameManager after spawn player
    /// </summary>
    public void Init(FP_Controller controller, FP_Input playerInput, Transform cameraTransform, int group, CameraUnitController cameraUnitController)
    {
        this.controller = controller;
        this.playerInput = playerInput;
        this.cameraTransform = cameraTransform;
        this.group = group;
        this.cameraUnitController = cameraUnitController;
        // The input path in Update needs controller, playerInput and cameraTransform, which are
        // assigned above before this flag enables it.
        isGame = true;

        // The saved look is JSON under unit_info1; with nothing saved, the randomizer keeps its
        // current look.
        var str = PlayerPrefs.GetString("unit_info1");
        if (!string.IsNullOrEmpty(str))
        {
            Debug.Log("Load info = " + str);
            info = JsonUtility.FromJson<CharacterSetupInfo>(str);
            characterRandomizer.Setup(info, false);
        }

        // Moves every child of the model to layer 9, then teleports the controller to its group's
        // spawn point.
        SetAllLayer(transform);
        SetPoint(controller);

        ItemManager.instance.SetPlayer(gameObject);

        MenuManager.instance.UpdateHP(health, healthMax);
    }

    private void SetPoint(FP_Controller controller)
    {
        var tr = UnitManager.instance.GetPoint(group);
        controller.transform.position = tr.position;
        controller.transform.rotation = tr.rotation;
    }

    /// <summary>
    /// Init units without control from UnitController
    /// </summary>
    public void InitSetup()
    {
        isSetup = true;
    }

    /// <summary>
    /// Recursive; the root transform itself keeps its layer.
    /// </summary>
    private void SetAllLayer(Transform tr)
    {
        for (var i = 0; i < tr.childCount; i++)
        {
            var t = tr.GetChild(i);
            t.gameObject.layer = 9;
            SetAllLayer(t);
        }
    }

    public int GetGroup()
    {
        return unitControllerNet.GetGroup();
    }

    public void SetWeapon(WeaponType weaponType)
    {
        this.weaponType = weaponType;
    }

    public Player GetPlayer()
    {
        return photonView.Owner;
    }

    /// <summary>
    /// Returns the MapItem id of an item-tagged object within 2 units in front of the camera, else
    /// 0, so an id of 0 reads the same as nothing found.
    /// </summary>
    public int RayCastItem()
    {
        RaycastHit hit;
        if (Physics.Raycast(new Ray(cameraTransform.position, cameraTransform.forward), out hit, 2f))
        {
            if (hit.transform.tag == "item")
            {
                var item = hit.transform.GetComponent<MapItem>();

                return item.id;
            }
        }

        return 0;
    }

    /// <summary>
    /// Sets both current and max health, so the unit starts full; the HUD updates only for the
    /// controlled unit.
    /// </summary>
    public void SetHP(int hp)
    {
        this.health = hp;
        this.healthMax = hp;
        if (isGame)
        {
            MenuManager.instance.UpdateHP(health, healthMax);
        }
    }

    public void SetDamage(int damage)
    {
        this.damage = damage;
        if (isGame)
        {
            MenuManager.instance.UpdateDmg(damage);
        }
    }

    /// <summary>
    /// Fills the overhead bar with hp/healthMax (5 of 20 fills a quarter) and fires the death
    /// trigger only at exactly 0.
    /// </summary>
    public void UpdateHP(int hp, int healthMax)
    {
        unitControllerNet.imageHP.fillAmount = (float)hp / healthMax;

        if(hp == 0)
        {
            animator.SetTrigger("dead");
        }
    }
}
